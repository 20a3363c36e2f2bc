// Stand-in for ArchsimLib (outside energy-modelling library): zones, their faces and windows, and shading, built from Rhino geometry.
using Rhino.Geometry;

namespace ArchsimLib.Objects
{
    public enum FaceType { Wall, Roof, Floor, Base, InteriorWall, Ceiling, Ground, Facade }

    public enum BoundaryCondition { Outdoors, Ground, adiabatic, Surface }

    /// <summary>A planar face with its normal, type, boundary condition and outer-loop points.</summary>
    public class FaceBase
    {
        public AreaMassProperties areaMassProp;
        public string Id;
        public Brep Face;
        public Vector3d Normal;
        public FaceType Ftype;
        public BoundaryCondition Bcond { get; set; }
        public List<Point3d> Pts = new();

        /// <summary>Pts: the outer loop of the face, counter-clockwise about its normal, without the closing point.</summary>
        public void MakePoints() => Pts = LoopPoints(Face);

        internal static List<Point3d> LoopPoints(Brep b)
        {
            b.Faces[0].OuterLoop.To3dCurve().TryGetPolyline(out var pl);
            var pts = pl.ToList();
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9) pts.RemoveAt(pts.Count - 1);
            return pts;
        }

        internal static Vector3d NormalOf(Brep b)
        {
            var n = ((Surface)b.Faces[0]).NormalAt(0.5, 0.5);
            n.Unitize();
            return n;
        }
    }

    /// <summary>A zone surface. Ftype and the boundary settings are what the IDF gets; TypeRhino is the type read off the geometry.</summary>
    public class Face : FaceBase
    {
        public FaceType TypeRhino;
        public List<Window> Windows = new();
        public string OutsideBoundaryConditionObject;
        internal string Construction, OutsideBC, ViewFactor;
        internal bool SunExposed, WindExposed;

        /// <summary>Typed by its normal (up: roof, down: floor on the ground, else an outdoor wall); the construction comes from the zone until set.</summary>
        public Face(Brep face)
        {
            Face = face;
            areaMassProp = AreaMassProperties.Compute(face);
            Normal = NormalOf(face);
            TypeRhino = Normal.Z > 0.8 ? FaceType.Roof : Normal.Z < -0.8 ? FaceType.Floor : FaceType.Wall;
            MakePoints();
            if (TypeRhino == FaceType.Floor) SetOrientationAndMaterial_IDF(FaceType.Floor, null, "Ground", false, false, "1");
            else SetOrientationAndMaterial_IDF(TypeRhino, null, "Outdoors", true, true, TypeRhino == FaceType.Roof ? "0" : "0.5");
        }

        /// <summary>IDF surface type, construction (library name), outside boundary condition (Outdoors, Ground, Adiabatic, Surface), exposures and view factor to ground.</summary>
        public void SetOrientationAndMaterial_IDF(FaceType type, string construction, string outsideBoundaryCondition, bool sunExposed, bool windExposed, string viewFactorToGround)
        {
            Ftype = type;
            Construction = construction;
            OutsideBC = outsideBoundaryCondition;
            SunExposed = sunExposed;
            WindExposed = windExposed;
            ViewFactor = viewFactorToGround;
            if (Enum.TryParse(outsideBoundaryCondition, true, out BoundaryCondition bc)) Bcond = bc;
        }

        public void AddWindow(Window window) => Windows.Add(window);
    }

    /// <summary>A window on a face; its points run the same way round as the face's.</summary>
    public class Window
    {
        public Brep Face;
        public List<Point3d> Pts;
        internal string Id, Construction;

        public Window(Brep geometry, Face face, string id, WindowSettings settings)
        {
            Face = geometry;
            Id = id;
            Construction = settings.Construction;
            Pts = FaceBase.LoopPoints(geometry);
            if (FaceBase.NormalOf(geometry) * face.Normal < 0) Pts.Reverse();
        }
    }

    public class Zone
    {
        public string id;
        public List<Face> faces;
        public Brep b;
        public double floorarea;
        internal double volume;
        internal Point3d origin = Point3d.Origin;
        public ZoneDefinition Settings { get; set; } = new();

        /// <summary>Faces without an id are named "zone:f&lt;index&gt;".</summary>
        public Zone(List<Face> faces, string id)
        {
            this.id = id;
            this.faces = faces;
            for (var i = 0; i < faces.Count; i++) faces[i].Id ??= id + ":f" + i;
            b = Brep.JoinBreps(faces.Select(f => f.Face), 0.01)?.FirstOrDefault();
            SetAreaVolume();
        }

        /// <summary>One face per brep face, turned to face out of the solid.</summary>
        public Zone(Brep brep, string id) : this(Faces(brep), id) { b = brep; }

        static List<Face> Faces(Brep brep)
        {
            List<Face> Make(bool flip) => Enumerable.Range(0, brep.Faces.Count).Select(i =>
            {
                var f = brep.Faces[i].DuplicateFace(false);
                if (flip) f.Flip();
                return new Face(f);
            }).ToList();
            var faces = Make(false);
            return SignedVolume(faces) < 0 ? Make(true) : faces;
        }

        /// <summary>Positive when the normals point out of the closed faces (divergence theorem).</summary>
        static double SignedVolume(List<Face> faces) => faces.Where(f => f.areaMassProp != null).Sum(f => (Vector3d)f.areaMassProp.Centroid * f.Normal * f.areaMassProp.Area) / 3;

        /// <summary>Floor area: the faces the IDF calls floors; volume from the closed faces.</summary>
        public void SetAreaVolume()
        {
            floorarea = faces.Where(f => Idf.SurfaceType(f.Ftype) == "Floor").Sum(f => f.areaMassProp?.Area ?? 0);
            volume = Math.Abs(SignedVolume(faces));
        }

        /// <summary>The zone's local frame; its origin is written as the IDF zone origin.</summary>
        public void setLocCordSys(Vector3d xAxis, Vector3d yAxis, Vector3d zAxis, Point3d origin) => this.origin = origin;
    }

    public class ShadingObject
    {
        public Mesh MeshGeo;
        internal string Name;

        public ShadingObject(Mesh mesh, string name)
        {
            MeshGeo = mesh;
            Name = name;
        }

        /// <summary>One Shading:Building:Detailed per mesh face (degenerate faces skipped).</summary>
        public static string shadingToIDF(List<ShadingObject> shading)
        {
            var idf = new Idf();
            for (var k = 0; k < shading.Count; k++)
            {
                var m = shading[k].MeshGeo;
                if (m == null) continue;
                var name = (string.IsNullOrEmpty(shading[k].Name) ? "Shading" : shading[k].Name) + k;
                for (var i = 0; i < m.Faces.Count; i++)
                {
                    var f = m.Faces[i];
                    var pts = (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).Select(v => (Point3d)m.Vertices[v]).ToList();
                    if (Vector3d.CrossProduct(pts[1] - pts[0], pts[2] - pts[0]).Length < 1e-9) continue;
                    idf.AddList("Shading:Building:Detailed", new object[] { name + "_" + i, "", pts.Count }.Concat(Idf.Coords(pts)));
                }
            }
            return idf.ToString();
        }
    }
}

namespace ArchsimLib.SimModel
{
    internal class Imported { }
}
