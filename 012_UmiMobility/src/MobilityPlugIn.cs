/*
 * Hosts the mobility module inside Rhino. It keeps walkability and bikeability scores per building
 * in a dictionary keyed by GUID. It writes these scores to the project's stored objects as the
 * SDL/Walkability and SDL/Bikeability series and reads them back on open. The same scores colour
 * buildings and feed occupancy-weighted summary values. On load it hooks Rhino document events, so
 * selection changes refresh the quick results panel and edits on the building layer invalidate the
 * centroid cache. Opening a project fills the results and warms that cache, and closing swaps both
 * for empty instances.
 */
using Rhino.PlugIns;
using Rhino.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.Mobility.Amenities;
using UmiCore = Umi.Core;


namespace Umi.Mobility
{
    public class MobilityPlugIn : UmiModule
    {
        private readonly UserControl simulationControl;
        private readonly MobilityWFC winformsControl = new MobilityWFC();
        internal readonly SummaryProvider summaryProvider = new SummaryProvider();

        /// <summary>
        /// Keyed by building GUID and filled by OnProjectOpened. FeatureProperties, SaveResults and
        /// Falsecolor read it, and a building without an entry gets no colour and adds nothing to
        /// summaries.
        /// </summary>
        internal IDictionary<Guid, BuildingResult> Results { get; set; } = new Dictionary<Guid, BuildingResult>();
        internal CentroidCache Centroids { get; private set; } = new CentroidCache();

        public MobilityPlugIn()
        {
            this.simulationControl = new WinFormsWrapper(winformsControl);
            // The static accessor holds whichever instance was constructed most recently.
            Instance = this;
        }

        public static MobilityPlugIn Instance { get; private set; }

        public override IEnumerable<IModuleProjectSettingsHandler> ProjectSettingsHandlers
        { get
            {
                // Each enumeration of this property yields a freshly created handler.
                yield return new AmenitiesProfileHandler();
            }
        }

        /// <summary>
        /// Selects the score Falsecolor maps: true uses bikeability, false uses walkability.
        /// </summary>
        internal bool BikeabilitiesActive { get; set; } = false;

        protected override UserControl ModuleControl => simulationControl;

        protected override Tuple<System.Drawing.Bitmap, System.Drawing.Imaging.ImageFormat> TabHeaderIcon => new Tuple<System.Drawing.Bitmap, System.Drawing.Imaging.ImageFormat>(Umi.Mobility.Properties.Resources.simulate_mobility, ImageFormat.Png);
        protected override string TabHeaderToolTip => "Mobility";

        #region Summarization Hooks
        public override IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> featureComponents, UmiContext context)
        {
            // The inner join keeps only buildings that both have a stored result and appear in
            // featureComponents. A missing occupancy becomes 0, so that building carries no
            // weight.
            var values = Results
                .Join(featureComponents, kvp => kvp.Key, component => component.Id, (kvp, component) => new { Occupancy = component.Occupancy ?? 0, kvp.Value.Walkability, kvp.Value.Bikeability })
                .ToArray();

            // Occupancy-weighted mean: the divisor sums occupancy of buildings that have a
            // walkability score, the numerator score times occupancy. For example, scores 80 and
            // 60 with occupancies 10 and 30 give (800+1800)/40 = 65.
            int sample = values.Where(x => x.Walkability != null)
                .Sum(x => x.Occupancy);

            // When no weighted occupancy exists, the property is left out instead of dividing by
            // zero. Sum over the nullable products skips buildings whose score is null.
            if (sample != 0)
            {
                yield return new FeatureProperty("MOWalkability", values.Sum(x => x.Walkability * x.Occupancy) / (double)sample);
            }

            int sampleBike = values.Where(x => x.Bikeability != null)
                .Sum(x => x.Occupancy);

            if (sampleBike != 0)
            {
                yield return new FeatureProperty("MOBikeability", values.Sum(x => x.Bikeability * x.Occupancy) / (double)sampleBike);
            }
        }

        #endregion

        public void SetAmenitiesProfileName(string profileName)
        {
            this.winformsControl.labelProfileName.Text = "Amenities Profile: " + profileName;
        }

        public void UpdateQuickResults()
        {
            this.winformsControl.UpdateQuickResults();
        }

        internal void Recolor()
        {
            // Falsecolor reads the range text boxes and BikeabilitiesActive at call time, so set
            // those before recolouring.
            Func<IUmiBuilding, Color?> fc = Falsecolor;
            UmiContext.Current.FalsecolorBuildings(UmiContext.Current.Buildings.Visible, fc);
        }

        internal void SaveResults()
        {
            // Each result becomes one stored object named after its building, with the GUID string
            // as its id. Its series list may be empty when both scores are missing.
            var results = this.Results.Select(kvp =>
            {
                var guid = kvp.Key.ToString();

                var result = kvp.Value;

                var data = new List<UmiCore.UmiDataSeries>();

                if(result.Walkability.HasValue)
                    data.Add(new UmiCore.UmiDataSeries
                    {
                        Name = "SDL/Walkability",
                        Data = new[] { (double)result.Walkability.Value },
                    });

                if (result.Bikeability.HasValue)
                    data.Add(new UmiCore.UmiDataSeries
                    {
                        Name = "SDL/Bikeability",
                        Data = new[] { (double)result.Bikeability.Value },
                    });

                // The name is null when the result has no building attached.
                var name = result.Building?.Name;

                return UmiCore.UmiObject.Create(name, guid,
                    data);
            }).ToArray();

            // These series names are the keys OnProjectOpened looks up, so saved scores round-trip
            // as whole numbers.
            UmiContext.Current.StoreObjects(results);
        }

