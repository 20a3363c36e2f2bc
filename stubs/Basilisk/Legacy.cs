// Stand-in for the outside Basilisk library: the legacy XML template library and its conversion.
using System.Xml.Serialization;

namespace Basilisk.Legacy;

/// <summary>A legacy library: a &lt;TemplateLibrary&gt; XML file of building templates, each holding its components in full.</summary>
[XmlRoot("TemplateLibrary")]
public class Library
{
    private static readonly XmlSerializer Xml = new(typeof(Library));

    public List<Core.BuildingTemplate> Templates { get; set; } = new();

    public static Library Load(string path)
    {
        using var stream = File.OpenRead(path);
        return (Library)Xml.Deserialize(stream);
    }
}

public static class Conversion
{
    /// <summary>Builds a library whose lists hold every component of the templates, equal components made one.</summary>
    public static Core.Library Convert(Library legacy) => new Core.Library { BuildingTemplates = new(legacy.Templates) }.Link();
}
