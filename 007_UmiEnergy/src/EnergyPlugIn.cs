/*
 * Hosts the energy module in the umi shell. It wraps a Windows Forms control for the module tab,
 * keeps simulation results in memory keyed by building GUID, and exposes the control's metric,
 * normalization and min/max settings to Falsecoloring. Results load when a project opens and are
 * merged in when simulations complete; the quick results and falsecolors are then refreshed on the
 * UI thread. Selection changes refresh the quick results. Closing a project clears the results,
 * comfort regions and shoebox weights. The static Instance points to the most recently constructed
 * plug-in.
 */
using Microsoft.Win32;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Controls;
using Umi.RhinoServices.UmiEvents;
using Umi.Core;
using Umi.Energy.Extensions;
using System.IO;
using Umi.Energy.ShoeboxWeights;

namespace Umi.Energy
{
    public class EnergyPlugIn : UmiModule
    {
        private readonly UserControl wpfControl;
        private readonly ShoeboxerCalWFC winFormsControl = new ShoeboxerCalWFC();

        public EnergyPlugIn() : base()
        {
            // The Windows Forms control is wrapped because ModuleControl must return a WPF
            // UserControl.
            wpfControl = new WinFormsWrapper(winFormsControl);

            GetCurrentFalsecolor = _ => new Color?(); // Starts as a no-op function, will be set by the module whenever
                                          // falsecolor new energy results are loaded/changed

            Instance = this;
        }

        public static EnergyPlugIn Instance { get; private set; }

        /// <summary>
        /// Keyed by the GUID parsed from each result object's Id, with at most one result object
        /// per building.
        /// </summary>
        internal IDictionary<Guid, IUmiObject> Results { get; private set; } = new Dictionary<Guid, IUmiObject>();

        /// <summary>
        /// Returns null when the object has no series of that name.
        /// </summary>
        private IList<double> TryGetSeries(IUmiObject obj, string seriesName)
        {
            obj.Data.TryGetValue(seriesName, out var series);

            return series?.Data;
        }

        /// <summary>
        /// Null sequences are passed over, and Zip stops at the shorter sequence. For example,
        /// {1,2,3} plus {10,20} gives {11,22}. Aggregate without a seed throws on an empty outer
        /// sequence.
        /// </summary>
        private IEnumerable<double> SumElementwise(IEnumerable<IEnumerable<double>> sequences)
        {
            return sequences
                .Aggregate((first, second) => first == null ? second : second == null ? first : first.Zip(second, (f, s) => f + s));
        }

        public override IEnumerable<EnergySimulator> EnergySimulators
        {
            get
            {
                yield return new ShoeboxerSimulator();
            }
        }

        /// <summary>
        /// This is the combo box's visible text. Falsecoloring matches it against
        /// MetricNames.InterfaceToDatabaseNameMap keys or "Overheating".
        /// </summary>
        internal string CurrentQuickresultsMetric
        {
            get
            {
                return winFormsControl.comboBoxResType.Text;
            }
        }

        /// <summary>
        /// The bounds are kept as text in the control. Falsecoloring parses them when they are
        /// locked and writes rounded values back when they are not.
        /// </summary>
        internal string FalsecolorMaximum     { get { return winFormsControl.EResultMax; } set { winFormsControl.EResultMax = value; } }
        internal bool FalsecolorMaximumIsLocked { get { return winFormsControl.checkBoxMax.Checked; } }

        internal string FalsecolorMinimum     { get { return winFormsControl.EResultMin; } set { winFormsControl.EResultMin = value; } }
        internal bool FalsecolorMinimumIsLocked { get { return winFormsControl.checkBoxMin.Checked; } }

        internal Func<IUmiBuilding, Color?> GetCurrentFalsecolor { get; set; }

        /// <summary>
        /// Any normalization choice other than "TotalValue" counts as normalized, which makes
        /// Falsecoloring divide by total floor area.
        /// </summary>
        internal bool NormalizeCurrentMetric
        {
            get
            {
                return winFormsControl.comboBoxResNorm.Text != "TotalValue";
            }
        }

        /// <summary>
        /// Starts as an empty action, so ResetCanSimulate does nothing unless this field is
        /// replaced.
        /// </summary>
        private Action resetCanSimulate = () => { };

        internal void ResetCanSimulate()
        {
            resetCanSimulate();
        }

        /// <summary>
        /// Merges rather than replaces: entries whose ids are not in newResults stay. Guid.Parse
        /// throws on a malformed Id, unlike ParseResultIds, which logs and skips it.
        /// </summary>
        internal void UpdateResults(IEnumerable<IUmiObject> newResults)
        {
            foreach (var r in newResults)
            {
                Results[Guid.Parse(r.Id)] = r;
            }
        }

