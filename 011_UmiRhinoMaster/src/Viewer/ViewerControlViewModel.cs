using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using Rhino.DocObjects;
using Umi.Core;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoMaster.Viewer
{
    /// <summary>
    ///   A view model class supplying data, UI logic and actions for the 'viewer' UI control
    /// </summary>
    public class ViewerControlViewModel : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        ///   A UMI Event Source object used to listen for events from Rhino
        /// </summary>
        private UmiEventSource eventSource;

        /// <summary>
        ///   A set of currently selected objects in the Rhino scene, converted to a more UMI-oriented representation
        /// </summary>
        private readonly HashSet<ObjectResults> selectedObjects = new HashSet<ObjectResults>(new ObjectResults.GuidComparer());

        /// <summary>
        ///   The exporter of data that can be executed by this viewer
        /// </summary>
        private DataExporter currentDataExporter;

        /// <summary>
        ///   All objects in the known project (filtered from the database by their display layer)
        /// </summary>
        private IReadOnlyCollection<ObjectResults> knownObjects = new List<ObjectResults>();

        /// <summary>
        ///   All series metrics in the known project (filtered from the database by their display layer)
        /// </summary>
        private IReadOnlyCollection<MetricSettingsSeries> knownSeriesMetrics = new List<MetricSettingsSeries>();

        /// <summary>
        ///   All non-series metrics in the known project (filtered from the database by their display layer)
        /// </summary>
        private IReadOnlyCollection<MetricSettingsNonSeries> knownNonSeriesMetrics = new List<MetricSettingsNonSeries>();

        /// <summary>
        ///   Whether the UI is currently in series mode (in series mode, plots use the item numbers on the horizontal axis, in nonseries - a selected value)
        /// </summary>
        private bool inSeriesMode;

        /// <summary>
        ///   Whether the UI is currently connected to Rhino and Services
        /// </summary>
        private int isConnectedToServices;

        /// <summary>
        ///   The collection of series selected on the UI by the user
        /// </summary>
        private IEnumerable<MetricSettingsSeries> selectedSeriesMetrics = new List<MetricSettingsSeries>();

        /// <summary>
        ///   When selecting multiple objects, values should be summed (as opposed to plotting them separately)
        /// </summary>
        private bool sumOnMultiselect = true;

        /// <summary>
        /// Re-entrancy guard. Setting IsX, IsY, Availability or normalization flags on a metric
        /// raises that metric's PropertyChanged, which calls back into this class. While this is
        /// true, the metric handlers and both availability updates return at once. Every setter
        /// must reset it in a finally block.
        /// </summary>
        private bool suspendMetricUpdates;

        #endregion

        /// <summary>
        ///   Initializes a new instance of the ViewerControlViewModel class
        /// </summary>
        public ViewerControlViewModel()
        {
            // An empty handler means PropertyChanged is never null. Every direct
            // PropertyChanged(this, ...) call in this class depends on it and would throw
            // NullReferenceException without it.
            PropertyChanged += (s, e) => { };

            DeleteDataCommand = new RelayCommand(ShowDeleterDialog, CanDelete);
            ExportDataCommand = new RelayCommand(ShowExportDialog, CanExport);

            if (ServiceContainer.Instance != null)
            {
                ConnectToServices(ServiceContainer.Instance);
            }

            // Loads the current database immediately, so a panel opened after a project is already
            // loaded is not empty.
            if (UmiContext.Current != null)
            {
                var db = UmiContext.Current.Database;
                OnDatabaseUpdated(this, new DatabaseUpdateEventArgs(db));
            }

            // Each new instance replaces the static Instance.
            Instance = this;
        }

        /// <summary>
        ///   Gets the currently selected x - axis metric
        /// </summary>
        public MetricSettingsNonSeries CurrentNonSeriesXMetric
        {
            get
            {
                // Only the first metric flagged IsX counts as the axis.
                return knownNonSeriesMetrics?.FirstOrDefault(m => m.IsX);
            }
        }

        /// <summary>
        ///   Gets the currently selected y - axis metrics
        /// </summary>
        public IEnumerable<MetricSettingsNonSeries> CurrentNonSeriesYMetrics
        {
            get
            {
                return knownNonSeriesMetrics.Where(m => m.IsY);
            }
        }

        /// <summary>
        ///   Gets a collection of objects displayed on the chart
        /// </summary>
        public IEnumerable<ObjectResults> DisplayedObjects
        {
            get
            {
                IEnumerable<MetricSettingsBase> requiredMetrics;
                if (!InSeriesMode)
                {
                    // The X metric, when set, is listed first and followed by the Y metrics.
                    requiredMetrics = CurrentNonSeriesXMetric == null
                        ? CurrentNonSeriesYMetrics.Cast<MetricSettingsBase>()
                        : new[] { CurrentNonSeriesXMetric }.Concat(CurrentNonSeriesYMetrics);
                }
                else
                {
                    requiredMetrics = SelectedSeriesMetrics;
                }

                // An empty selection falls back to every known object in the project.
                IEnumerable<ObjectResults> objects = selectedObjects != null && selectedObjects.Any() ? selectedObjects : knownObjects;

                // An object is shown only if it carries every required metric. For example,
                // required {A, B} with keys {A, C} leaves B after Except, so the object is
                // dropped. With no required metrics, nothing is shown.
                return requiredMetrics.Any()
                    ? objects.Where(o => !requiredMetrics.Select(m => m.Identifier).Except(o.Data.Keys).Any())
                    : Enumerable.Empty<ObjectResults>();
            }
        }

        /// <summary>
        ///   Set or get the exporter used when exporting data from the tool (or null if the UI is in a state that does not allow export)
        /// </summary>
        public DataExporter ExportData
        {
            get => currentDataExporter;

            set
            {
                currentDataExporter = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ExportData)));
                // This asks WPF to re-evaluate CanExport, so the export command enables or
                // disables with the exporter.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        ///   Gets and sets the collection of series currently selected in the UI
        /// </summary>
        public IEnumerable<MetricSettingsSeries> SelectedSeriesMetrics
        {
            get => selectedSeriesMetrics;

            set
            {
                selectedSeriesMetrics = value;
                // Availability is recomputed before notifying, so bindings read the updated
                // states.
                UpdateSeriesMetricAvailability();
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(SelectedSeriesMetrics)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(DisplayedObjects)));
            }
        }

        /// <summary>
        ///   Gets the currently visible non-series metrics
        /// </summary>
        public IEnumerable<MetricSettingsNonSeries> VisibleNonSeriesMetrics
        {
            get
            {
                return knownNonSeriesMetrics.Where(m => m.IsVisible);
            }
        }

        /// <summary>
        ///   Gets the currently visible series metrics
        /// </summary>
        public IEnumerable<MetricSettingsSeries> VisibleSeriesMetrics
        {
            get
            {
                return knownSeriesMetrics.Where(m => m.IsVisible);
            }
        }

        /// <summary>
        ///   Gets and sets an instance of ViewerControlViewModel
        /// </summary>
        public static ViewerControlViewModel Instance { get; private set; }

        /// <summary>
        /// Gets sets whether the picker is in non-series mode
        /// </summary>
        public int InNonSeriesMode
        {
            // A value of 0 means series mode; any other value set selects non-series mode. The
            // getter returns 1 in non-series mode.
            get => InSeriesMode ? 0 : 1;

            set => InSeriesMode = value == 0;
        }

        /// <summary>
        ///   Gets or sets whether the picker is in series mode
        /// </summary>
        public bool InSeriesMode
        {
            get => inSeriesMode;

            private set
            {
                this.inSeriesMode = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(InSeriesMode)));
            }
        }

        /// <summary>
        ///   Gets or sets a UMI Event Source used by this UI component to communicate with Rhino and Services components
        /// </summary>
        public UmiEventSource UmiEventSource
        {
            get => eventSource;

            set
            {
                // Handlers move only when the source actually changes. The old source is detached
                // before the new one is attached, so no handler fires twice.
                if (eventSource != value)
                {
                    if (eventSource != null)
                    {
                        eventSource.DatabaseUpdated -= OnDatabaseUpdated;
                        eventSource.ProjectOpened -= this.OnProjectOpened;
                    }

                    eventSource = value;

                    if (eventSource != null)
                    {
                        eventSource.DatabaseUpdated += OnDatabaseUpdated;
                        eventSource.ProjectOpened += this.OnProjectOpened;
                    }
                }
            }
        }

        /// <summary>
        ///   Gets the command used to delete data series from server database in the current project
        /// </summary>
        public ICommand DeleteDataCommand { get; private set; }

        /// <summary>
        ///   Gets the command used to export current visualised data in the current project
        /// </summary>
        public ICommand ExportDataCommand { get; private set; }

        /// <summary>
        /// Gets or sets whether values should be plotted separately when multiple objects are selected
        /// </summary>
        public bool MultiselectSeparate
        {
            get => !sumOnMultiselect;

            set
            {
                // Separate is the inverse of sum, so equal values mean the requested state differs
                // from the current one. For example, with sum true, setting separate true makes
                // sum false. Both properties are raised because they read the same field.
                if (sumOnMultiselect == value)
                {
                    sumOnMultiselect = !value;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.MultiselectSeparate)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(MultiselectSum)));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether values should be summed when multiple objects are selected
        /// </summary>
        public bool MultiselectSum
        {
            get => sumOnMultiselect;

            set
            {
                if (sumOnMultiselect != value)
                {
                    sumOnMultiselect = value;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.MultiselectSeparate)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(MultiselectSum)));
                }
            }
        }

        /// <summary>
        ///   Gets or sets the event that gets fired when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void ConnectToServices(ServiceContainer container)
        {
            // Interlocked.Exchange lets only the first call connect. Later calls return even when
            // given a different container. The constructor already calls this when a container
            // exists.
            if (Interlocked.Exchange(ref isConnectedToServices, 1) == 1)
            {
                return;
            }

            UmiEventSource = container.EventSource;

            // Select and deselect share one handler; e.Selected tells them apart.
            container.RhinoEventFacade.SelectObjects += OnSelectionUpdated;
            container.RhinoEventFacade.DeselectObjects += OnSelectionUpdated;
            container.RhinoEventFacade.DeselectAllObjects += OnSelectionCleared;
        }

        /// <summary>
        ///   Decides whether data import command can be executed
        /// </summary>
        /// <returns>True if data import command can be executed</returns>
        private bool CanImport()
        {
            return UmiContext.Current != null;
        }

        /// <summary>
        ///   Decides whether the user can delete data from server database in the current project
        /// </summary>
        /// <returns>True if data serie deletion can be executed</returns>
        private bool CanDelete()
        {
            return UmiContext.Current != null;
        }

        /// <summary>
        ///   Decides whether the user can export visualised data in the current project
        /// </summary>
        /// <returns>True if data serie export can be executed</returns>
        private bool CanExport()
        {
            return ExportData != null;
        }

        /// <summary>
        /// Copies the chosen normalization flags from one series to the other selected series, so
        /// all selected series share the same normalization. The source itself is skipped by
        /// reference.
        /// </summary>
        private void MirrorNormalizationToSelection(MetricSettingsSeries from, bool area, bool occ)
        {
            if (this.selectedSeriesMetrics == null)
            {
                return;
            }

            foreach (var ser in this.selectedSeriesMetrics.Where(sel => !ReferenceEquals(sel, from)))
            {
                if (area)
                {
                    ser.IsNormalizedByFloorArea = from.IsNormalizedByFloorArea;
                }

                if (occ)
                {
                    ser.IsNormalizedByOccupancy = from.IsNormalizedByOccupancy;
                }
            }
        }

        /// <summary>
        ///   Handles the event of context being upadted (this does not need to be a project opening event)
        /// </summary>
        /// <param name="sender">The object that sent the event (likely UMI library)</param>
        /// <param name="e">Any new context information</param>
        private void OnDatabaseUpdated(object sender, DatabaseUpdateEventArgs e)
        {
            if (e.Database == null)
            {
                this.knownObjects = new List<ObjectResults>();
                this.knownSeriesMetrics = new List<MetricSettingsSeries>();
                this.knownNonSeriesMetrics = new List<MetricSettingsNonSeries>();

                CommandManager.InvalidateRequerySuggested();
                // A null property name also means all properties changed. The lists are reset to
                // empty rather than null, because several getters call Where on them without a
                // null check.
                this.PropertyChanged(this, new PropertyChangedEventArgs(null));
                return;
            }

            // Unsubscribe from any old metric changed events
            if (this.knownSeriesMetrics != null)
            {
                // Old metrics are detached before the lists are replaced, so stale metric objects
                // no longer call back into this view model.
                foreach (MetricSettingsSeries metric in this.knownSeriesMetrics)
                {
                    metric.PropertyChanged -= OnSeriesMetricPropertyChanged;
                }
            }

            if (this.knownNonSeriesMetrics != null)
            {
                foreach (MetricSettingsNonSeries metric in this.knownNonSeriesMetrics)
                {
                    metric.PropertyChanged -= OnNonSeriesMetricPropertyChanged;
                }
            }

            // Series are made unique by name across all objects. The first series met with a name
            // decides its units and resolution. A series with more than one value yields both a
            // series metric and a non-series metric (flag true). For example, a 12-value series
            // gives 2 metrics. A single-value series gives only a non-series metric (flag false).
            var metrics = e.Database.GetObjects()
                          .SelectMany(o => o.Data.Values)
                          .Distinct(new UmiSeriesNameComparer())
                          .SelectMany(s =>
                                      {
                                          var result = new List<MetricSettingsBase>();
                                          if (s.Data.Count > 1)
                                          {
                                              result.Add(new MetricSettingsSeries(s.Name, s.Units, s.Resolution));
                                              result.Add(new MetricSettingsNonSeries(s.Name, s.Units, true));
                                          }
                                          else
                                          {
                                              result.Add(new MetricSettingsNonSeries(s.Name, s.Units, false));
                                          }

                                          return result;
                                      }).ToArray();

            this.knownSeriesMetrics = metrics.Select(m => m as MetricSettingsSeries)
                                        .Where(m => m != null)
                                        .Select(m => m)
                                        .ToArray();

            foreach (MetricSettingsSeries metric in this.knownSeriesMetrics)
            {
                metric.PropertyChanged += OnSeriesMetricPropertyChanged;
            }

            this.knownNonSeriesMetrics = metrics.Select(m => m as MetricSettingsNonSeries)
                                            .Where(m => m != null)
                                            .Select(m => m)
                                            .ToArray();

            foreach (MetricSettingsNonSeries metric in this.knownNonSeriesMetrics)
            {
                metric.PropertyChanged += OnNonSeriesMetricPropertyChanged;
            }

            // Guid.Parse throws FormatException on an Id that is not a GUID. ToDictionary throws
            // ArgumentException if two of an object's series give equal identifiers. Either way
            // the whole update stops, leaving the metric lists already replaced.
            this.knownObjects = e.Database.GetObjects()
                                .Select(o => new ObjectResults(
                                                               Guid.Parse(o.Id),
                                                               o.Name,
                                                               o.Data.Values.ToDictionary(s => new MetricIdentifier(s.Name), s => s.Data))).ToList();

            // knownObjects must be assigned before these calls, because each of them reads
            // DisplayedObjects, which falls back to knownObjects.
            this.UpdateNormalizability();
            this.UpdateSeriesMetricAvailability();
            this.UpdateNonSeriesMetricAvailability(null);

            // An empty property name tells WPF bindings that all properties changed.
            this.PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
        }

        private void OnNonSeriesMetricPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.suspendMetricUpdates)
            {
                return;
            }

            var changed = (MetricSettingsNonSeries)sender;

            try
            {
                this.suspendMetricUpdates = true;

                // Keeps at most one X metric. The metric that just changed wins if it is X;
                // otherwise the first existing X is kept. Clearing IsX on the others raises their
                // events, which the guard swallows.
                var preserveAxis = changed.IsX ? changed : this.knownNonSeriesMetrics.FirstOrDefault(m => m.IsX);
                var preserveOrdinaty = changed.IsY ? changed : this.knownNonSeriesMetrics.FirstOrDefault(m => m.IsY);

                // This is read after the changed metric's flag is already set. If the change
                // itself made a metric X, this is false and the Y metrics are left alone.
                var wasAxisNull = !this.knownNonSeriesMetrics.Any(m => m.IsX);
                foreach (var metric in this.knownNonSeriesMetrics.Where(m => !ReferenceEquals(m, preserveAxis) && m.IsX))
                {
                    metric.IsX = false;
                }

                // With no X axis, only a single Y is kept: the changed metric if it is Y, else the
                // first Y. With an X axis, several Y metrics may stay, subject to the unit check.
                if (wasAxisNull)
                {
                    foreach (var metric in this.knownNonSeriesMetrics.Where(m => !ReferenceEquals(m, preserveOrdinaty) && m.IsY))
                    {
                        metric.IsY = false;
                    }
                }
                
            }
            finally
            {
                suspendMetricUpdates = false;
            }

            // This must run after the guard is cleared in the finally block.
            // UpdateNonSeriesMetricAvailability checks the same flag and would otherwise return
            // without doing anything.
            this.UpdateNonSeriesMetricAvailability(changed);

            this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.CurrentNonSeriesXMetric)));
            this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.DisplayedObjects)));
        }

        private void OnProjectOpened(object sender, UmiContext context)
        {
            this.OnDatabaseUpdated(sender, new DatabaseUpdateEventArgs(context.Database));
        }

        private void OnSeriesMetricPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.suspendMetricUpdates)
            {
                return;
            }

            try
            {
                this.suspendMetricUpdates = true;
                var changed = (MetricSettingsSeries)sender;
                // A null or empty property name means every property changed, so both
                // normalization flags are mirrored.
                this.MirrorNormalizationToSelection(
                    changed,
                    string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(changed.IsNormalizedByFloorArea),
                    string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(changed.IsNormalizedByOccupancy));
            }
            finally
            {
                suspendMetricUpdates = false;
            }
            
            // This must run after the guard is cleared, for the same reason as in the non-series
            // handler.
            UpdateSeriesMetricAvailability();

            // Reassigning a fresh array runs the SelectedSeriesMetrics setter. That reruns
            // availability and raises SelectedSeriesMetrics and DisplayedObjects, so the chart
            // picks up the new normalization.
            this.SelectedSeriesMetrics = this.SelectedSeriesMetrics.ToArray();
        }

        private void OnSelectionUpdated(object sender, RhinoObjectSelectionEventArgs e)
        {
            // Without a context, selection changes are not tracked at all.
            if (UmiContext.Current == null)
            {
                return;
            }

            // Joined by Id, so Rhino objects absent from the project results are ignored. The
            // set's GuidComparer keeps one entry per Id when the same object is selected twice.
            var objs = this.knownObjects.Join(e.RhinoObjects, res => res.Id, o => o.Id, (res, _) => res);
            if (e.Selected)
            {
                this.selectedObjects.UnionWith(objs);
            }
            else
            {
                this.selectedObjects.ExceptWith(objs);
            }

            if (this.InSeriesMode)
            {
                this.UpdateSeriesMetricAvailability();
            }
            else
            {
                this.UpdateNonSeriesMetricAvailability(null);
            }

            UpdateNormalizability();

            this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.DisplayedObjects)));
        }

        private void OnSelectionCleared(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            if (UmiContext.Current == null)
            {
                return;
            }

            selectedObjects.Clear();

            if (this.InSeriesMode)
            {
                UpdateSeriesMetricAvailability();
            }
            else
            {
                this.UpdateNonSeriesMetricAvailability(null);
            }

            UpdateNormalizability();

            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DisplayedObjects)));
        }

        /// <summary>
        ///   Invokes a dialog for user to delete data from current UMI project database
        /// </summary>
        private void ShowDeleterDialog()
        {
            Deleter imDialog = new Deleter();
            // Setting Owner to Rhino's main window keeps the modal dialog above Rhino. It has to
            // be done before ShowDialog.
            var windowInterop = new System.Windows.Interop.WindowInteropHelper(imDialog) { Owner = Rhino.RhinoApp.MainWindowHandle() };
            imDialog.ShowDialog();
        }

        /// <summary>
        ///   Invokes a dialog for user to export currently visualised data to a file
        /// </summary>
        private void ShowExportDialog()
        {
            try
            {
                var save = new SaveFileDialog()
                           {
                               Title = "Select export location",
                               Filter = "*.csv files|*.csv"
                           };
                var result = save.ShowDialog();
                // ShowDialog returns a nullable bool; Cancel or closing the dialog gives false.
                // The exporter is checked again because it can be null when the dialog closes.
                if (result is true && ExportData != null)
                {
                    ExportData(save.FileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the exporter is shown to the user and not rethrown.
                System.Windows.MessageBox.Show("Error exporting data: " + ex.Message, "Error exporting data", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        ///   Updates the availability of non-series metrics, given currently selected objects
        /// </summary>
        private void UpdateNonSeriesMetricAvailability(MetricSettingsNonSeries changedY)
        {
            if (suspendMetricUpdates)
            {
                return;
            }

            try
            {
                this.suspendMetricUpdates = true;

                // When nothing is displayed, every metric becomes Available. This includes the
                // case where no metric has been picked yet, since DisplayedObjects is then empty.
                if (!DisplayedObjects.Any())
                {
                    foreach (MetricSettingsNonSeries metric in this.knownNonSeriesMetrics)
                    {
                        metric.Availability = MetricAvailability.Available;
                    }

                    return;
                }

                var objects = DisplayedObjects.ToArray();

                // Test metric availability for the selection
                foreach (MetricSettingsNonSeries metric in this.knownNonSeriesMetrics)
                {
                    var testResult = metric.CheckObjects(objects);

                    // Mapping: all displayed objects have the metric gives Available, none gives
                    // Unavailable, and only some gives Disabled.
                    metric.Availability = testResult == MetricSettingsBase.ObjectsCheckResult.AllObjectsHaveMetric
                                              ? MetricAvailability.Available
                                              : testResult == MetricSettingsBase.ObjectsCheckResult.NoObjectsHaveMetric
                                                  ? MetricAvailability.Hidden
                                                  : MetricAvailability.Disabled;

                    // CanBeY is reset on every pass, so the unit check below is the only thing
                    // that can turn it off.
                    metric.CanBeY = true;
                }

                // Prevent unit mismatch
                if (this.CurrentNonSeriesXMetric != null && this.CurrentNonSeriesYMetrics.Any())
                {
                    var proto = changedY ?? this.CurrentNonSeriesYMetrics.First();
                    foreach (var metric in this.knownNonSeriesMetrics.Where(m => !ReferenceEquals(m, proto) && m.IsVisible && !m.IsX))
                    {
                        if (string.IsNullOrEmpty(proto.Units) || metric.Units != proto.Units)
                        {
                            metric.CanBeY = false;
                        }
                    }
                }
            }
            finally
            {
                suspendMetricUpdates = false;
            }
        }

        /// <summary>
        ///   Updates the availability of series metrics, given currently selected objects
        /// </summary>
        private void UpdateSeriesMetricAvailability()
        {
            if (suspendMetricUpdates)
            {
                return;
            }

            try
            {
                this.suspendMetricUpdates = true;

                if (!DisplayedObjects.Any())
                {
                    foreach (MetricSettingsSeries metric in this.knownSeriesMetrics)
                    {
                        metric.Availability = MetricAvailability.Available;
                    }

                    return;
                }

                var objects = DisplayedObjects.ToArray();

                // Test metric availability for the selection
                foreach (MetricSettingsSeries metric in this.knownSeriesMetrics)
                {
                    var testResult = metric.CheckObjects(objects);

                    metric.Availability = testResult == MetricSettingsBase.ObjectsCheckResult.AllObjectsHaveMetric
                                              ? MetricAvailability.Available
                                              : testResult == MetricSettingsBase.ObjectsCheckResult.NoObjectsHaveMetric
                                                  ? MetricAvailability.Hidden
                                                  : MetricAvailability.Disabled;
                }

                // Prevent unit mismatch
                if (this.SelectedSeriesMetrics.Any())
                {
                    var proto = this.SelectedSeriesMetrics.First();
                    foreach (var metric in this.knownSeriesMetrics.Where(m => !ReferenceEquals(m, proto) && m.IsVisible))
                    {
                        if (string.IsNullOrEmpty(proto.Units) || metric.Units != proto.Units)
                        {
                            metric.Availability = MetricAvailability.Disabled;
                        }
                    }
                }
            }
            finally
            {
                suspendMetricUpdates = false;
            }
        }

        /// <summary>
        ///   Updates the availability of area normalization, given selected objects
        /// </summary>
        private void UpdateNormalizability()
        {
            // All returns true on an empty sequence, so floor-area normalization stays allowed
            // when nothing is displayed.
            var allHaveArea = DisplayedObjects.All(o => o.Area.HasValue);
            var allHaveOccupancy = DisplayedObjects.All(o => o.Occupancy.HasValue);

            foreach (var metric in this.knownSeriesMetrics)
            {
                metric.IsNormalizableByFloorArea = allHaveArea;
            }

            foreach (var metric in this.knownNonSeriesMetrics)
            {
                metric.IsNormalizableByFloorArea = allHaveArea;
            }
        }

        /// <summary>
        /// Series are equal when their names match exactly (ordinal, case-sensitive). A null Name
        /// throws in GetHashCode.
        /// </summary>
        private class UmiSeriesNameComparer : IEqualityComparer<UmiDataSeries>
        {
            public bool Equals(UmiDataSeries x, UmiDataSeries y)
            {
                return x.Name == y.Name;
            }

            public int GetHashCode(UmiDataSeries obj)
            {
                return obj.Name.GetHashCode();
            }
        }
    }
}
