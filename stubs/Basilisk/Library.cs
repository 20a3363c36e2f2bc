// Stand-in for the outside Basilisk library: the template library, read and written as JSON or XML.
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Basilisk.Core;

/// <summary>Every component of a library, one list per component type.</summary>
public class Library
{
    // JSON keeps shared components shared ($id/$ref) and names the glazing or gas type of a window layer.
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        TypeNameHandling = TypeNameHandling.Auto,
        Formatting = Newtonsoft.Json.Formatting.Indented
    };

    private static readonly XmlSerializer Xml = new(typeof(Library));

    public List<BuildingTemplate> BuildingTemplates { get; set; } = new();
    public List<DaySchedule> DaySchedules { get; set; } = new();
    public List<DomesticHotWaterSettings> DomesticHotWaterSettings { get; set; } = new();
    public List<GasMaterial> GasMaterials { get; set; } = new();
    public List<GlazingMaterial> GlazingMaterials { get; set; } = new();
    public List<OpaqueConstruction> OpaqueConstructions { get; set; } = new();
    public List<OpaqueMaterial> OpaqueMaterials { get; set; } = new();
    public List<StructureInformation> StructureDefinitions { get; set; } = new();
    public List<ZoneVentilation> VentilationSettings { get; set; } = new();
    public List<WeekSchedule> WeekSchedules { get; set; } = new();
    public List<WindowConstruction> WindowConstructions { get; set; } = new();
    public List<WindowSettings> WindowSettings { get; set; } = new();
    public List<YearSchedule> YearSchedules { get; set; } = new();
    public List<ZoneConditioning> ZoneConditionings { get; set; } = new();
    public List<ZoneConstructions> ZoneConstructionSets { get; set; } = new();
    public List<ZoneLoads> ZoneLoads { get; set; } = new();
    public List<ZoneDefinition> Zones { get; set; } = new();

    public static Library FromJson(string json) => JsonConvert.DeserializeObject<Library>(json, JsonSettings);

    public string ToJson() => JsonConvert.SerializeObject(this, JsonSettings);

    /// <summary>Reads the XmlSerializer form of a library, in which every reference is written out in full.</summary>
    public static Library FromXml(string xml)
    {
        using var reader = XmlReader.Create(new StringReader(xml));
        return ((Library)Xml.Deserialize(reader)).Link();
    }

    /// <summary>
    /// Makes equal components (same type and name) one shared instance, the first met, listed once in the list of its
    /// type; components found only inside others are added to their lists.
    /// </summary>
    internal Library Link()
    {
        var lists = GetType().GetProperties().ToDictionary(p => p.PropertyType.GetGenericArguments()[0], p => (IList)p.GetValue(this));
        var roots = lists.Values.SelectMany(l => l.Cast<object>()).ToList();
        foreach (var list in lists.Values) list.Clear();
        var seen = new Dictionary<LibraryComponent, LibraryComponent>();

        object Visit(object o)
        {
            if (o is null or string or double[]) return o;
            if (o is LibraryComponent c)
            {
                if (seen.TryGetValue(c, out var known)) return known;
                seen.Add(c, c);
                lists[c.GetType()].Add(c);
            }
            if (o is IList items)
                for (var i = 0; i < items.Count; i++) items[i] = Visit(items[i]);
            else
                foreach (var p in o.GetType().GetProperties().Where(p => p.CanWrite && !p.PropertyType.IsValueType))
                    p.SetValue(o, Visit(p.GetValue(o)));
            return o;
        }

        roots.ForEach(r => Visit(r));
        return this;
    }
}
