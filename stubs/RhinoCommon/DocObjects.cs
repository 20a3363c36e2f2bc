// Stand-in for RhinoCommon (the Rhino host): document objects, attributes, layers, materials and the document tables.
using System.Collections;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint { Brep = 0x10, Extrusion = 0x40000000 }

    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromMaterial = 2 }
    public enum ObjectMaterialSource { MaterialFromObject = 1 }

    public class ObjectAttributes
    {
        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public ObjectMaterialSource MaterialSource { get; set; }
        public int MaterialIndex { get; set; } = -1;
        internal bool Visible = true;
        internal Guid ObjectId;
        internal ObjectAttributes Duplicate() => (ObjectAttributes)MemberwiseClone();
    }

    public class RhinoObject
    {
        internal bool selected, deleted;
        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes)
        {
            Document = doc; Geometry = geometry; Attributes = attributes; Id = attributes.ObjectId;
        }
        internal static RhinoObject Create(RhinoDoc doc, GeometryBase g, ObjectAttributes a) => g switch
        {
            Brep => new BrepObject(doc, g, a),
            Extrusion => new ExtrusionObject(doc, g, a),
            _ => new RhinoObject(doc, g, a)
        };
        public Guid Id { get; }
        public RhinoDoc Document { get; }
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; }
        public string Name => Attributes.Name;
        public bool IsHidden => !Attributes.Visible;
        /// <summary>Shown unless hidden itself or its layer is.</summary>
        public bool Visible => Attributes.Visible && (Document.Layers.FindIndex(Attributes.LayerIndex)?.IsVisible ?? true);
        /// <summary>Attribute edits take effect at once; committing marks the document modified.</summary>
        public bool CommitChanges() { Document.Modified = true; return true; }
    }

    public class BrepObject : RhinoObject { internal BrepObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } }
    public class ExtrusionObject : RhinoObject { internal ExtrusionObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } }

    public class ObjRef
    {
        readonly RhinoDoc doc;
        public ObjRef(RhinoDoc doc, Guid id) { this.doc = doc; ObjectId = id; }
        public Guid ObjectId { get; }
        public RhinoObject Object() => doc.Objects.FindId(ObjectId);
    }

    public class Layer
    {
        internal RhinoDoc Doc;
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        public int Index { get; internal set; } = -1;
        public bool IsVisible { get; set; } = true;
        /// <summary>No layer is ever deleted here.</summary>
        public bool IsDeleted => false;
        public string FullPath
        {
            get
            {
                var parent = ParentLayerId == Guid.Empty ? null : Doc?.Layers.FirstOrDefault(l => l.Id == ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }
        /// <summary>The direct children, or null when there are none.</summary>
        public Layer[] GetChildren()
        {
            var c = Doc?.Layers.Where(l => l.ParentLayerId == Id && Id != Guid.Empty).ToArray();
            return c == null || c.Length == 0 ? null : c;
        }
    }

    public class Material
    {
        public string Name { get; set; }
        public Color DiffuseColor { get; set; } = Color.White;
        public Color SpecularColor { get; set; } = Color.White;
    }

    public class ObjectEnumeratorSettings
    {
        /// <summary>Object names to match; * and ? are wildcards.</summary>
        public string NameFilter { get; set; }
    }

    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject o) { TheObject = o; }
        public RhinoObject TheObject { get; }
        public Guid ObjectId => TheObject.Id;
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoObject[] objects, bool selected) { RhinoObjects = objects; Selected = selected; }
        public RhinoObject[] RhinoObjects { get; }
        public bool Selected { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs() { }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc doc;
        internal readonly List<RhinoObject> L = new();
        internal ObjectTable(RhinoDoc d) { doc = d; }
        IEnumerable<RhinoObject> Live => L.Where(o => !o.deleted);

        /// <summary>Adds a copy of the geometry (to layer 0 without attributes) and raises AddRhinoObject.</summary>
        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            var a = attributes?.Duplicate() ?? new ObjectAttributes();
            if (a.ObjectId == Guid.Empty || FindId(a.ObjectId) != null) a.ObjectId = Guid.NewGuid();
            var o = RhinoObject.Create(doc, geometry.Duplicate(), a);
            L.Add(o);
            doc.Modified = true;
            doc.OnAdd(o);
            return o.Id;
        }

        public bool Delete(Guid objectId, bool quiet)
        {
            var o = FindId(objectId);
            if (o == null) return false;
            o.deleted = true; o.selected = false;
            doc.Modified = true;
            doc.OnDelete(o);
            return true;
        }

        public bool Hide(Guid objectId, bool ignoreLayerMode)
        {
            var o = FindId(objectId);
            if (o == null) return false;
            o.Attributes.Visible = false;
            doc.Modified = true;
            return true;
        }

        public RhinoObject Find(Guid objectId) => FindId(objectId);
        public RhinoObject FindId(Guid id) => Live.FirstOrDefault(o => o.Id == id);
        public RhinoObject[] FindByLayer(Layer layer) => Live.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => Live.Where(o => o.selected).ToList();
        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            var rx = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(settings.NameFilter ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return Live.Where(o => rx.IsMatch(o.Name ?? "")).ToList();
        }

        /// <summary>A brep filter also takes extrusions, as the host's pickers do.</summary>
        internal static bool Matches(RhinoObject o, ObjectType filter) =>
            o.Geometry is Extrusion ? (filter & (ObjectType.Brep | ObjectType.Extrusion)) != 0 : o.Geometry is Brep && (filter & ObjectType.Brep) != 0;

        public bool Select(Guid objectId) => Select(new[] { objectId }, true) == 1;
        public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);
        public int Select(IEnumerable<Guid> objectIds, bool select)
        {
            var objs = objectIds.Select(FindId).Where(o => o != null).Distinct().ToArray();
            var changed = objs.Where(o => o.selected != select).ToArray();
            foreach (var o in objs) o.selected = select;
            doc.OnSelect(changed, select);
            return objs.Length;
        }
        public int UnselectAll()
        {
            var n = 0;
            foreach (var o in L.Where(o => o.selected)) { o.selected = false; n++; }
            if (n > 0) doc.OnDeselectAll();
            return n;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        readonly RhinoDoc doc;
        internal readonly List<Layer> L = new();
        internal LayerTable(RhinoDoc d) { doc = d; }
        public Layer this[int index] => L[index];

        /// <summary>Adds a copy; -1 when the name is empty or a layer with the same full path exists.</summary>
        public int Add(Layer layer)
        {
            if (string.IsNullOrEmpty(layer.Name)) return -1;
            var copy = new Layer { Doc = doc, Name = layer.Name, Id = layer.Id == Guid.Empty ? Guid.NewGuid() : layer.Id, ParentLayerId = layer.ParentLayerId, Color = layer.Color, IsVisible = layer.IsVisible };
            if (L.Any(l => l.Id == copy.Id || string.Equals(l.FullPath, copy.FullPath, StringComparison.OrdinalIgnoreCase))) return -1;
            copy.Index = L.Count;
            L.Add(copy);
            doc.Modified = true;
            return copy.Index;
        }
        public Layer FindName(string layerName) => L.FirstOrDefault(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
        internal Layer FindIndex(int index) => index >= 0 && index < L.Count ? L[index] : null;
        /// <summary>Index of the layer with this "parent::child" path, or notFoundReturnValue.</summary>
        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            L.FirstOrDefault(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;
        public IEnumerator<Layer> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MaterialTable : IEnumerable<Material>
    {
        internal readonly List<Material> L = new();
        /// <summary>
        /// reference is ignored, so the material is stored, and written by the document file, like
        /// any other; RhinoCommon does not save reference materials in the file.
        /// </summary>
        public int Add(Material material, bool reference)
        {
            L.Add(material);
            return L.Count - 1;
        }
        public IEnumerator<Material> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One view and its viewport; redraws draw nothing.</summary>
    public class ViewTable
    {
        public RhinoView ActiveView { get; } = new();
    }
}