        #region ModuleOverrides
        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            Rhino.RhinoDoc.SelectObjects += OnSelectionChanged;
            Rhino.RhinoDoc.DeselectObjects += OnSelectionChanged;

            Rhino.RhinoDoc.DeselectAllObjects += OnSelectionCleared;

            Rhino.RhinoDoc.AddRhinoObject += OnObjectChanged;
            Rhino.RhinoDoc.DeleteRhinoObject += OnObjectChanged;

            // Registering here lets the summary system query this module's provider.
            // OnProjectOpened later loads the provider with project data.
            SummaryProviderRegistrar.Instance.RegisterProvider(summaryProvider);

            return base.OnLoad(ref errorMessage);
        }
        #endregion
        #region Falsecolor overrides
        protected override System.Drawing.Color? Falsecolor(IUmiBuilding building)
        {
            double min, max;
            // If either box fails to parse, both bounds reset to 0 and 100, discarding a min that
            // did parse.
            if (!double.TryParse(this.winformsControl.maskedTextBoxMin.Text, out min) || !double.TryParse(this.winformsControl.maskedTextBoxMax.Text, out max))
            {
                min = 0;
                max = 100;
            }

            // An empty or inverted range colours nothing, which also avoids dividing by zero
            // below.
            if (min >= max) return null;

            if (!Results.TryGetValue(building.Id, out var value))
                return null;

            var gcode = BikeabilitiesActive ? value.Bikeability : value.Walkability;

            if (gcode == null)
                return null;

            double range = max - min;

            // For example, with the range 0–100, a score of 25 gives t = 0.25 and a score of 130
            // clamps to 1.
            double t = ((double)gcode.Value - min) / range;

            if (t < 0) t = 0;
            if (t > 1) t = 1;

            var red = Color.Red;
            var yellow = Color.Yellow;
            var green = Color.Green;

            // The two halves of t are each stretched to 0–1. The lower half blends red to yellow
            // and the upper half yellow to green.
            double localT = t < 0.5 ? t / 0.5 : (t - 0.5) / 0.5;

            Color start = t < 0.5 ? red : yellow;
            Color end = t < 0.5 ? yellow : green;

            double a = start.A + (end.A - start.A) * localT;
            double r = start.R + (end.R - start.R) * localT;
            double g = start.G + (end.G - start.G) * localT;
            double b = start.B + (end.B - start.B) * localT;

            // Casting truncates the channels. For example, t = 0.25 gives localT 0.5 and red
            // (255,0,0) to yellow (255,255,0) yields (255,127,0). t = 0.75 blends yellow to green
            // (0,128,0) into (127,191,0).
            return Color.FromArgb((int)a, (int)r, (int)g, (int)b);

        }
        #endregion
        #region Project overrides
        protected override void OnProjectClosed()
        {
            // New instances replace the old ones rather than clearing them, so no scores or
            // centroids carry over into the next project.
            this.Results = new Dictionary<Guid, BuildingResult>();
            this.Centroids = new CentroidCache();

            MobilityDisplayConduit.Instance.ClearAll();
        }

        protected override void OnProjectOpened(UmiContext e)
        {
            this.SetAmenitiesProfileName(e.ModuleProjectSettings.Get<AmenitiesProfile>().ProfileName);

            foreach (var obj in e.GetObjects())
            {
                // The stored object id is the building GUID string written by SaveResults.
                var guid = Guid.Parse(obj.Id);

                double? walkability = null;
                double? bikeability = null;

                if (obj.Data.TryGetValue("SDL/Walkability", out var wrapper))
                {
                    // Only the first value of the series is used.
                    walkability = wrapper.Data[0];
                }

                if (obj.Data.TryGetValue("SDL/Bikeability", out wrapper))
                {
                    bikeability = wrapper.Data[0];
                }

                // Objects carrying neither score are skipped. The int? casts truncate stored
                // doubles, so 72.9 becomes 72.
                if (walkability.HasValue || bikeability.HasValue)
                {
                    // We have a result that we can work with!

                    this.Results[guid] = new BuildingResult()
                    {
                        Walkability = (int?)walkability,
                        Bikeability = (int?)bikeability,
                    };
                }
            }

            // The centroid warm-up over every building, not only visible ones, is scheduled on
            // Rhino's UI thread along with its progress messages.
            Rhino.RhinoApp.InvokeOnUiThread(() =>
            {
                Rhino.RhinoApp.WriteLine("UMI mobility: Warming up departure cache...");
                var all = e.Buildings.All;
                this.Centroids.Warmup(all);
                Rhino.RhinoApp.WriteLine("UMI mobility: Departure cache ready.");
            });

            this.summaryProvider.LoadNewProject(e);
        }
        #endregion

        #region Rhino Helpers
        private void OnObjectChanged(object sender, Rhino.DocObjects.RhinoObjectEventArgs e)
        {
            // Only objects on a layer whose full path contains "umi::Buildings" drop their cached
            // centroid, whether they were added or deleted.
            if (e.TheObject.Document.Layers[e.TheObject.Attributes.LayerIndex].FullPath.Contains("umi::Buildings"))
            {
                this.Centroids.Invalidate(e.TheObject.Id);
            }
        }

        private void OnSelectionChanged(object sender, Rhino.DocObjects.RhinoObjectSelectionEventArgs e)
        {
            winformsControl.UpdateQuickResults();
        }

        private void OnSelectionCleared(object sender, Rhino.DocObjects.RhinoDeselectAllObjectsEventArgs e)
        {
            winformsControl.UpdateQuickResults();
        }
        #endregion
    }
}
