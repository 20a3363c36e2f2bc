/*
 * Builds the plugin's whole service graph once, as a process-wide singleton, and later hooks that
 * graph to Rhino's events. Init must run first and only once, since it runs the private
 * constructor that creates every service in dependency order and passes shared instances into
 * several consumers. ConnectToRhino is then called on Instance or SafeInstance to subscribe the
 * handlers to Rhino's closing, idle, save and object events. The Rhino object and idle events only
 * start flowing through RhinoEventFacade once a project opens. The properties hand the same
 * instances to the rest of the plugin at public, internal or private level.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Rhino;
using Rhino.DocObjects;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Energy.SimulationControlInterface;
using Umi.RhinoServices.Energy.SimulationControlInterface.Commands;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Validation;
using Umi.RhinoServices.Validation.TemplateLibraryValidation;
using Umi.RhinoServices.Workspaces;
using Umi.RhinoMaster.Energy;
using Umi.RhinoMaster.GeometryPreviewing;
using Umi.RhinoMaster.Naming;
using Umi.RhinoMaster.ProjectControl;
using Umi.RhinoMaster.RecentProjects;
using Umi.RhinoMaster.Saving;
using Umi.RhinoMaster.TitleRewriting;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoServices.Summarization;

namespace Umi.RhinoMaster.Services
{
  public class ServiceContainer
  {
    #region Construction
    private ServiceContainer(ServiceConfiguration config)
    {
      // The queue is created before anything else because the consumer and producer built below
      // take this same instance, so events the producer takes from BuildingStore reach the
      // consumer bound to the preview conduit dispatcher.
      BuildingPreviewEventQueue = new BlockingCollection<BuildingEvent>();

      RhinoFacade = new RhinoFacade();
      RhinoEventFacade = new RhinoEventFacade();
      BuildingStore = new BuildingStore();
      PreviewConduitDispatcher = new PreviewConduitDispatcher(config.PreviewColor, BuildingStore, RhinoFacade);
      BuildingPreviewEventConsumer = new BuildingEventConsumer(PreviewConduitDispatcher, BuildingPreviewEventQueue);
      BuildingPreviewEventProducer = new BuildingEventProducer(BuildingPreviewEventQueue);
      BuildingPreviewEventProducer.ConnectToBuildingEventSource(BuildingStore);
      BundlePathGetter = new BundlePathGetter();
      ContextService = new ContextService();
      // Registrar and event source are existing static singletons, reused rather than constructed,
      // so other code reaching them directly sees the same objects.
      EnergySimulatorRegistrar = EnergySimulatorRegistrar.Instance;
      BuildingResolver = new BuildingResolver(RhinoFacade, EnergySimulatorRegistrar);
      BuildingEventDispatcher = new BuildingEventDispatcher(BuildingResolver, ContextService);
      FileSystem = new FileSystem();
      EventSource = UmiEventSource.Instance;
      // Registers BuildingStore with the event source, as the preview producer above also does, so
      // building changes reach both paths.
      EventSource.AddBuildingsEventSource(BuildingStore);
      // The preparer receives a console and an interactive validator, both created with null, plus
      // the shared FileSystem and registrar.
      SimulationPreparer = new SimulationPreparer(
        Validator.CreateConsole(null),
        new ContextGeometryGatherer(),
        FileSystem,
        Validator.CreateInteractive(null),
        RhinoFacade,
        EnergySimulatorRegistrar,
        new TemplateLibraryValidator(new DefaultTemplateLibraryValidationRuleset())
      );
      // Replaces the static dispatcher instance. The falsecolor callback uses ?. so it does
      // nothing while no SimulationsViewModel instance exists.
      EnergySimulationDispatcher.Instance = new EnergySimulationDispatcher(
        EventSource,
        RhinoFacade,
        SimulationPreparer,
        CheckpointManager.Instance,
        () => SimulationsViewModel.Instance?.FalsecolorAccordingToSelectedTab()
      );
      LastBundlePathService = new LastBundlePathService();
      LayersManager = new UmiLayersManager();
      NameService = new ObjectNameService(ContextService, RhinoFacade);
      PreviewRefresher = new PreviewRefresher(
        BuildingStore,
        BuildingPreviewEventConsumer,
        PreviewConduitDispatcher,
        BuildingPreviewEventProducer);
      ProjectSettingsHandlerRegistrar = ProjectSettingsHandlerRegistrar.Instance;
      // The only place the configured recent-projects file name is used.
      RecentProjects = new RecentProjectsService(new RecentProjectsSerializer(), new RecentProjectsStreamProvider(config.RecentProjectsFilename));
      Workspaces = new WorkspaceService(Path.GetTempPath(), EventSource, new WorkspaceFactory(FileSystem));
      // Needs BuildingResolver, Workspaces and the settings registrar, so it must stay after their
      // construction.
      ContextResolver = new ContextResolver(RhinoFacade, FileSystem, BuildingStore, BuildingResolver, Workspaces, EventSource, ProjectSettingsHandlerRegistrar);
      SaveFailureReporter = new SaveFailureReporter();
      // NotifyProjectSaving is passed as a method group, so Saver raises the project-saving
      // notification through this event source.
      Saver = new Saver(Workspaces, RecentProjects, RhinoFacade, EventSource.NotifyProjectSaving);
      SaveCoordinator = new SaveCoordinator(SaveFailureReporter, Saver);
      SaveHookBypasser = new SaveHookBypasser();
      // One LastBundlePathService instance is shared by SaveListener, TitleRewriteManager,
      // ProjectOpener and ProjectStarter, and one SaveHookBypasser by SaveListener,
      // TitleRewriteManager and ProjectStarter. Replacing either with a new instance for one
      // consumer would split their shared state.
      SaveListener = new SaveListener(ContextService, LastBundlePathService, RhinoFacade, SaveCoordinator, SaveHookBypasser, SummaryProviderRegistrar.Instance);
      ShutdownHandler = new ShutdownHandler(SaveCoordinator, Workspaces);
      // Relies on the dispatcher assigned above; moving this before that assignment would bind the
      // cancel command to whatever instance was there before.
      SimulationControlWindow.Instance.ViewModel.CancelCommand = new CancelCommand(EnergySimulationDispatcher.Instance, SimulationControlWindow.Instance.Dispatcher);
      TitleMonitor = new RhinoTitleMonitor();
      TitleRewriter = new RhinoTitleRewriter();
      TitleRewriteManager = new TitleRewriteManager(
        ContextService,
        LastBundlePathService,
        TitleMonitor,
        TitleRewriter,
        RhinoFacade,
        SaveHookBypasser
      );
      ProjectOpener = new ProjectOpener(
        BuildingResolver,
        BundlePathGetter,
        ContextResolver,
        LastBundlePathService,
        RecentProjects,
        RhinoFacade,
        EventSource,
        Workspaces
      );
      ProjectStarter = new ProjectStarter(
        BundlePathGetter,
        ContextResolver,
        EventSource,
        FileSystem,
        LastBundlePathService,
        LayersManager,
        RecentProjects,
        RhinoFacade,
        SaveHookBypasser,
        Saver,
        SummaryProviderRegistrar.Instance,
        Workspaces
      );
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Null until Init runs; the private setter means only Init can set it.
    /// </summary>
    public static ServiceContainer Instance { get; private set; }

    /// <returns>The singleton instance of this class</returns>
    /// <exception cref="InvalidOperationException">if the singleton instance holds no references</exception>
    public static ServiceContainer SafeInstance { get { return Instance ?? throw new InvalidOperationException("The service container has not been initialized"); } }

    /// <summary>
    /// Instantiate the service container.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// if the container has already been instantiated
    /// </exception>
    public static void Init(ServiceConfiguration config)
    {
      // A second Init throws instead of rebuilding, so the singletons assigned inside the
      // constructor are set only once.
      if (Instance is not null)
      {
        throw new InvalidOperationException("A service container has already been established");
      }
      Instance = new ServiceContainer(config);
    }
    #endregion

    #region Api
    /// <summary>
    /// Wire up services to Rhino's event streams.
    /// </summary>
    public void ConnectToRhino()
    {
      // Connect shutdown and idle handlers to Rhino's closing and idle events
      RhinoApp.Closing += ShutdownHandler.OnRhinoClosing;
      // Call ConnectToRhino once after Init. Each call adds another subscription of every handler,
      // and the lambda handlers below cannot be removed because no reference to them is kept.
      RhinoEventFacade.Idle += SaveCoordinator.OnIdle;
      RhinoEventFacade.Idle += TitleRewriteManager.OnIdle;

      // Connect SaveListener to Rhino's save events
      RhinoEventFacade.EndSaveDocument += (s, e) => SaveListener.OnEndSaveDocument(e.FileName, e.ExportSelected);

      // Connect TitleRewriteManager to Rhino's save events
      RhinoEventFacade.EndSaveDocument += (s, e) => TitleRewriteManager.OnEndSaveDocument(e.ExportSelected);

      // Connect BuildingEventDispatcher to Rhino's RhinoObject events
      RhinoEventFacade.AddRhinoObject += BuildingEventDispatcher.OnBuildingAdded;
      // Deletion goes to OnBuildingDeleted, while undeletion reuses OnBuildingAdded, so a restored
      // object is handled as a newly added building.
      RhinoEventFacade.DeleteRhinoObject += BuildingEventDispatcher.OnBuildingDeleted;
      RhinoEventFacade.UndeleteRhinoObject += BuildingEventDispatcher.OnBuildingAdded;

      // Connect RhinoEventFacade to the system's lifecycle events
      EventSource.ProjectOpened += (s, e) => RhinoEventFacade.Connect();
      EventSource.ProjectClosed += (s, e) => RhinoEventFacade.Disconnect();
    }
    #endregion

    #region Services
    public BuildingEventConsumer BuildingPreviewEventConsumer { get; }
    public BuildingEventProducer BuildingPreviewEventProducer { get; }
    public BlockingCollection<BuildingEvent> BuildingPreviewEventQueue { get; }
    public BuildingStore BuildingStore { get; }
    internal BuildingEventDispatcher BuildingEventDispatcher { get; }
    internal BuildingResolver BuildingResolver { get; }
    public IBundlePathGetter BundlePathGetter { get; }
    internal IContextResolver ContextResolver { get; }
    internal IContextService ContextService { get; }
    internal EnergySimulatorRegistrar EnergySimulatorRegistrar { get; }
    /// <summary>
    /// Private, but the same instance is passed to SimulationPreparer, WorkspaceFactory,
    /// ContextResolver and ProjectStarter.
    /// </summary>
    private IFileSystem FileSystem { get; }
    internal IUmiLayersManager LayersManager { get; }
    public LastBundlePathService LastBundlePathService { get; }
    internal IObjectNameService NameService { get; }
    public UmiEventSource EventSource { get; }
    public PreviewConduitDispatcher PreviewConduitDispatcher { get; }
    public PreviewRefresher PreviewRefresher { get; }
    internal ProjectOpener ProjectOpener { get; }
    internal ProjectSettingsHandlerRegistrar ProjectSettingsHandlerRegistrar { get; }
    internal ProjectStarter ProjectStarter { get; }
    public IRecentProjectsService RecentProjects { get; }
    public IRhinoFacade RhinoFacade { get; }
    internal RhinoEventFacade RhinoEventFacade { get; }
    /// <summary>
    /// Reachable only through the handlers wired in ConnectToRhino and the services given it in the
    /// constructor, such as ShutdownHandler and SaveListener.
    /// </summary>
    private SaveCoordinator SaveCoordinator { get; }
    public SaveFailureReporter SaveFailureReporter { get; }
    private SaveListener SaveListener { get; }
    public SaveHookBypasser SaveHookBypasser { get; }
    internal Saver Saver { get; }
    private ShutdownHandler ShutdownHandler { get; }
    internal SimulationPreparer SimulationPreparer { get; }
    private ITitleMonitor TitleMonitor { get; }
    private ITitleRewriter TitleRewriter { get; }
    public TitleRewriteManager TitleRewriteManager { get; }
    public IWorkspaceService Workspaces { get; }
    #endregion
  }
}
