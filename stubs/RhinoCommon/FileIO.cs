// Stand-in for RhinoCommon (the Rhino host): the document file, an XML file of layers, materials and objects with their geometry.
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
    internal static class DocumentFile
    {
        static readonly CultureInfo C = CultureInfo.InvariantCulture;
        static string Pts(IEnumerable<Point3d> pts) => string.Join(" ", pts.Select(p => p.X.ToString("R", C) + "," + p.Y.ToString("R", C) + "," + p.Z.ToString("R", C)));
        static List<Point3d> Pts(string s) => s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(P).ToList();
        static Point3d P(string s) { var v = s.Split(',').Select(x => double.Parse(x, C)).ToArray(); return new Point3d(v[0], v[1], v[2]); }
        static string I(Interval i) => i.T0.ToString("R", C) + "," + i.T1.ToString("R", C);
        static string Argb(Color c) => c.ToArgb().ToString(C);
        static Color Argb(XAttribute a) => Color.FromArgb(int.Parse(a.Value, C));

        /// <summary>
        /// The file is this XML, not the .3dm format Rhino reads and writes.
        /// </summary>
        public static void Write(RhinoDoc doc, string path)
        {
            var x = new XElement("rhino", new XAttribute("units", doc.ModelUnitSystem), new XAttribute("tolerance", doc.ModelAbsoluteTolerance),
                doc.Layers.Select(l => new XElement("layer", new XAttribute("name", l.Name), new XAttribute("id", l.Id), new XAttribute("parent", l.ParentLayerId),
                    new XAttribute("color", Argb(l.Color)), new XAttribute("visible", l.IsVisible))),
                doc.Materials.Select(m => new XElement("material", new XAttribute("name", m.Name ?? ""), new XAttribute("diffuse", Argb(m.DiffuseColor)),
                    new XAttribute("specular", Argb(m.SpecularColor)))),
                doc.Objects.Select(o =>
                {
                    var a = o.Attributes;
                    return new XElement("object", new XAttribute("id", o.Id), a.Name == null ? null : new XAttribute("name", a.Name), new XAttribute("layer", a.LayerIndex),
                        new XAttribute("colorSource", a.ColorSource), new XAttribute("materialSource", a.MaterialSource), new XAttribute("material", a.MaterialIndex), new XAttribute("visible", a.Visible), Geo(o.Geometry));
                }));
            x.Save(path);
        }

        /// <summary>
        /// A geometry type not matched here throws NotSupportedException, and any surface keeps
        /// only its frame and u, v domains, so it reads back as a PlaneSurface; a Rhino file keeps
        /// every geometry as it is.
        /// </summary>
        static XElement Geo(GeometryBase g) => g switch
        {
            Brep b => new XElement("brep", b.F.Select(f => new XElement("face", f.LoopPts().Select(l => new XElement("loop", Pts(l)))))),
            Extrusion e => new XElement("extrusion", new XAttribute("path", Pts(new[] { (Point3d)e.Path })), new XAttribute("capped", e.Capped), Pts(e.Profile)),
            Mesh m => new XElement("mesh", new XElement("vertices", Pts(m.Vertices.Select(v => (Point3d)v))),
                new XElement("faces", string.Join(" ", m.Faces.Select(f => string.Join(",", f.A, f.B, f.C, f.D))))),
            PolyCurve pc => new XElement("polycurve", pc.Segments.Select(Geo)),
            Curve c => new XElement(c is LineCurve ? "line" : c is PolylineCurve ? "polyline" : "curve", new XAttribute("domain", I(c.Domain)), Pts(c.P)),
            Geometry.Point p => new XElement("point", Pts(new[] { p.Location })),
            Surface s => new XElement("surface", new XAttribute("frame", Pts(new[] { s.Frame.Origin, (Point3d)s.Frame.XAxis, (Point3d)s.Frame.YAxis })), new XAttribute("u", I(s.U)), new XAttribute("v", I(s.V))),
            _ => throw new NotSupportedException(g?.GetType().Name)
        };

        static GeometryBase Geo(XElement e)
        {
            Interval I(string s) { var v = s.Split(',').Select(x => double.Parse(x, C)).ToArray(); return new Interval(v[0], v[1]); }
            switch (e.Name.LocalName)
            {
                case "brep": return new Brep(e.Elements("face").Select(f => f.Elements("loop").Select(l => Pts(l.Value)).ToList()).Select(l => new BrepFace(l[0], l.Skip(1))));
                case "extrusion": return new Extrusion(Pts(e.Value), (Vector3d)Pts((string)e.Attribute("path"))[0], (bool)e.Attribute("capped"));
                case "mesh":
                    var m = new Mesh();
                    foreach (var v in Pts(e.Element("vertices").Value)) m.Vertices.Add(v);
                    foreach (var f in e.Element("faces").Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(',').Select(int.Parse).ToArray()))
                        m.Faces.AddFace(f[0], f[1], f[2], f[3]);
                    m.Normals.ComputeNormals();
                    return m;
                case "polycurve": return new PolyCurve(e.Elements().Select(s => (Curve)Geo(s)));
                case "line": return new LineCurve(P(e.Value.Split(' ')[0]), P(e.Value.Split(' ')[1])) { Domain = I((string)e.Attribute("domain")) };
                case "polyline": return new PolylineCurve(Pts(e.Value)) { Domain = I((string)e.Attribute("domain")) };
                case "curve": return new NurbsCurve(Pts(e.Value)) { Domain = I((string)e.Attribute("domain")) };
                case "point": return new Geometry.Point(P(e.Value));
                case "surface":
                    var fr = Pts((string)e.Attribute("frame"));
                    return new PlaneSurface(new Plane(fr[0], (Vector3d)fr[1], (Vector3d)fr[2]), I((string)e.Attribute("u")), I((string)e.Attribute("v")));
                default: throw new NotSupportedException(e.Name.LocalName);
            }
        }

        public static void Read(RhinoDoc doc, string path)
        {
            var x = XElement.Load(path);
            doc.ModelUnitSystem = (UnitSystem)Enum.Parse(typeof(UnitSystem), (string)x.Attribute("units"));
            doc.ModelAbsoluteTolerance = (double)x.Attribute("tolerance");
            doc.Layers.L.Clear();
            foreach (var l in x.Elements("layer"))
                doc.Layers.Add(new Layer { Name = (string)l.Attribute("name"), Id = (Guid)l.Attribute("id"), ParentLayerId = (Guid)l.Attribute("parent"), Color = Argb(l.Attribute("color")), IsVisible = (bool)l.Attribute("visible") });
            foreach (var m in x.Elements("material"))
                doc.Materials.Add(new Material { Name = (string)m.Attribute("name"), DiffuseColor = Argb(m.Attribute("diffuse")), SpecularColor = Argb(m.Attribute("specular")) }, false);
            foreach (var o in x.Elements("object"))
            {
                T E<T>(string n) => (T)Enum.Parse(typeof(T), (string)o.Attribute(n));
                var a = new ObjectAttributes
                {
                    ObjectId = (Guid)o.Attribute("id"), Name = (string)o.Attribute("name"), LayerIndex = (int)o.Attribute("layer"), ColorSource = E<ObjectColorSource>("colorSource"),
                    MaterialSource = E<ObjectMaterialSource>("materialSource"), MaterialIndex = (int)o.Attribute("material"), Visible = (bool)o.Attribute("visible")
                };
                doc.Objects.Add(Geo(o.Elements().First()), a);
            }
        }
    }
}
