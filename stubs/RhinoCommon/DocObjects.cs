// Stand-in for RhinoCommon (the Rhino host): document objects, attributes, layers, materials and the document tables.
using System.Collections;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Light = 0x100, Annotation = 0x200,
        InstanceReference = 0x1000, TextDot = 0x2000, Grip = 0x4000, Extrusion = 0x40000000, AnyObject = 0xFFFFFFFF
    }

    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }
    public enum ObjectMaterialSource { MaterialFromLayer = 0, MaterialFromObject = 1, MaterialFromParent = 2 }

    public class ObjectAttributes
    {
        internal Dictionary<string, string> UserStrings = new();
        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectMaterialSource MaterialSource { get; set; }
        public int MaterialIndex { get; set; } = -1;
        public bool Visible { get; set; } = true;
        public Guid ObjectId { get; internal set; }
        public bool SetUserString(string key, string value)
        {
            if (value == null) UserStrings.Remove(key); else UserStrings[key] = value;
            return true;
        }
        public string GetUserString(string key) => UserStrings.TryGetValue(key, out var v) ? v : null;
        public ObjectAttributes Duplicate()
        {
            var a = (ObjectAttributes)MemberwiseClone();
            a.UserStrings = new Dictionary<string, string>(UserStrings);
            return a;
        }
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
            Mesh => new MeshObject(doc, g, a),
            Curve => new CurveObject(doc, g, a),
            Rhino.Geometry.Point => new PointObject(doc, g, a),
            _ => new RhinoObject(doc, g, a)
        };
        public Guid Id { get; }
        public RhinoDoc Document { get; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; }
        public string Name { get => Attributes.Name; set => Attributes.Name = value; }
        public ObjectType ObjectType => Geometry switch
        {
            Extrusion => ObjectType.Extrusion,
            Brep => ObjectType.Brep,
            Surface => ObjectType.Surface,
            Mesh => ObjectType.Mesh,
            Curve => ObjectType.Curve,
            Rhino.Geometry.Point => ObjectType.Point,
            _ => ObjectType.None
        };
        public bool IsDeleted => deleted;
        public bool IsHidden => !Attributes.Visible;
        public bool Visible => Attributes.Visible && (Document.Layers.Count <= Attributes.LayerIndex || Attributes.LayerIndex < 0 || Document.Layers[Attributes.LayerIndex].IsVisible);
        public bool IsValid => Geometry?.IsValid ?? false;
        public int IsSelected(bool checkSubObjects) => selected ? 1 : 0;
        public int Select(bool on) => Document.Objects.Select(Id, on) ? 1 : 0;
        public GeometryBase DuplicateGeometry() => Geometry.Duplicate();
        /// <summary>Attribute edits take effect at once; committing marks the document modified.</summary>
        public bool CommitChanges() { Document.Modified = true; return true; }
    }

    public class BrepObject : RhinoObject { internal BrepObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Brep BrepGeometry => (Brep)Geometry; }
    public class ExtrusionObject : RhinoObject { internal ExtrusionObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Extrusion ExtrusionGeometry => (Extrusion)Geometry; }
    public class MeshObject : RhinoObject { internal MeshObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Mesh MeshGeometry => (Mesh)Geometry; }
    public class CurveObject : RhinoObject { internal CurveObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Curve CurveGeometry => (Curve)Geometry; }
    public class PointObject : RhinoObject { internal PointObject(RhinoDoc d, GeometryBase g, ObjectAttributes a) : base(d, g, a) { } public Geometry.Point PointGeometry => (Geometry.Point)Geometry; }

    public class ObjRef
    {
        readonly RhinoDoc doc;
        public ObjRef(RhinoObject rhinoObject) { doc = rhinoObject.Document; ObjectId = rhinoObject.Id; }
        public ObjRef(RhinoDoc doc, Guid id) { this.doc = doc; ObjectId = id; }
        public ObjRef(Guid id) : this(RhinoDoc.ActiveDoc, id) { }
        public Guid ObjectId { get; }
        public RhinoObject Object() => doc.Objects.FindId(ObjectId);
        public GeometryBase Geometry() => Object()?.Geometry;
        public Brep Brep() => Geometry() switch { Brep b => b, Extrusion e => e.ToBrep(), _ => null };
        public Curve Curve() => Geometry() as Curve;
        public Mesh Mesh() => Geometry() as Mesh;
        public Surface Surface() => Geometry() as Surface;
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
        public bool IsLocked { get; set; }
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
        public bool CommitChanges() { if (Doc != null) Doc.Modified = true; return true; }
    }

    public class Material
    {
        public string Name { get; set; }
        public Color DiffuseColor { get; set; } = Color.White;
        public Color SpecularColor { get; set; } = Color.White;
        public Color EmissionColor { get; set; } = Color.Black;
        public double Transparency { get; set; }
        public int Index { get; internal set; } = -1;
        public bool CommitChanges() => true;
    }

    public class ObjectEnumeratorSettings
    {
        /// <summary>Object names to match; * and ? are wildcards.</summary>
        public string NameFilter { get; set; }
        public int LayerIndexFilter { get; set; } = -1;
        public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
        public bool HiddenObjects { get; set; }
        public bool SelectedObjectsFilter { get; set; }
    }

    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject o) { TheObject = o; }
        public RhinoObject TheObject { get; }
        public Guid ObjectId => TheObject.Id;
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoDoc doc, RhinoObject[] objects, bool selected) { Document = doc; RhinoObjects = objects; Selected = selected; }
        public RhinoDoc Document { get; }
        public RhinoObject[] RhinoObjects { get; }
        public bool Selected { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int count) { Document = doc; ObjectCount = count; }
        public RhinoDoc Document { get; }
        public int ObjectCount { get; }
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
        public int Count => Live.Count();

        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            var a = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };
            if (a.ObjectId == Guid.Empty || FindId(a.ObjectId) != null) a.ObjectId = Guid.NewGuid();
            var o = RhinoObject.Create(doc, geometry.Duplicate(), a);
            L.Add(o);
            doc.Modified = true;
            doc.OnAdd(o);
            return o.Id;
        }
        public Guid AddBrep(Brep brep) => Add(brep);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
        public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion);
        public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
        public Guid AddMesh(Mesh mesh) => Add(mesh);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
        public Guid AddCurve(Curve curve) => Add(curve);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddPoint(Point3d point) => Add(new Geometry.Point(point));
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Geometry.Point(point), attributes);
        public Guid AddLine(Point3d from, Point3d to) => Add(new LineCurve(from, to));
        public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line), attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points) => Add(new PolylineCurve(points));
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);

        public RhinoObject Find(Guid objectId) => FindId(objectId);
        public RhinoObject FindId(Guid id) => Live.FirstOrDefault(o => o.Id == id);
        public RhinoObject[] FindByLayer(Layer layer) => Live.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        public RhinoObject[] FindByLayer(string layerName) => doc.Layers.FindName(layerName) is { } l ? FindByLayer(l) : new RhinoObject[0];

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => Live.Where(o => o.selected).ToList();
        public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => GetObjectList(new ObjectEnumeratorSettings { ObjectTypeFilter = typeFilter });
        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            var rx = settings.NameFilter == null ? null : new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(settings.NameFilter).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return Live.Where(o => (rx == null || o.Name != null && rx.IsMatch(o.Name)) && (settings.LayerIndexFilter < 0 || o.Attributes.LayerIndex == settings.LayerIndexFilter)
                && Matches(o, settings.ObjectTypeFilter) && (settings.HiddenObjects || !o.IsHidden) && (!settings.SelectedObjectsFilter || o.selected)).ToList();
        }

        /// <summary>A brep filter also takes extrusions, as the host's pickers do.</summary>
        internal static bool Matches(RhinoObject o, ObjectType filter) =>
            filter == ObjectType.None || filter == ObjectType.AnyObject || (filter & o.ObjectType) != 0 || o.ObjectType == ObjectType.Extrusion && (filter & ObjectType.Brep) != 0;

        public bool Select(Guid objectId) => Select(objectId, true);
        public bool Select(Guid objectId, bool select) => Select(new[] { objectId }, select) == 1;
        public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);
        public int Select(IEnumerable<Guid> objectIds, bool select)
        {
            var objs = objectIds.Select(FindId).Where(o => o != null).Distinct().ToArray();
            var changed = objs.Where(o => o.selected != select).ToArray();
            foreach (var o in objs) o.selected = select;
            doc.OnSelect(changed, select);
            return objs.Length;
        }
        public int UnselectAll() => UnselectAll(false);
        public int UnselectAll(bool ignorePersistentSelections)
        {
            var n = 0;
            foreach (var o in L.Where(o => o.selected)) { o.selected = false; n++; }
            if (n > 0) doc.OnDeselectAll(n);
            return n;
        }

        public bool Delete(Guid objectId, bool quiet) => FindId(objectId) is { } o && Delete(o, quiet);
        public bool Delete(ObjRef objref, bool quiet) => Delete(objref.ObjectId, quiet);
        public bool Delete(RhinoObject obj, bool quiet)
        {
            if (obj == null || obj.deleted) return false;
            obj.deleted = true; obj.selected = false;
            doc.Modified = true;
            doc.OnDelete(obj);
            return true;
        }
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        /// <summary>Swaps in new geometry under the same id, raised as a delete and an add.</summary>
        public bool Replace(Guid objectId, GeometryBase geometry)
        {
            var old = FindId(objectId);
            if (old == null || geometry == null) return false;
            Delete(old, true);
            L.Remove(old);
            return Add(geometry, old.Attributes) == objectId;
        }
        public bool Replace(Guid objectId, Brep brep) => Replace(objectId, (GeometryBase)brep);
        public bool Replace(Guid objectId, Mesh mesh) => Replace(objectId, (GeometryBase)mesh);
        public bool Replace(Guid objectId, Curve curve) => Replace(objectId, (GeometryBase)curve);
        public bool Replace(ObjRef objref, Brep brep) => Replace(objref.ObjectId, (GeometryBase)brep);

        public bool Hide(Guid objectId, bool ignoreLayerMode) => SetVisible(objectId, false);
        public bool Show(Guid objectId, bool ignoreLayerMode) => SetVisible(objectId, true);
        bool SetVisible(Guid id, bool on)
        {
            var o = FindId(id);
            if (o == null) return false;
            o.Attributes.Visible = on; doc.Modified = true;
            return true;
        }
        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet) => FindId(objectId) is { } o && ModifyAttributes(o, newAttributes, quiet);
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            var a = newAttributes.Duplicate(); a.ObjectId = obj.Id;
            obj.Attributes = a; doc.Modified = true;
            return true;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        readonly RhinoDoc doc;
        internal readonly List<Layer> L = new();
        internal LayerTable(RhinoDoc d) { doc = d; }
        public int Count => L.Count;
        public Layer this[int index] => L[index];
        public int CurrentLayerIndex { get; set; }
        public Layer CurrentLayer => L[CurrentLayerIndex];

        /// <summary>Adds a copy; -1 when the name is empty or a layer with the same full path exists.</summary>
        public int Add(Layer layer)
        {
            if (string.IsNullOrEmpty(layer.Name)) return -1;
            var copy = new Layer { Doc = doc, Name = layer.Name, Id = layer.Id == Guid.Empty ? Guid.NewGuid() : layer.Id, ParentLayerId = layer.ParentLayerId, Color = layer.Color, IsVisible = layer.IsVisible, IsLocked = layer.IsLocked };
            if (L.Any(l => l.Id == copy.Id || string.Equals(l.FullPath, copy.FullPath, StringComparison.OrdinalIgnoreCase))) return -1;
            copy.Index = L.Count;
            L.Add(copy);
            doc.Modified = true;
            return copy.Index;
        }
        public int Add(string layerName, Color layerColor) => Add(new Layer { Name = layerName, Color = layerColor });
        public Layer FindName(string layerName) => L.FirstOrDefault(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
        public Layer FindId(Guid layerId) => L.FirstOrDefault(l => l.Id == layerId);
        public Layer FindIndex(int index) => index >= 0 && index < L.Count ? L[index] : null;
        /// <summary>Index of the layer with this "parent::child" path, or notFoundReturnValue.</summary>
        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            L.FirstOrDefault(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;
        public IEnumerator<Layer> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MaterialTable : IEnumerable<Material>
    {
        internal readonly List<Material> L = new();
        public int Count => L.Count;
        public Material this[int index] => L[index];
        public int Add(Material material) => Add(material, false);
        public int Add(Material material, bool reference)
        {
            material.Index = L.Count;
            L.Add(material);
            return material.Index;
        }
        public IEnumerator<Material> GetEnumerator() => L.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One view and its viewport; redraws draw nothing.</summary>
    public class ViewTable : IEnumerable<RhinoView>
    {
        public RhinoView ActiveView { get; } = new();
        public void Redraw() { }
        public IEnumerator<RhinoView> GetEnumerator() => new[] { ActiveView }.AsEnumerable().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
