using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Umi.RhinoMaster.Controls;
using Umi.RhinoMaster.Properties;
using Umi.RhinoMaster.Services;
using Umi.RhinoMaster.Summarization;
using Umi.RhinoMaster.Viewer;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Energy.SimulationControlInterface;
using Umi.RhinoServices.Summarization;

namespace Umi.RhinoMaster;

public class MasterPlugIn : PlugIn
{
  public MasterPlugIn()
  {
    // Services are created here so they already exist when OnLoad wires them to Rhino.
    ServiceContainer.Init(ServiceConfiguration.CreateDefault());
  }

  /// <summary>
  /// A failure to start the browser is ignored, and the cursor is always restored in finally.
  /// </summary>
  internal static void OpenProjectSettingsHelp()
  {
    try
    {
      Mouse.OverrideCursor = Cursors.AppStarting;
      Process.Start(new ProcessStartInfo("https://docs.example/en/latest/docs/site-config.html") { UseShellExecute = true });
    }
    catch { }
    finally
    {
      Mouse.OverrideCursor = null;
    }
  }

  internal static void OpenBuildingSettingsHelp()
  {
    try {
      Mouse.OverrideCursor = Cursors.AppStarting;
      Process.Start(new ProcessStartInfo("https://docs.example/en/latest/docs/model-setup-buildings.html") { UseShellExecute = true });
    }
    catch { }
    finally {
      Mouse.OverrideCursor = null;
    }
  }

  protected override LoadReturnCode OnLoad(ref string errorMessage)
  {
    EnergySimulatorRegistrar.Instance.RegisterSimulator(new NullEnergySimulator());
    Panels.RegisterPanel(
      this,
      typeof(UmiControl),
      "UMI",
      Resources.Panel,
      PanelType.System);
    Panels.RegisterPanel(
      this,
      typeof(ViewerControl),
      "UMI results",
      Resources.Panel,
      PanelType.System);

    // NOTE: We introduce static global state here for convenience, but this could be refactored into
    //       a specialized dependency injection approach if coupling becomes a problem.
    BuildingEventSource.Instance = ServiceContainer.Instance.BuildingStore;
    // BuildingEventSource.Instance is set just above, before this call; SubscribeDatabaseHandlers
    // later in this method reads it.
    ServiceContainer.Instance.ConnectToRhino();

    SummaryProviderRegistrar.Instance.RegisterProvider(new FrameworkSummaryProvider());

    RhinoDoc.CloseDocument += this.OnCloseDocument;

    ServiceContainer.Instance.EventSource.ProjectOpened += ServiceContainer.Instance.TitleRewriteManager.OnProjectOpened;
    ServiceContainer.Instance.EventSource.ProjectClosed += ServiceContainer.Instance.TitleRewriteManager.OnProjectClosed;

    // Initialize user-requested sensible defaults.
    SetDefaultPaths();

    ServiceContainer.Instance.PreviewConduitDispatcher.IsFloorLinePreviewingEnabled = false;
    ServiceContainer.Instance.PreviewConduitDispatcher.IsWindowPreviewingEnabled   = true;

    ServiceContainer.Instance.BuildingPreviewEventConsumer.StartConsuming();

    SubscribeDatabaseHandlers();

    // Any view model not yet created is skipped by the null-conditional call.
    ProjectSettingsViewModel.Instance  ?.ConnectToServices(ServiceContainer.Instance);
    BuildingSettingsViewModel.Instance ?.ConnectToServices(ServiceContainer.Instance);
    ViewerControlViewModel.Instance    ?.ConnectToServices(ServiceContainer.Instance);
    SimulationsViewModel.Instance      ?.ConnectToServices(ServiceContainer.Instance);

    // SimulationsViewModel is looked up when the callback runs, so it may still be null then.
    SimulationControlWindow.Instance.ViewModel.FalsecolorAccordingToSelectedTab = () =>
    {
      SimulationsViewModel.Instance?.FalsecolorAccordingToSelectedTab();
    };

    SimulationControlWindow.Instance.ViewModel.NotifySimulatorsOfResultsPurge = () =>
    {
      ServiceContainer.SafeInstance.SimulationPreparer.NotifySimulatorsOfResultsPurge();
    };

    return LoadReturnCode.Success;
  }

  // Default paths for build
  private static void SetDefaultPaths()
  {
    Umi.RhinoServices.DefaultPaths.Epw             = DefaultPaths.Epw;
    Umi.RhinoServices.DefaultPaths.TemplateLibrary = DefaultPaths.TemplateLibrary;
  }

  private void OnCloseDocument(object sender, DocumentEventArgs e)
  {
    // NOTE: This handler is called around three times when closing Rhino. Checking if the context
    //       is null avoids having to do all the cleanup on successive invocations.
    if (UmiContext.Current is not null)
    {
      // The context is nulled before NotifyProjectClosed, so listeners already see no active
      // project.
      ServiceContainer.Instance.BuildingStore.Clear();
      ServiceContainer.Instance.PreviewRefresher.RefreshAllPreviews();
      UmiContext.Current = null;
      ServiceContainer.Instance.EventSource.NotifyProjectClosed();
    }
  }

  // Keep building IDs in Umi database in sync with objects in Rhino.
  //
  // There are two cases to handle here:
  //   1. Restoring an object with an undo operation. Need to un-delete the corresponding Umi DB objects.
  //          Or else, a new Umi building will be added by the regular BuildingAdded event.
  //          This DB event could be caused by the user but can also be an intermediate operation
  //          such as the one in MoveCommand.
  //   2. Deleting an object permanently. Actual deletion happens at certan conditions ('DeleteObjects' in RhinoDoc.cs).
  //          (source: https://discourse.mcneel.com/t/difference-between-buildtable-cleartable-purgetable/157711/2)
  //          Delete images for these objects from disk.
  private static void SubscribeDatabaseHandlers()
  {
    var buildings = BuildingEventSource.Instance;

    // With no open project this does nothing. IDs go to the database as strings.
    buildings.BuildingsAdded  += (s, e) => UmiContext.Current
                                                ?.Database
                                                 .UndeleteObjects(e.NewBuildings.Select(o => o.Id.ToString()));

    // Uses the same string form of the ID as the add handler, so an undo can find the same rows.
    buildings.BuildingsRemoved += (s, e) => UmiContext.Current
                                                ?.Database
                                                .DeleteObjects(e.RemovedBuildingIds.Select(id => id.ToString()));
  }

  // Constants
  private static readonly System.Drawing.Color UmiColor = System.Drawing.Color.FromArgb(0x00, 0xa9, 0x9d);
}
