/*
 * Declares a lookup that maps buildings and template names to display colors, lets a template's
 * color be set, and exposes known colors.
 */
using Umi.RhinoServices.Buildings;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Umi.SiteAnalysis
{
    public interface IFalsecolorService
    {
        IReadOnlyDictionary<string, Color> KnownColors { get; }

        Color? GetBuildingColor(IUmiBuilding building);

        Color GetTemplateColor(string templateName);

        bool SetTemplateColor(string templateName, Color color);
    }
}
