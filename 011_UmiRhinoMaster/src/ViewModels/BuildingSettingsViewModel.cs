/*
 * Drives a building settings panel for the current Rhino selection. It tracks the selected object
 * ids, reads and writes per-building settings for all of them through the current UMI context, and
 * shows floor area and occupant totals. Rhino selection events feed AddToSelection,
 * RemoveFromSelection and ClearSelection, which update the id set and the volume store and raise a
 * flag; the next Idle event then sends one notification for all properties. Setters send their
 * values through SetSetting, and every named change notification, apart from a few display-only
 * properties, marks the document modified and moves stray objects onto the buildings layer.
 * ConnectToServices wires everything up and only its first call has any effect.
 */
using Basilisk.Core;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Umi.Core;
using Umi.RhinoMaster.Controls;
using Umi.RhinoMaster.GeometryPreviewing;
using Umi.RhinoMaster.Naming;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.Templates;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoMaster.ViewModels
{
    public class BuildingSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set at the end of every constructor call, so it refers to the most recently built
        /// instance.
        /// </summary>
        public static BuildingSettingsViewModel Instance { get; private set; }

        public BuildingSettingsViewModel()
        {
            MoveSelectionToUmiBuildingsLayerCommand = new RelayCommand(MoveSelectionToBuildingsLayer);
            // With no container yet, every service property stays null until ConnectToServices is
            // called, and most getters return null, empty or default values.
            if (ServiceContainer.Instance != null)
                ConnectToServices(ServiceContainer.Instance);

            // Any notification with a real property name counts as a user edit, except for the
            // listed display-only properties. The full refreshes from OnIdle and
            // RefreshAllProperties use a null name, so they never mark the document modified.
            // SelectedFloorArea and SelectedOccupants are excluded because they change during
            // volume recalculation.
            PropertyChanged += (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.PropertyName)
                    && e.PropertyName != nameof(AvailableTemplateNames)
                    && e.PropertyName != nameof(IsSelectionMislayered)
                    && e.PropertyName != nameof(AreSubsettingsVisible)
                    && e.PropertyName != nameof(SelectedFloorArea)
                    && e.PropertyName != nameof(SelectedOccupants)
                    && CurrentContext != null)
                {
                    OnSettingChangedByUser();
                }
            };

            // Seeds the selection with objects already selected in the active document. Unlike
            // OnObjectsSelected, this takes every selected id with no solid-Brep test and computes
            // no volumes. A null Rhino facade falls through to an empty sequence.
            if (CurrentContext != null && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                var ids = Rhino?.ActiveDoc.Objects.GetSelectedObjects(false, false).Select(obj => obj.Id)
                    ?? Enumerable.Empty<Guid>();
                selectedObjectIds.UnionWith(ids);
            }

            Instance = this;
        }

        /// <summary>
        /// These are filled by ConnectToServices and stay null before that.
        /// </summary>
        internal IBuildingResolver BuildingResolver { get; set; }
        internal Umi.RhinoServices.Context.IContextService ContextService { get; set; }
        internal IUmiLayersManager LayersManager { get; set; }
        internal IObjectNameService NameService { get; set; }
        internal BuildingEventProducer PreviewEventProducer { get; set; }
        internal UmiEventSource UmiEventSource { get; set; }
        internal IRhinoFacade Rhino { get; set; }

        /// <summary>
        /// Null when the context service is missing or has no context; every setting read and write
        /// is skipped in that case.
        /// </summary>
        private UmiContext CurrentContext => ContextService?.Context;

        /// <summary>
        /// Caches volumes keyed by building id; CalculateSelectedFloorArea reads from it and the
        /// selection methods add and remove entries.
        /// </summary>
        private readonly ObjectVolumeStore objectVolumes = new();
        /// <summary>
        /// Ids of the current selection; every setting getter and setter works on exactly this set.
        /// </summary>
        private readonly HashSet<Guid> selectedObjectIds = new();

        public ReadOnlyObservableCollection<EnergySimulator> AvailableEnergySimulators
        {
            get { return EnergySimulatorRegistrar.Instance.KnownSimulators; }
        }

        public bool IsGeometryPreviewingEnabled
        {
            // Always false in the designer, whatever was stored.
            get { return previewGeometry && !DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
            set { previewGeometry = value; }
        }

        /// <summary>
        /// Set to "calculating..." while volumes are computed asynchronously, then to the formatted
        /// total.
        /// </summary>
        public string SelectedFloorArea
        {
            get { return selectedFloorArea; }
            set { selectedFloorArea = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedFloorArea))); }
        }

        public string SelectedOccupants
        {
            get { return selectedOccupants; }
            set { selectedOccupants = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedOccupants))); }
        }

        /// <summary>
        /// Same test as IsAnythingSelected.
        /// </summary>
        public bool AreSubsettingsVisible => selectedObjectIds.Any();

        /// <summary>
        /// True unless the simulator matching EnergySimulatorName is found and reports UsesWindows
        /// as false. No container, no match, mixed names (a null EnergySimulatorName) or a null
        /// UsesWindows all give true, because null != false.
        /// </summary>
        public bool AreWwrSlidersEnabled =>
            ServiceContainer.Instance?.EnergySimulatorRegistrar.KnownSimulators.FirstOrDefault(s => s.Name == EnergySimulatorName)?.UsesWindows != false;

        public IEnumerable<string> AvailableTemplateNames =>
            CurrentContext?.TemplateLibrary?.AvailableTemplateNames() ?? Enumerable.Empty<string>();

        public string BuildingName
        {
            // Combines the names of every selected object into one group name. The setter only
            // renames when exactly one object is selected and the value is non-empty;
            // multi-selections are renamed through LaunchMultinamePromptIfAppropriate.
            get
            {
                if (NameService == null)
                    return null;

                var names = selectedObjectIds.Select(id => NameService.GetName(id)).ToArray();
                var resolver = new BuildingGroupNameResolver();
                return resolver.GroupName(names);
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (selectedObjectIds?.Count == 1)
                    {
                        NameService?.SetName(selectedObjectIds.Single(), value);
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingName)));
                    }
                }
            }
        }

        public DisplaySetting<double> CoreDepth
        {
            // DisplaySetting.Get summarizes this setting across all selected ids. The setter
            // writes CurrentValue to each of them and then notifies, which the constructor's
            // handler treats as a user edit.
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.CoreDepth, selectedObjectIds); }
            set
            {
                SetSetting(s => s.CoreDepth = value.CurrentValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CoreDepth)));
            }
        }

        public DisplaySetting<double> Envr
        {
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.Envr, selectedObjectIds); }
            set
            {
                SetSetting(s => s.Envr = value.CurrentValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Envr)));
            }
        }

        public DisplaySetting<double> Fdist
        {
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.Fdist, selectedObjectIds); }
            set
            {
                SetSetting(s => s.Fdist = value.CurrentValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Fdist)));
            }
        }

        public DisplaySetting<double> FloorToFloorHeight
        {
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.FloorToFloorHeight, selectedObjectIds); }
            // Fire-and-forget because SetFloorToFloorHeight awaits the volume recalculation; it
            // raises its own notification.
            set { SetFloorToFloorHeight(value.CurrentValue).Forget(); }
        }

        public bool IsAnythingSelected => selectedObjectIds.Any();

        /// <summary>
        /// Parsed as (CurrentContext is null) == false, so the value is true when a context exists,
        /// or in the designer.
        /// </summary>
        public bool IsControlVisible => CurrentContext is null == false || DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>
        /// Matches the BuildingName setter, which only accepts a name for a single selection.
        /// </summary>
        public bool IsNameReadOnly => selectedObjectIds.Count != 1;

        /// <summary>
        /// True if any selected id is not on the UMI buildings layer. False when services are
        /// missing or nothing is selected.
        /// </summary>
        public bool IsSelectionMislayered =>
            LayersManager != null && Rhino != null && selectedObjectIds.Any(id => !LayersManager.IsOnUmiBuildingsLayer(id, Rhino.ActiveDoc, false));

        public DisplaySetting<double> PerimeterOffset
        {
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.PerimeterOffset, selectedObjectIds); }
            set
            {
                SetSetting(s => s.PerimeterOffset = value.CurrentValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PerimeterOffset)));
            }
        }

        public DisplaySetting<double> RoomWidth
        {
            get { return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.RoomWidth, selectedObjectIds); }
            set
            {
                SetSetting(s => s.RoomWidth = value.CurrentValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RoomWidth)));
            }
        }

        public string EnergySimulatorName
        {
            get
            {
                // Returns null when there is no context or no selection, and also when the
                // selected visible buildings use different simulators, or when none of the
                // selected ids is a visible building (zero distinct names).
                if (CurrentContext == null || !selectedObjectIds.Any())
                    return null;

                var names = SelectedBuildings.Select(b => b.EnergySimulatorName).Distinct().ToArray();
                if (names.Length != 1)
                    return null;

                return names.Single();
            }
            set
            {
                SetSetting(s => s.EnergySimulatorName = value);
                // WWR sliders and their values depend on the simulator, so a full refresh is
                // queued for the next Idle.
                updateAllProperties = true;
            }
        }

        public string TemplateName
        {
            get
            {
                // Same rule as EnergySimulatorName: one shared template name, otherwise null.
                if (CurrentContext == null || !selectedObjectIds.Any())
                    return null;

                var templateNames = SelectedBuildings.Select(b => b.TemplateName).Distinct().ToArray();
                if (templateNames.Length != 1)
                    return null;

                return templateNames.Single();
            }
            set
            {
                if (CurrentContext == null)
                    return;

                // An unknown template name leaves everything unchanged.
                var template = CurrentContext.TemplateLibrary?.BuildingTemplates.FirstOrDefault(t => t.Name == value);
                if (template is null)
                    return;

                var cache = CurrentContext.BuildingSettings;
                foreach (var id in selectedObjectIds)
                {
                    // TryGet is checked first so that only ids without settings get new ones.
                    // Those new entries get their four facade ratios from the template default;
                    // existing entries and the roof ratio are left as they are.
                    var settings = cache.TryGet(id);
                    if (settings is null)
                    {
                        settings = cache.GetOrCreate(id);
                        settings.WindowToWallRatioE = template.DefaultWindowToWallRatio;
                        settings.WindowToWallRatioN = template.DefaultWindowToWallRatio;
                        settings.WindowToWallRatioS = template.DefaultWindowToWallRatio;
                        settings.WindowToWallRatioW = template.DefaultWindowToWallRatio;
                    }
                }

                // The template is applied only after the new entries exist, so every selected id
                // receives it.
                SetSetting(s => s.TemplateName = value);

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TemplateName)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AreSubsettingsVisible)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnergySimulatorName)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrE)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrN)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrS)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrW)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrRoof)));

                // The volume cache is emptied and rebuilt for the whole selection, and the totals
                // show "calculating..." until that finishes.
                objectVolumes.Clear();
                UpdateVolumeBasedPropertyStrings(selectedObjectIds).Forget();
            }
        }

        public DisplaySetting<double> WwrE
        {
            get
            {
                // While the sliders are disabled, the getter reports a consistent 0.0 instead of
                // the stored ratios.
                if (!AreWwrSlidersEnabled)
                    return new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.ConsistentConcrete, CurrentValue = 0.0 };
                else
                    return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.WindowToWallRatioE, selectedObjectIds);
            }
            set
            {
                // Clamps to 0.0 to 0.9: 1.2 becomes 0.9, -0.1 becomes 0.0 and 0.35 is kept. A null
                // CurrentValue fails both comparisons and stays null.
                double? newVal = value.CurrentValue > 0.9 ? 0.9 : value.CurrentValue < 0.0 ? 0.0 : value.CurrentValue;
                SetSetting(s => s.WindowToWallRatioE = newVal);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrE)));
            }
        }

        /// <summary>
        /// North facade; same disabled and clamping rules as WwrE.
        /// </summary>
        public DisplaySetting<double> WwrN
        {
            get
            {
                if (!AreWwrSlidersEnabled)
                    return new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.ConsistentConcrete, CurrentValue = 0.0 };
                else
                    return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.WindowToWallRatioN, selectedObjectIds);
            }
            set
            {
                double? newVal = value.CurrentValue > 0.9 ? 0.9 : value.CurrentValue < 0.0 ? 0.0 : value.CurrentValue;
                SetSetting(s => s.WindowToWallRatioN = newVal);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrN)));
            }
        }

        /// <summary>
        /// Roof ratio; same disabled and clamping rules as WwrE, though the template setter does
        /// not seed it.
        /// </summary>
        public DisplaySetting<double> WwrRoof
        {
            get
            {
                if (!AreWwrSlidersEnabled)
                    return new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.ConsistentConcrete, CurrentValue = 0.0 };
                else
                    return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.WindowToWallRatioRoof, selectedObjectIds);
            }
            set
            {
                double? newVal = value.CurrentValue > 0.9 ? 0.9 : value.CurrentValue < 0.0 ? 0.0 : value.CurrentValue;
                SetSetting(s => s.WindowToWallRatioRoof = newVal);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrRoof)));
            }
        }

        /// <summary>
        /// South facade; same rules as WwrE.
        /// </summary>
        public DisplaySetting<double> WwrS
        {
            get
            {
                if (!AreWwrSlidersEnabled)
                    return new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.ConsistentConcrete, CurrentValue = 0.0 };
                else
                    return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.WindowToWallRatioS, selectedObjectIds);
            }
            set
            {
                double? newVal = value.CurrentValue > 0.9 ? 0.9 : value.CurrentValue < 0.0 ? 0.0 : value.CurrentValue;
                SetSetting(s => s.WindowToWallRatioS = newVal);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrS)));
            }
        }

        /// <summary>
        /// West facade; same rules as WwrE.
        /// </summary>
        public DisplaySetting<double> WwrW
        {
            get
            {
                if (!AreWwrSlidersEnabled)
                    return new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.ConsistentConcrete, CurrentValue = 0.0 };
                else
                    return DisplaySetting<double>.Get(CurrentContext?.BuildingSettings, s => s.WindowToWallRatioW, selectedObjectIds);
            }
            set
            {
                double? newVal = value.CurrentValue > 0.9 ? 0.9 : value.CurrentValue < 0.0 ? 0.0 : value.CurrentValue;
                SetSetting(s => s.WindowToWallRatioW = newVal);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WwrW)));
            }
        }

        private IEnumerable<IUmiBuilding> SelectedBuildings
        {
            get
            {
                if (CurrentContext != null)
                {
                    // Inner join with the visible buildings, so hidden objects and ids that are
                    // not buildings drop out. The query is evaluated again each time it is
                    // enumerated, so it always reflects the current selection.
                    var buildings = selectedObjectIds.Join(
                        CurrentContext.Buildings.Visible,
                        id => id,
                        b => b.Id,
                        (_, b) => b);
                    return buildings;
                }

                return Enumerable.Empty<IUmiBuilding>();
            }
        }

        /// <summary>
        /// Opens only for two or more selected objects, as a modal dialog owned by the Rhino main
        /// window. On OK it runs the -UmiMultiname command with the entered prefix placed in quotes
        /// as typed, then notifies BuildingName.
        /// </summary>
        internal void LaunchMultinamePromptIfAppropriate()
        {
            if (selectedObjectIds.Count <= 1)
                return;

            var viewModel = new MultinamePromptViewModel();
            var prompt = new MultinamePrompt(viewModel);
            new WindowInteropHelper(prompt).Owner = RhinoApp.MainWindowHandle();
            prompt.SetPrefixBoxFocus();
            var result = prompt.ShowDialog();
            if (result.HasValue && result.Value)
            {
                RhinoApp.RunScript($"-UmiMultiname \"{viewModel.Prefix}\"", true);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildingName)));
            }
        }

        /// <summary>
        /// Adds the ids, queues a full refresh and computes volumes only for the given ids. Errors
        /// are written to the Rhino command line and not rethrown, which matters because
        /// OnObjectsSelected is async void.
        /// </summary>
        public async Task AddToSelection(IEnumerable<Guid> ids)
        {
            try
            {
                selectedObjectIds.UnionWith(ids);
                updateAllProperties = true;
                await UpdateVolumeBasedPropertyStrings(ids);
            }
            catch (Exception e)
            {
                Rhino?.WriteLine("UMI internal error: Error while adding to selection (" + e.Message + ").");
            }
        }

        /// <summary>
        /// Totals are recomputed synchronously from the empty selection, so they show 0. The Idle
        /// handler then refreshes all bindings.
        /// </summary>
        public void ClearSelection()
        {
            try
            {
                selectedObjectIds.Clear();
                objectVolumes.Clear();
                UpdateVolumeBasedPropertyStrings();
                updateAllProperties = true;
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("UMI internal error: Error while clearing selection ({0}).", e.Message);
            }
        }

        public void ConnectToServices(ServiceContainer container)
        {
            // Interlocked.Exchange lets only the first call through, even when calls run
            // concurrently; later calls return at once.
            if (Interlocked.Exchange(ref isConnectedToServices, 1) == 1)
                return;

            BuildingResolver = container.BuildingResolver;
            ContextService = container.ContextService;
            LayersManager = container.LayersManager;
            NameService = container.NameService;
            PreviewEventProducer = container.BuildingPreviewEventProducer;
            UmiEventSource = container.EventSource;
            Rhino = container.RhinoFacade;

            // These handlers are attached here and nowhere detached.
            container.RhinoEventFacade.DeselectAllObjects += OnAllObjectsDeselected;
            container.RhinoEventFacade.DeselectObjects += OnObjectsDeselected;
            container.RhinoEventFacade.CloseDocument += OnDocumentClosed;
            container.RhinoEventFacade.Idle += OnIdle;
            container.RhinoEventFacade.SelectObjects += OnObjectsSelected;

            // Opening or closing a project only queues a full refresh for the next Idle.
            UmiEventSource.ProjectOpened += (s, e) => { updateAllProperties = true; };
            UmiEventSource.ProjectClosed += (s, e) => { updateAllProperties = true; };
            UmiEventSource.TemplateLibraryChanged += OnTemplateLibraryChanged;

            return;
        }

        /// <summary>
        /// Floor area is volume divided by floor-to-floor distance, so after the height is applied
        /// and the view redrawn, the totals are recomputed for the whole selection.
        /// </summary>
        public async Task SetFloorToFloorHeight(double? dist)
        {
            SetSetting(s => s.FloorToFloorHeight = dist);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FloorToFloorHeight)));
            Rhino?.RedrawActiveView();
            await UpdateVolumeBasedPropertyStrings(selectedObjectIds);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand MoveSelectionToUmiBuildingsLayerCommand { get; private set; }

        public void RefreshAllProperties()
        {
            // A null property name tells bindings to requery everything. The constructor's handler
            // skips it, so the document is not marked modified.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public void RemoveFromSelection(IEnumerable<Guid> ids)
        {
            try
            {
                // Removes the ids and their cached volumes. The totals are then rebuilt
                // synchronously from the remaining cache, without computing anything new.
                selectedObjectIds.ExceptWith(ids);
                objectVolumes.Remove(ids);
                UpdateVolumeBasedPropertyStrings();
                updateAllProperties = true;
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine("UMI internal error: Error while removing from selection ({0}).", e.Message);
            }
        }

        private void MoveSelectionToBuildingsLayer()
        {
            // Runs from the command and after every user edit; it does nothing without a layers
            // manager, Rhino facade or context.
            if (LayersManager == null || Rhino == null || CurrentContext == null)
                return;

            var mislayered = selectedObjectIds.Where(id => !LayersManager.IsOnUmiBuildingsLayer(id, Rhino.ActiveDoc, false)).ToArray();
            foreach (var id in mislayered)
                LayersManager.MoveObjectToBuildingsSuperlayer(id, Rhino.ActiveDoc);

            // Notifies and redraws only if at least one moved object is a visible building.
            if (mislayered.ToArray().Join(
                CurrentContext.Buildings.Visible,
                o => o, b => b.Id,
                (o, b) => b).Any())
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelectionMislayered)));
                Rhino.RedrawActiveView();
            }
        }

        private void OnAllObjectsDeselected(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            ClearSelection();
        }

        private void OnDocumentClosed(object sender, Rhino.DocumentEventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// Many selection events are merged into one full notification on the next idle. The flag
        /// is cleared before raising, so a handler that sets it again schedules one more refresh.
        /// </summary>
        private void OnIdle(object sender, EventArgs e)
        {
            if (updateAllProperties)
            {
                updateAllProperties = false;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }

        private void OnObjectsDeselected(object sender, RhinoObjectSelectionEventArgs e)
        {
            RemoveFromSelection(e.RhinoObjects.Select(o => o.Id));
        }

        /// <summary>
        /// async void because it is an event handler; AddToSelection catches its own errors. Only
        /// solid Breps are added.
        /// </summary>
        private async void OnObjectsSelected(object sender, RhinoObjectSelectionEventArgs e)
        {
            var ids = e.RhinoObjects.Where(o => o.Geometry.IsSolidBrep()).Select(o => o.Id);
            await AddToSelection(ids);
        }

        private void OnSettingChangedByUser()
        {
            Rhino?.SetActiveDocModified();
            MoveSelectionToBuildingsLayer();
        }

        /// <summary>
        /// The name list is renotified and the totals are recomputed from the cache without new
        /// volume work.
        /// </summary>
        private void OnTemplateLibraryChanged(object sender, TemplateLibraryChangeEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AvailableTemplateNames)));
            UpdateVolumeBasedPropertyStrings();
        }

        private void SetSetting(Action<CommonBuildingSettings> setter)
        {
            // Applies the setter to every selected id; with no context, nothing happens.
            CurrentContext?.ApplySettingsUpdates(selectedObjectIds, setter);
        }

        private void UpdateVolumeBasedPropertyStrings()
        {
            // Computes no new volumes and only rebuilds the text from what is already cached.
            SetFinalVolumeBasedPropertyStrings();
        }

        private async Task UpdateVolumeBasedPropertyStrings(IEnumerable<Guid> newObjectIds)
        {
            // The totals show "calculating..." first. Only visible buildings among the given ids
            // are passed on, and the final text is written only when Add reports true; otherwise
            // the pending text remains until a later update.
            SetPendingVolumeBasedPropertyStrings();
            var ids = CurrentContext?.Buildings.Visible.Join(
                newObjectIds,
                b => b.Id, id => id,
                (b, id) => b)
                ?? Enumerable.Empty<IUmiBuilding>();
            if (await objectVolumes.Add(ids))
                SetFinalVolumeBasedPropertyStrings();
        }

        private void SetPendingVolumeBasedPropertyStrings()
        {
            SelectedFloorArea = "calculating...";
            SelectedOccupants = "calculating...";
        }

        private void SetFinalVolumeBasedPropertyStrings()
        {
            SelectedFloorArea = CalculateSelectedFloorArea().ToString("N0");
            SelectedOccupants = CalculateSelectedOccupants().ToString("N0");
        }

        private double CalculateSelectedFloorArea()
        {
            // Sums volume divided by the building's actual floor-to-floor distance over the
            // selected visible buildings. For example, a volume of 3000 with a distance of 3 adds
            // 1000. A building with no cached volume gives null, which counts as 0.
            return SelectedBuildings.Sum(
                b =>
                {
                    var volume = objectVolumes.Volumes.TryGetValue(b.Id, out var v) ? v : (double?)null;
                    return (volume / b.FloorToFloorDistanceActual) ?? default;
                });
        }

        private int CalculateSelectedOccupants()
        {
            // A null occupancy counts as 0.
            return SelectedBuildings.Select(b => b.Occupancy.GetValueOrDefault()).Sum();
        }

        /// <summary>
        /// An int rather than a bool so that Interlocked.Exchange can guard ConnectToServices.
        /// </summary>
        private int isConnectedToServices;
        private bool previewGeometry;
        /// <summary>
        /// Set by selection, simulator and project changes; OnIdle reads and clears it.
        /// </summary>
        private bool updateAllProperties;
        /// <summary>
        /// Both totals start at "0" until the first volume update.
        /// </summary>
        string selectedFloorArea = "0";
        string selectedOccupants = "0";
    }
}
