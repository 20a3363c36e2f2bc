/*
 * Plugs the site analysis tab into Umi: it supplies the tab control and tooltip, colours buildings
 * through a template colour service, and reads and writes the last statistics through the tab's
 * view model.
 */
using System.Windows.Controls;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;

namespace Umi.SiteAnalysis;

public class SiteAnalysisPlugIn : UmiModule
{
    private readonly ModuleControl moduleControl = new();

    /// <summary>
    /// Set by each constructed module; the latest wins.
    /// </summary>
    public SiteAnalysisPlugIn() => Instance = this;

    public static SiteAnalysisPlugIn Instance { get; private set; }

    public IFalsecolorService CurrentFalsecolorService { get; } = new TemplateFalsecolorService();

    // The statistics live in the view model the tab's XAML creates, so setting them refreshes the tab.
    public SiteStatistics LastCalculatedStatistics
    {
        // Null while no view model exists.
        get => ModuleControlViewModel.Instance?.LastCalculatedStatistics;
        set => ModuleControlViewModel.Instance.LastCalculatedStatistics = value;
    }

    protected override UserControl ModuleControl => moduleControl;

    protected override string TabHeaderToolTip => "Site analysis";

    protected override System.Drawing.Color? Falsecolor(IUmiBuilding building) => CurrentFalsecolorService.GetBuildingColor(building);
}
