// Stand-in for Grasshopper (the component host): goo, the wrappers data travels in between parameters, and their casts.
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        string TypeName { get; }
        object ScriptVariable();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T Value { get; set; }
        public virtual bool IsValid => Value != null;
        public virtual string TypeName => typeof(T).Name;
        public virtual string TypeDescription => TypeName;
        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public object ScriptVariable() => Value;
        public override string ToString() => Value == null ? "<null>" : Convert.ToString(Value, CultureInfo.InvariantCulture);

        /// <summary>Takes a value of T, also from inside other goo.</summary>
        public virtual bool CastFrom(object source)
        {
            if (Raw(source) is not T t) return false;
            Value = t;
            return true;
        }

        public virtual bool CastTo<Q>(out Q target)
        {
            var ok = Value is Q;
            target = ok ? (Q)(object)Value : default;
            return ok;
        }

        protected static object Raw(object source) => source is IGH_Goo g ? g.ScriptVariable() : source;
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) { Value = value; }
        public override bool CastFrom(object source)
        {
            switch (Raw(source))
            {
                case double d: Value = d; return true;
                case int i: Value = i; return true;
                case bool b: Value = b ? 1 : 0; return true;
                case string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v): Value = v; return true;
                default: return false;
            }
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) { Value = value; }
        public override bool CastFrom(object source)
        {
            switch (Raw(source))
            {
                case int i: Value = i; return true;
                case double d when d == Math.Floor(d): Value = (int)d; return true;
                case bool b: Value = b ? 1 : 0; return true;
                case string s when int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v): Value = v; return true;
                default: return false;
            }
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) { Value = value; }
        public override bool CastFrom(object source)
        {
            switch (Raw(source))
            {
                case bool b: Value = b; return true;
                case double d: Value = d != 0; return true;
                case int i: Value = i != 0; return true;
                case string s when bool.TryParse(s, out var v): Value = v; return true;
                default: return false;
            }
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) { Value = value; }
        public override bool CastFrom(object source)
        {
            var raw = Raw(source);
            if (raw is not (string or IConvertible or Guid)) return false;
            Value = Convert.ToString(raw, CultureInfo.InvariantCulture);
            return true;
        }
    }

    /// <summary>Carries any object that has no goo of its own.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) { Value = value; }
    }

    public class GH_Line : GH_Goo<Line>
    {
        public override bool CastFrom(object source)
        {
            switch (Raw(source))
            {
                case Line l: Value = l; return true;
                // Only lines and line curves convert here; Grasshopper also makes a line from
                // other curves that are linear.
                case LineCurve c: Value = c.Line; return true;
                default: return false;
            }
        }
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
    }

    /// <summary>Geometry, either free or referenced from a Rhino document object by its id.</summary>
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo where T : GeometryBase
    {
        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public override string ToString() => IsReferencedGeometry ? $"Referenced {TypeName} {ReferenceID}" : TypeName;
        protected abstract T FromGeometry(GeometryBase geometry);

        /// <summary>Takes geometry, other geometric goo (keeping its reference) or the id of a document object.</summary>
        public override bool CastFrom(object source)
        {
            var id = source is IGH_GeometricGoo g ? g.ReferenceID : Guid.Empty;
            source = Raw(source);
            if (source is Guid objectId)
            {
                id = objectId;
                source = Rhino.RhinoDoc.ActiveDoc?.Objects.FindId(objectId)?.Geometry;
            }
            var value = source is GeometryBase geometry ? FromGeometry(geometry) : null;
            if (value == null) return false;
            Value = value;
            ReferenceID = id;
            return true;
        }
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        /// <summary>
        /// Only breps and extrusions convert here; Grasshopper's brep goo also takes surfaces and
        /// brep faces, among others.
        /// </summary>
        protected override Brep FromGeometry(GeometryBase geometry) => geometry switch { Brep b => b, Extrusion e => e.ToBrep(), _ => null };
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        /// <summary>A mesh, or a brep meshed into one, as Grasshopper does when a brep goes into a mesh parameter.</summary>
        protected override Mesh FromGeometry(GeometryBase geometry)
        {
            if (geometry is not Brep brep) return geometry as Mesh;
            var mesh = new Mesh();
            foreach (var part in Mesh.CreateFromBrep(brep, MeshingParameters.Default)) mesh.Append(part);
            return mesh;
        }
    }
}
