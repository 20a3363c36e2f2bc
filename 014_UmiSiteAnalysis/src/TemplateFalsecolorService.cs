using System.Collections.Generic;
using System.Drawing;
using Umi.RhinoServices.Buildings;

namespace Umi.SiteAnalysis;

/// <summary>
/// Colours buildings by template; a template gets the next palette colour when first asked for.
/// </summary>
public class TemplateFalsecolorService : IFalsecolorService
{
    private static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.ForestGreen, Color.Firebrick, Color.MediumPurple, Color.SaddleBrown, Color.HotPink, Color.Gray, Color.Olive, Color.DarkTurquoise };
    private readonly Dictionary<string, Color> known = new();

    public IReadOnlyDictionary<string, Color> KnownColors => known;

    // Buildings without a template get no colour.
    public Color? GetBuildingColor(IUmiBuilding building) => building?.TemplateName is string name ? GetTemplateColor(name) : null;

    public Color GetTemplateColor(string templateName) =>
        known.TryGetValue(templateName, out var color) ? color : known[templateName] = Palette[known.Count % Palette.Length];

    // False when the template already has this colour.
    public bool SetTemplateColor(string templateName, Color color)
    {
        if (known.TryGetValue(templateName, out var old) && old == color) return false;
        known[templateName] = color;
        return true;
    }
}
