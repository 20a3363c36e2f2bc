// Stand-in for Grasshopper (the component host): components, their parameters, data access and the solve the host runs.
using System.Collections;
using System.Drawing;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_DataMapping { None, Flatten }
    public enum GH_RuntimeMessageLevel { Warning, Error }

    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract Bitmap Icon { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    /// <summary>The canvas: the objects placed on it, and the cluster owning it (none here).</summary>
    public class GH_Document
    {
        public GH_DocumentObject Owner { get; }
        public List<GH_DocumentObject> Objects { get; } = new();

        public void AddObject(GH_DocumentObject obj)
        {
            Objects.Add(obj);
            obj.document = this;
            (obj as GH_Component)?.CreateAttributes();
        }
    }

    public abstract class GH_DocumentObject
    {
        internal GH_Document document;
        public Guid InstanceGuid { get; } = Guid.NewGuid();
        public abstract Guid ComponentGuid { get; }
        public GH_Document OnPingDocument() => document;
    }

    public interface IGH_Component
    {
        void OnDisplayExpired(bool redraw);
    }

    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);

        /// <summary>What generic data makes of a value: goo stays as it is, plain values get their own goo, the rest is wrapped.</summary>
        internal static IGH_Goo ToGoo(object value) => value switch
        {
            IGH_Goo g => g,
            string s => new GH_String(s),
            double d => new GH_Number(d),
            int i => new GH_Integer(i),
            bool b => new GH_Boolean(b),
            _ => new GH_ObjectWrapper(value)
        };
    }

    /// <summary>An input or output: its data (persistent data set on it, volatile data of the last solve) and how a value becomes its goo.</summary>
    public class GH_Param
    {
        readonly Func<object, IGH_Goo> cast;

        internal GH_Param(string name, string nickname, string typeName, GH_ParamAccess access, Func<object, IGH_Goo> cast)
        {
            Name = name; NickName = nickname; TypeName = typeName; Access = access; this.cast = cast;
        }

        public string Name { get; }
        public string NickName { get; }
        public string TypeName { get; }
        public GH_ParamAccess Access { get; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public GH_Structure<object> PersistentData { get; } = new();
        public GH_Structure<IGH_Goo> VolatileData { get; } = new();

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            PersistentData.AppendRange(values, new GH_Path(0));
        }

        internal virtual IGH_Goo Cast(object value) =>
            value == null ? null : cast(value) ?? throw new InvalidCastException($"Data conversion failed from {(value as IGH_Goo)?.TypeName ?? value.GetType().Name} to {TypeName}");

        internal static Func<object, IGH_Goo> Typed<G>() where G : IGH_Goo, new() => v =>
        {
            if (v is G g) return g;
            var n = new G();
            return n.CastFrom(v) ? n : null;
        };

        /// <summary>Volatile data from the persistent data, each value cast; a value that won't cast is reported on the owner.</summary>
        internal void Collect(GH_Component owner)
        {
            VolatileData.Clear();
            // Volatile data comes only from the persistent data in this stub, as nothing can be
            // wired; in Grasshopper an input with sources collects from them and falls back on
            // persistent data only when it has none.
            for (var b = 0; b < PersistentData.PathCount; b++)
            {
                var branch = VolatileData.EnsurePath(DataMapping == GH_DataMapping.Flatten ? new GH_Path(0) : PersistentData.Paths[b]);
                foreach (var v in PersistentData.Branches[b])
                    try { branch.Add(Cast(v)); }
                    catch (InvalidCastException e) { owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message); }
            }
        }

        internal (GH_Path Path, IGH_Goo Goo) Item(int k)
        {
            var all = VolatileData.Paths.SelectMany((p, i) => VolatileData.Branches[i].Select(g => (p, g))).ToList();
            return all[Math.Min(k, all.Count - 1)];
        }

        internal int Iterations => Access switch
        {
            GH_ParamAccess.item => VolatileData.DataCount,
            GH_ParamAccess.list => VolatileData.PathCount,
            _ => Math.Min(1, VolatileData.PathCount)
        };
    }

    public class GH_ComponentParamServer
    {
        public List<GH_Param> Input { get; } = new();
        public List<GH_Param> Output { get; } = new();
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(string name, out GH_Structure<T> tree);
        void SetData(int index, object data);
        void SetData(string name, object data);
        void SetDataList(int index, IEnumerable data);
        void SetDataTree(int index, IGH_Structure tree);
    }

    /// <summary>A component: inputs and outputs registered at construction, solved by ComputeData once per iteration of its inputs.</summary>
    public abstract class GH_Component : GH_DocumentObject, IGH_Component
    {
        readonly List<(GH_RuntimeMessageLevel Level, string Text)> messages = new();
        bool solving;
        protected GH_ComponentAttributes m_attributes;

        /// <summary>
        /// The description, category and subcategory arguments are dropped here, so nothing can
        /// read them back; Grasshopper keeps them on the component for its ribbon tabs and
        /// tooltips.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname;
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public string Name { get; }
        public string NickName { get; }
        public GH_ComponentParamServer Params { get; } = new();
        public bool Locked { get; set; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        public virtual void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);
        /// <summary>
        /// Write and Read store and restore nothing in this stub and only report success;
        /// Grasshopper's base versions serialise the component's own state, such as its parameters,
        /// so overrides that call them get that saved as well.
        /// </summary>
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;
        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;
        /// <summary>
        /// Does nothing here; in Grasshopper it raises the object's display-expired event so the
        /// canvas redraws.
        /// </summary>
        public void OnDisplayExpired(bool redraw) { }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => messages.Add((level, text));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => messages.Where(m => m.Level == level).Select(m => m.Text).ToList();

        /// <summary>Clears the outputs; a component placed on a document then solves again.</summary>
        public void ExpireSolution(bool recompute)
        {
            foreach (var p in Params.Output) p.VolatileData.Clear();
            // Solves only this component, at once, and touches no other object; in Grasshopper
            // expiring also expires the objects downstream, and recompute asks the document for a
            // new solution rather than solving on the spot.
            if (recompute && OnPingDocument() != null) ComputeData();
        }

        /// <summary>The solve: inputs collect their data (a required input without any stops it), then SolveInstance runs once per
        /// item (item access) or branch (list access) of the longest input, shorter inputs repeating their last.</summary>
        public void ComputeData()
        {
            if (solving) return;
            solving = true;
            try
            {
                messages.Clear();
                foreach (var p in Params.Output) p.VolatileData.Clear();
                foreach (var p in Params.Input) p.Collect(this);
                var missing = Params.Input.Where(p => !p.Optional && p.VolatileData.DataCount == 0).ToList();
                foreach (var p in missing) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                if (missing.Count > 0) return;
                var n = Math.Max(1, Params.Input.Select(p => p.Iterations).DefaultIfEmpty(0).Max());
                var driver = Params.Input.FirstOrDefault(p => p.Access != GH_ParamAccess.tree && p.Iterations == n);
                for (var k = 0; k < n; k++)
                {
                    var path = driver == null ? new GH_Path(0) : driver.Access == GH_ParamAccess.item ? driver.Item(k).Path : driver.VolatileData.Paths[k];
                    SolveInstance(new DataAccess(this, k, path));
                }
            }
            catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + (e.InnerException ?? e).Message); }
            finally { solving = false; }
        }

        class DataAccess(GH_Component c, int k, GH_Path path) : IGH_DataAccess
        {
            int In(string name) => c.Params.Input.FindIndex(p => p.Name == name);
            GH_Param Out(int index) => c.Params.Output[index];

            bool Convert<T>(IGH_Goo goo, ref T destination)
            {
                if (goo is T t) { destination = t; return true; }
                if (goo.CastTo(out T q)) { destination = q; return true; }
                if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                {
                    var n = (IGH_Goo)Activator.CreateInstance(typeof(T));
                    if (n.CastFrom(goo)) { destination = (T)n; return true; }
                }
                c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
                return false;
            }

            public bool GetData<T>(int index, ref T destination)
            {
                var p = c.Params.Input[index];
                if (p.VolatileData.DataCount == 0) return false;
                var goo = p.Item(k).Goo;
                return goo != null && Convert(goo, ref destination);
            }

            public bool GetData<T>(string name, ref T destination) => GetData(In(name), ref destination);

            public bool GetDataList<T>(int index, List<T> list)
            {
                var data = c.Params.Input[index].VolatileData;
                if (data.PathCount == 0) return false;
                foreach (var goo in data.Branches[Math.Min(k, data.PathCount - 1)])
                {
                    T v = default;
                    if (goo == null || Convert(goo, ref v)) list.Add(v);
                }
                return true;
            }

            public bool GetDataList<T>(string name, List<T> list) => GetDataList(In(name), list);

            public bool GetDataTree<T>(string name, out GH_Structure<T> tree)
            {
                var data = c.Params.Input[In(name)].VolatileData;
                tree = new GH_Structure<T>();
                for (var b = 0; b < data.PathCount; b++)
                    foreach (var goo in data.Branches[b])
                    {
                        T v = default;
                        if (goo == null || Convert(goo, ref v)) tree.Append(v, data.Paths[b]);
                    }
                return true;
            }

            public void SetData(int index, object data) => Out(index).VolatileData.Append(Out(index).Cast(data), path);
            public void SetData(string name, object data) => SetData(c.Params.Output.FindIndex(p => p.Name == name), data);
            public void SetDataList(int index, IEnumerable data) => Out(index).VolatileData.AppendRange(data.Cast<object>().Select(Out(index).Cast), path);

            public void SetDataTree(int index, IGH_Structure tree)
            {
                for (var b = 0; b < tree.Paths.Count; b++)
                    Out(index).VolatileData.AppendRange(tree.GetBranch(b).Cast<object>().Select(Out(index).Cast), tree.Paths[b]);
            }
        }

        public class GH_InputParamManager(GH_Component owner)
        {
            public GH_Param this[int index] => owner.Params.Input[index];

            void Add(GH_Param p, object defaultValue = null)
            {
                if (defaultValue != null) p.SetPersistentData(defaultValue);
                owner.Params.Input.Add(p);
            }

            /// <summary>
            /// The description argument is ignored by every Add method of both parameter managers,
            /// while Grasshopper stores it on the parameter for its tooltip.
            /// </summary>
            public void AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Text", access, GH_Param.Typed<GH_String>()));
            public void AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue) => Add(new GH_Param(name, nickname, "Text", access, GH_Param.Typed<GH_String>()), defaultValue);
            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Number", access, GH_Param.Typed<GH_Number>()));
            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue) => Add(new GH_Param(name, nickname, "Number", access, GH_Param.Typed<GH_Number>()), defaultValue);
            public void AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int defaultValue) => Add(new Param_Integer(name, nickname, access), defaultValue);
            public void AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Boolean", access, GH_Param.Typed<GH_Boolean>()));
            public void AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) => Add(new GH_Param(name, nickname, "Boolean", access, GH_Param.Typed<GH_Boolean>()), defaultValue);
            public void AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Generic Data", access, GH_Convert.ToGoo));
            public void AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Brep", access, GH_Param.Typed<GH_Brep>()));
            public void AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new GH_Param(name, nickname, "Mesh", access, GH_Param.Typed<GH_Mesh>()));

            public void AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                Func<object, IGH_Goo> brep = GH_Param.Typed<GH_Brep>(), mesh = GH_Param.Typed<GH_Mesh>();
                // Casts only to breps or meshes, or passes through goo that is already geometric;
                // Grasshopper's geometry parameter also takes points, curves, surfaces and other
                // geometry.
                Add(new GH_Param(name, nickname, "Geometry", access, v => v is IGH_GeometricGoo g ? g : brep(v) ?? mesh(v)));
            }
        }

        public class GH_OutputParamManager(GH_Component owner)
        {
            void Add(string name, string nickname, string typeName, GH_ParamAccess access, Func<object, IGH_Goo> cast) => owner.Params.Output.Add(new GH_Param(name, nickname, typeName, access, cast));

            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, "Number", access, GH_Param.Typed<GH_Number>());
            public void AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, "Text", access, GH_Param.Typed<GH_String>());
            public void AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, "Generic Data", access, GH_Convert.ToGoo);
            public void Register_GenericParam(string name, string nickname, string description) => AddGenericParameter(name, nickname, description, GH_ParamAccess.item);
            public void Register_StringParam(string name, string nickname, string description) => AddTextParameter(name, nickname, description, GH_ParamAccess.item);
            public void Register_MeshParam(string name, string nickname, string description) => Add(name, nickname, "Mesh", GH_ParamAccess.item, GH_Param.Typed<GH_Mesh>());
            public void Register_LineParam(string name, string nickname, string description) => Register_LineParam(name, nickname, description, GH_ParamAccess.item);
            public void Register_LineParam(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, "Line", access, GH_Param.Typed<GH_Line>());
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>An integer input whose named values (as offered in its menu) may also be given by name.</summary>
    public class Param_Integer : GH_Param
    {
        readonly Dictionary<string, int> named = new();
        internal Param_Integer(string name, string nickname, GH_ParamAccess access) : base(name, nickname, "Integer", access, Typed<GH_Integer>()) { }
        public void AddNamedValue(string name, int value) => named[name] = value;
        internal override IGH_Goo Cast(object value) => value is string s && named.TryGetValue(s, out var i) ? new GH_Integer(i) : base.Cast(value);
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>A cluster: a component holding a document of its own. None is made here.</summary>
    public abstract class GH_Cluster : GH_DocumentObject { }
}