        /// <summary>
        /// Uses the function Falsecoloring installed last, so building colors follow the most
        /// recent falsecolor pass.
        /// </summary>
        protected override Color? Falsecolor(IUmiBuilding building)
        {
            return GetCurrentFalsecolor(building);
        }

        protected override UserControl ModuleControl
        {
            get { return wpfControl; }
        }

        protected override Tuple<Bitmap, ImageFormat> TabHeaderIcon
        {
            get { return Tuple.Create(Properties.Resources.simulate_energy, ImageFormat.Png); }
        }

        protected override string TabHeaderToolTip
        {
            get { return "Energy"; }
        }

        internal void UpdateThermalComfort() => winFormsControl.UpdateThermalComfortQuickResults();

        /// <summary>
        /// The handlers are attached here before the base load runs, and the base load's return
        /// code is passed through.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            RhinoDoc.SelectObjects += OnSelectionUpdated;
            RhinoDoc.DeselectAllObjects += OnDeselectAll;
            UmiEventSource.Instance.EnergySimulationsCompleted += OnEnergySimulationsCompleted;

            RhinoApp.Closing += OnAppClosing;

            return base.OnLoad(ref errorMessage);
        }

        /// <summary>
        /// Removes the temporary energy folder on shutdown. Any failure, such as files still in
        /// use, is swallowed so that closing continues.
        /// </summary>
        private void OnAppClosing(object sender, EventArgs e)
        {
            if (Directory.Exists(@"C:\umi\temp\energy"))
            {
                try
                {
                    Directory.Delete(@"C:\umi\temp\energy", true);
                }
                catch
                {
                    // ignore
                }
            }
        }

        private void OnDeselectAll(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            winFormsControl.UpdateQuickResults();
            winFormsControl.UpdateButtonCol();
        }

        /// <summary>
        /// Results are merged first so both queued UI actions read the new data. Both actions touch
        /// controls or the document, so they are marshalled to the UI thread.
        /// </summary>
        private void OnEnergySimulationsCompleted(object sender, EnergySimulationsCompletedEventArgs e)
        {
            UpdateResults(e.Results);
            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                winFormsControl.UpdateQuickResults();
            }));

            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                Falsecoloring.Falsecolor(e.Context.Buildings.All);
            }));
        }

        protected override void OnProjectClosed()
        {
            // A new empty dictionary replaces the old one, so no results carry over to the next
            // project.
            Results = new Dictionary<Guid, IUmiObject>();

            ThermalComfort.SetComfortRegions(Enumerable.Empty<ThermalComfortRegion>(), false);
            ShoeboxWeightMaster.SetShoeboxWeights(Enumerable.Empty<ShoeboxWeight>());
        }

        /// <summary>
        /// Results load before UpdateQuickResults runs, so the panel shows the opened project's
        /// values right away.
        /// </summary>
        protected override void OnProjectOpened(UmiContext e)
        {
            LoadEnergyResults(e);
            ThermalComfort.SetComfortRegions(ThermalComfort.ComfortRegions(e), false);
            winFormsControl.UpdateQuickResults();
            ShoeboxWeightMaster.SetShoeboxWeights(e.ShoeboxWeights());
        }

        /// <summary>
        /// When a GUID appears more than once, every object with it is skipped, not just the
        /// extras. For example, two objects sharing one id means neither loads, and one message is
        /// logged.
        /// </summary>
        private void LoadEnergyResults(UmiContext context)
        {
            foreach (var group in ParseResultIds(context.GetObjects()).GroupBy(x => x.id))
            {
                if (group.Count() == 1)
                {
                    Results[group.Key] = group.Single().obj;
                }
                else
                {
                    RhinoApp.WriteLine($"UMI energy error: The project has multiple results objects with GUID '{group.Key}'. These results objects will not be loaded.");
                }
            }
        }

        private void OnSelectionUpdated(object sender, RhinoObjectSelectionEventArgs e)
        {
            winFormsControl.UpdateQuickResults();
            winFormsControl.UpdateButtonCol();
        }

        /// <summary>
        /// Parses lazily. Each unparseable id is logged and dropped as enumeration reaches it.
        /// </summary>
        internal static IEnumerable<(Guid id, UmiObject obj)> ParseResultIds(IEnumerable<UmiObject> objects)
        {
            foreach (var o in objects)
            {
                if (Guid.TryParse(o.Id, out var g))
                {
                    yield return (g, o);
                }
                else
                {
                    RhinoApp.WriteLine("UMI energy error: The project has a results object with unparseable GUID '" + o.Id + "'. This results object will not be loaded.");
                }
            }
        }
    }
}
