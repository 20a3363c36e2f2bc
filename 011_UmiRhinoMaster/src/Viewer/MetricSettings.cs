/*
 * Describes the metrics the results viewer can chart and how each is shown; every setter raises
 * PropertyChanged so bound views follow. The base holds a metric's identity, units, availability
 * and normalization, and builds the display name from the label plus the active normalizations.
 * The series subclass adds a time resolution, and the non-series subclass adds axis choices.
 * CheckObjects tells whether all, none or some objects hold data for the metric.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Umi.RhinoMaster.Viewer
{
    /// <summary>
    /// A metric the viewer can chart, with how it is shown: its availability for the displayed
    /// objects and its normalization.
    /// </summary>
    public abstract class MetricSettingsBase : INotifyPropertyChanged
    {
        private MetricAvailability availability = MetricAvailability.Available;
        private bool isNormalizableByFloorArea = true;
        private bool isNormalizedByFloorArea;
        private bool isNormalizedByOccupancy;
        /// <summary>
        /// The base text of DisplayName; the non-series class sets it to the name plus " (total)"
        /// for metrics summed from a series.
        /// </summary>
        private readonly string label;

        protected MetricSettingsBase(string name, string units, string label)
        {
            // The identifier comes from the name alone, and identifiers compare by name, so
            // settings built for the same name look up the same data.
            Identifier = new MetricIdentifier(name);
            Name = name;
            Units = units;
            this.label = label;
        }

        public enum ObjectsCheckResult { AllObjectsHaveMetric, NoObjectsHaveMetric, SomeObjectsHaveMetric }

        public event PropertyChangedEventHandler PropertyChanged;

        public MetricIdentifier Identifier { get; }
        public string Name { get; }
        public string Units { get; }

        /// <summary>The label, with the normalization, e.g. "SDL/Heating per m² per occupant".</summary>
        public string DisplayName => label + (IsNormalizedByFloorArea ? " per m²" : "") + (IsNormalizedByOccupancy ? " per occupant" : "");

        public bool IsVisible => Availability != MetricAvailability.Hidden;

        public MetricAvailability Availability
        {
            get => availability;
            // IsVisible derives from Availability, so its change is raised too; the setters raise
            // even when the value has not changed.
            set { availability = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsVisible)); }
        }

        public bool IsNormalizableByFloorArea
        {
            get => isNormalizableByFloorArea;
            set { isNormalizableByFloorArea = value; OnPropertyChanged(); }
        }

        public bool IsNormalizedByFloorArea
        {
            get => isNormalizedByFloorArea;
            set { isNormalizedByFloorArea = value; OnPropertyChanged(); }
        }

        public bool IsNormalizedByOccupancy
        {
            get => isNormalizedByOccupancy;
            set { isNormalizedByOccupancy = value; OnPropertyChanged(); }
        }

        public ObjectsCheckResult CheckObjects(ObjectResults[] objects)
        {
            // With 5 objects: 5 holding the metric gives All, 0 gives None, and 2 gives Some. An
            // empty array has a count of 0 equal to its length, so it gives All.
            var count = objects.Count(o => o.Data.ContainsKey(Identifier));
            return count == objects.Length ? ObjectsCheckResult.AllObjectsHaveMetric
                : count == 0 ? ObjectsCheckResult.NoObjectsHaveMetric
                : ObjectsCheckResult.SomeObjectsHaveMetric;
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// A metric charted as a series of values over time.
    /// </summary>
    public class MetricSettingsSeries : MetricSettingsBase
    {
        public MetricSettingsSeries(string name, string units, string resolution) : base(name, units, name)
        {
            // Parsing ignores case; text that fails to parse, null included, gives Unknown.
            Resolution = Enum.TryParse(resolution, true, out MetricResolution r) ? r : MetricResolution.Unknown;
        }

        public MetricResolution Resolution { get; }

        /// <summary>
        /// Enabled only when Available; any other state that is not Hidden leaves the metric
        /// visible but not enabled.
        /// </summary>
        public bool IsEnabled => Availability == MetricAvailability.Available;
    }

    /// <summary>
    /// A metric charted as one value per object: a single stored value, or the sum of a series.
    /// </summary>
    public class MetricSettingsNonSeries : MetricSettingsBase
    {
        private bool canBeY = true;
        private bool isX;
        private bool isY;

        public MetricSettingsNonSeries(string name, string units, bool fromSeries)
            : base(name, units, fromSeries ? name + " (total)" : name) { }

        public bool CanBeY
        {
            get => canBeY;
            set { canBeY = value; OnPropertyChanged(); }
        }

        public bool IsX
        {
            get => isX;
            set { isX = value; OnPropertyChanged(); }
        }

        public bool IsY
        {
            get => isY;
            set { isY = value; OnPropertyChanged(); }
        }
    }
}
