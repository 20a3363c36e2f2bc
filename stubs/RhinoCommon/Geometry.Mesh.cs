// Stand-in for RhinoCommon (the Rhino host): polygon meshes, meshing of planar breps, and area/volume properties.
using System.Collections;
using System.Drawing;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;
        public bool IsTriangle => C == D;
        internal int[] Corners => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
    }

    public class MeshPoint
    {
        public int FaceIndex { get; internal set; }
        public double[] T { get; internal set; }
        internal Point3d Point;
    }

    public class MeshingParameters : IDisposable
    {
        public static MeshingParameters Default => new();
        public bool SimplePlanes { get; set; }
        public double MaximumEdgeLength { get; set; }
        public double MinimumEdgeLength { get; set; }
        /// <summary>
        /// Dispose does nothing in this stub, unlike RhinoCommon, where disposing frees the
        /// unmanaged meshing settings the object wraps.
        /// </summary>
        public void Dispose() { }
    }

    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            FaceNormals = new MeshFaceNormalList(this); Normals = new MeshVertexNormalList(this); VertexColors = new MeshVertexColorList(this);
        }
        public MeshVertexList Vertices { get; } = new();
        public MeshFaceList Faces { get; } = new();
        public MeshFaceNormalList FaceNormals { get; }
        public MeshVertexNormalList Normals { get; }
        public MeshVertexColorList VertexColors { get; }
        public MeshTextureCoordinateList TextureCoordinates { get; } = new();
        public override bool IsValid => Faces.Count > 0 && Faces.All(f => f.Corners.All(k => k >= 0 && k < Vertices.Count));
        public override bool HasBrepForm => true;

        internal Vector3d FaceNormal(int i)
        {
            var n = Poly.Normal(Faces[i].Corners.Select(k => (Point3d)Vertices[k]).ToList());
            n.Unitize();
            return n;
        }

        internal IEnumerable<(int face, Point3d a, Point3d b, Point3d c)> Triangles() =>
            Faces.SelectMany((f, i) => f.IsQuad ? new[] { (i, (Point3d)Vertices[f.A], (Point3d)Vertices[f.B], (Point3d)Vertices[f.C]), (i, (Point3d)Vertices[f.A], (Point3d)Vertices[f.C], (Point3d)Vertices[f.D]) }
                : new[] { (i, (Point3d)Vertices[f.A], (Point3d)Vertices[f.B], (Point3d)Vertices[f.C]) });

        public void Append(Mesh other)
        {
            var o = Vertices.Count;
            Vertices.L.AddRange(other.Vertices.L);
            Faces.L.AddRange(other.Faces.L.Select(f => new MeshFace(f.A + o, f.B + o, f.C + o, f.D + o)));
            if (other.VertexColors.Count > 0 || VertexColors.Count > 0) { VertexColors.SetColor(o - 1 + other.Vertices.Count, Color.Black); for (var i = 0; i < other.VertexColors.Count; i++) VertexColors[o + i] = other.VertexColors[i]; }
            if (other.Normals.Count == other.Vertices.Count && Normals.Count == o) Normals.L.AddRange(other.Normals.L);
            else Normals.L.Clear();
            if (other.TextureCoordinates.Count == other.Vertices.Count && TextureCoordinates.Count == o) TextureCoordinates.L.AddRange(other.TextureCoordinates.L);
        }
        public void Append(IEnumerable<Mesh> meshes) { foreach (var m in meshes) Append(m); }

        /// <summary>Drops vertices no face uses.</summary>
        public bool Compact()
        {
            var used = Faces.SelectMany(f => f.Corners).Distinct().OrderBy(k => k).ToList();
            var map = used.Select((k, i) => (k, i)).ToDictionary(x => x.k, x => x.i);
            T[] Keep<T>(List<T> l) => l.Count == Vertices.Count ? used.Select(k => l[k]).ToArray() : l.ToArray();
            var v = Keep(Vertices.L); var c = Keep(VertexColors.L); var n = Keep(Normals.L); var t = Keep(TextureCoordinates.L);
            Vertices.L.Clear(); Vertices.L.AddRange(v); VertexColors.L.Clear(); VertexColors.L.AddRange(c);
            Normals.L.Clear(); Normals.L.AddRange(n); TextureCoordinates.L.Clear(); TextureCoordinates.L.AddRange(t);
            for (var i = 0; i < Faces.Count; i++) { var f = Faces[i]; Faces[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]); }
            return true;
        }

        public Point3d PointAt(int faceIndex, double t0, double t1, double t2, double t3)
        {
            var f = Faces[faceIndex];
            return new[] { (f.A, t0), (f.B, t1), (f.C, t2), (f.D, f.IsQuad ? t3 : 0) }.Aggregate(Point3d.Origin, (s, x) => s + (Point3d)Vertices[x.Item1] * x.Item2);
        }

        public Vector3d NormalAt(int faceIndex, double t0, double t1, double t2, double t3)
        {
            if (Normals.Count != Vertices.Count) return FaceNormal(faceIndex);
            var f = Faces[faceIndex];
            var n = new[] { (f.A, t0), (f.B, t1), (f.C, t2), (f.D, f.IsQuad ? t3 : 0) }.Aggregate(new Vector3d(), (s, x) => s + (Vector3d)Normals[x.Item1] * x.Item2);
            n.Unitize();
            return n;
        }

        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
        {
            MeshPoint best = null; var bd = double.MaxValue;
            foreach (var (face, a, b, c) in Triangles())
            {
                var (q, u, v, w) = ClosestOnTriangle(testPoint, a, b, c);
                var d = q.DistanceTo(testPoint);
                if (d >= bd) continue;
                bd = d;
                var f = Faces[face];
                var t = new double[4];
                var same = c == (Point3d)Vertices[f.C];
                t[0] = u; if (same) { t[1] = v; t[2] = w; } else { t[2] = v; t[3] = w; }
                best = new MeshPoint { FaceIndex = face, T = t, Point = q };
            }
            return maximumDistance > 0 && bd > maximumDistance ? null : best;
        }

        static (Point3d p, double u, double v, double w) ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            var n = Vector3d.CrossProduct(b - a, c - a);
            if (n.SquareLength > 0)
            {
                var q = p - n * ((p - a) * n / n.SquareLength);
                double area = n.SquareLength, u = Vector3d.CrossProduct(c - b, q - b) * n / area, v = Vector3d.CrossProduct(a - c, q - c) * n / area;
                if (u >= 0 && v >= 0 && u + v <= 1) return (q, u, v, 1 - u - v);
            }
            var best = (p: a, u: 1.0, v: 0.0, w: 0.0);
            foreach (var (s, e, i, j) in new[] { (a, b, 0, 1), (b, c, 1, 2), (c, a, 2, 0) })
            {
                var l = new Line(s, e); var t = Math.Max(0, Math.Min(1, l.ClosestParameter(p))); var q = l.PointAt(t);
                if (q.DistanceTo(p) >= best.p.DistanceTo(p)) continue;
                var w = new double[3]; w[i] = 1 - t; w[j] = t;
                best = (q, w[0], w[1], w[2]);
            }
            return best;
        }

        /// <summary>Ray parity against the faces of a closed mesh.</summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyInside)
        {
            var cp = ClosestMeshPoint(point, 0);
            if (cp != null && cp.Point.DistanceTo(point) <= tolerance) return !strictlyInside;
            var ray = new Ray3d(point, new Vector3d(0.5773, 0.3127, 0.7547));
            return Triangles().Count(t => Intersect.Intersection.RayTriangle(ray, t.a, t.b, t.c) > 0) % 2 == 1;
        }

        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            var loop = Poly.Open(polyline);
            if (loop.Count < 3 || !polyline.IsClosed) return null;
            var m = new Mesh();
            m.AddPolygon(loop, new List<List<Point3d>>(), Poly.Normal(loop), 0);
            return m;
        }

        /// <summary>One mesh per face; SimplePlanes keeps the fewest triangles, else triangles are split down to MaximumEdgeLength.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) =>
            brep.F.Select(f =>
            {
                var m = new Mesh();
                m.AddPolygon(f.Outer, f.Holes, f.Frame.ZAxis, meshingParameters == null || meshingParameters.SimplePlanes ? 0 : meshingParameters.MaximumEdgeLength);
                m.Normals.ComputeNormals();
                // As in Rhino, each vertex's texture coordinate is its face's surface parameter scaled to 0..1.
                foreach (var p in m.Vertices.L)
                {
                    f.Frame.ClosestParameter((Point3d)p, out var x, out var y);
                    m.TextureCoordinates.L.Add(new Point2f((float)f.U.NormalizedParameterAt(x), (float)f.V.NormalizedParameterAt(y)));
                }
                return m;
            }).ToArray();

        internal void AddPolygon(List<Point3d> outer, List<List<Point3d>> holes, Vector3d normal, double maxEdge)
        {
            var (pts, tris) = Poly.Triangulate(outer, holes, normal);
            var index = new Dictionary<Point3d, int>();
            int V(Point3d p) => index.TryGetValue(p, out var i) ? i : index[p] = Vertices.Add(p);
            foreach (var t in tris)
                foreach (var tri in Poly.Refine(pts[t[0]], pts[t[1]], pts[t[2]], maxEdge))
                    Faces.AddFace(V(tri[0]), V(tri[1]), V(tri[2]));
        }

        internal override IEnumerable<Point3d> Points() => Vertices.L.Select(p => (Point3d)p);
        internal override void Xf(Transform x)
        {
            for (var i = 0; i < Vertices.Count; i++) Vertices[i] = (Point3f)(x * (Point3d)Vertices[i]);
            for (var i = 0; i < Normals.Count; i++) { var n = x * (Vector3d)Normals[i]; n.Unitize(); Normals[i] = (Vector3f)n; }
        }
        internal override GeometryBase Copy()
        {
            var m = new Mesh();
            m.Vertices.L.AddRange(Vertices.L); m.Faces.L.AddRange(Faces.L); m.Normals.L.AddRange(Normals.L);
            m.VertexColors.L.AddRange(VertexColors.L); m.TextureCoordinates.L.AddRange(TextureCoordinates.L);
            return m;
        }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        static AreaMassProperties From(IEnumerable<(Point3d a, Point3d b, Point3d c)> tris, Vector3d up)
        {
            double area = 0; var c = new Vector3d();
            foreach (var (a, b, cc) in tris)
            {
                var n = Vector3d.CrossProduct(b - a, cc - a);
                var s = Math.Sign(n * up) * n.Length / 2;
                area += s; c += (Vector3d)(a + b + cc) / 3 * s;
            }
            return area == 0 ? null : new AreaMassProperties { Area = Math.Abs(area), Centroid = (Point3d)(c / area) };
        }

        internal static IEnumerable<(Point3d, Point3d, Point3d)> FaceSigned(BrepFace f) => f.LoopPts().SelectMany(l => Poly.Fan(l));

        public static AreaMassProperties Compute(Brep brep)
        {
            double area = 0; var c = new Vector3d();
            foreach (var f in brep.F)
            {
                var m = Compute(f);
                if (m == null) continue;
                area += m.Area; c += (Vector3d)m.Centroid * m.Area;
            }
            return area == 0 ? null : new AreaMassProperties { Area = area, Centroid = (Point3d)(c / area) };
        }
        public static AreaMassProperties Compute(BrepFace face) => From(FaceSigned(face), face.Frame.ZAxis);

    }

    public class VolumeMassProperties
    {
        public double Volume { get; private set; }
        public Point3d Centroid { get; private set; }

        internal static double SignedVolume(Brep brep) => Tets(brep).v;

        static (double v, Vector3d c) Tets(Brep brep)
        {
            double v = 0; var c = new Vector3d();
            foreach (var (a, b, cc) in brep.F.SelectMany(AreaMassProperties.FaceSigned))
            {
                var t = (Vector3d)a * Vector3d.CrossProduct((Vector3d)b, (Vector3d)cc) / 6;
                v += t; c += (Vector3d)(a + b + cc) / 4 * t;
            }
            return (v, c);
        }

        public static VolumeMassProperties Compute(Brep brep)
        {
            if (!brep.IsSolid) return null;
            var (v, c) = Tets(brep);
            return v == 0 ? null : new VolumeMassProperties { Volume = Math.Abs(v), Centroid = (Point3d)(c / v) };
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        internal readonly List<Point3f> L = new();
        public int Count => L.Count;
        public Point3f this[int index] { get => L[index]; set => L[index] = value; }
        public int Add(Point3d vertex) { L.Add((Point3f)vertex); return L.Count - 1; }
        public IEnumerator<Point3f> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal readonly List<MeshFace> L = new();
        public int Count => L.Count;
        public MeshFace this[int index] { get => L[index]; set => L[index] = value; }
        public MeshFace GetFace(int index) => L[index];
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(vertex1, vertex2, vertex3, vertex3);
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) { L.Add(new MeshFace(vertex1, vertex2, vertex3, vertex4)); return L.Count - 1; }
        public bool ConvertQuadsToTriangles()
        {
            var r = L.SelectMany(f => f.IsQuad ? new[] { new MeshFace(f.A, f.B, f.C), new MeshFace(f.A, f.C, f.D) } : new[] { f }).ToList();
            var changed = r.Count != L.Count;
            L.Clear(); L.AddRange(r);
            return changed;
        }
        public IEnumerator<MeshFace> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceNormalList : IEnumerable<Vector3f>
    {
        readonly Mesh mesh;
        internal MeshFaceNormalList(Mesh m) { mesh = m; }
        /// <summary>
        /// Face normals are not stored in this stub: Count always equals the face count, and each
        /// entry is worked out from the face's corners when read. In RhinoCommon the face normals
        /// are a stored list that can be empty until it is filled.
        /// </summary>
        public int Count => mesh.Faces.Count;
        public Vector3f this[int index] => (Vector3f)mesh.FaceNormal(index);
        /// <summary>
        /// ComputeFaceNormals stores nothing and only returns true, because the indexer works out
        /// each normal when it is read. RhinoCommon fills its stored face normal list here.
        /// </summary>
        public bool ComputeFaceNormals() => true;
        public IEnumerator<Vector3f> GetEnumerator() => Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexNormalList : IEnumerable<Vector3f>
    {
        readonly Mesh mesh;
        internal readonly List<Vector3f> L = new();
        internal MeshVertexNormalList(Mesh m) { mesh = m; }
        public int Count => L.Count;
        public Vector3f this[int index] { get => L[index]; set => L[index] = value; }
        /// <summary>Each vertex normal is the unit sum of the normals of the faces around it.</summary>
        public bool ComputeNormals()
        {
            var n = new Vector3d[mesh.Vertices.Count];
            for (var i = 0; i < mesh.Faces.Count; i++)
                foreach (var k in mesh.Faces[i].Corners) n[k] += mesh.FaceNormal(i);
            L.Clear();
            foreach (var v in n) { var u = v; u.Unitize(); L.Add((Vector3f)u); }
            return true;
        }
        public IEnumerator<Vector3f> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexColorList : IEnumerable<Color>
    {
        readonly Mesh mesh;
        internal readonly List<Color> L = new();
        internal MeshVertexColorList(Mesh m) { mesh = m; }
        public int Count => L.Count;
        public Color this[int index] { get => L[index]; set => L[index] = value; }
        public int Add(Color color) { L.Add(color); return L.Count - 1; }
        public bool SetColor(int index, Color color)
        {
            while (L.Count <= index) L.Add(Color.Black);
            L[index] = color;
            return true;
        }
        public void Clear() => L.Clear();
        public IEnumerator<Color> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshTextureCoordinateList : IEnumerable<Point2f>
    {
        internal readonly List<Point2f> L = new();
        public int Count => L.Count;
        public Point2f this[int index] { get => L[index]; set => L[index] = value; }
        public bool SetTextureCoordinate(int index, float s, float t)
        {
            while (L.Count <= index) L.Add(new Point2f(0f, 0f));
            L[index] = new Point2f(s, t);
            return true;
        }
        public IEnumerator<Point2f> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
