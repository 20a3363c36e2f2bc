/*
 * A WinForms panel lays out energy simulation controls in rows and starts Rhino commands from its
 * buttons. It recolours every building whenever the result type, normalisation, lock boxes or
 * range boxes change. The quick results and the simulate button colour follow the active Rhino
 * document's selection, looked up in the plug-in's results dictionary. The range boxes are read
 * and written as plain strings through EResultMin and EResultMax. The overheating figure needs a
 * context with a weather file and comfort regions loaded in ThermalComfort.
 */
using System.Drawing;
using System.Windows.Forms;
using Rhino;
using Umi.Energy.Properties;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;

namespace Umi.Energy
{
    /// <summary>
    /// The Energy tab: runs the simulation, picks the result that colours buildings, its normalisation and range (a
    /// locked bound keeps what is typed in it), and shows the selected buildings' results and overheating hours.
    /// </summary>
    public class ShoeboxerCalWFC : UserControl
    {
        /// <summary>
        /// Order matters: UpdateQuickResults uses index 5, "Total Energy", as the 100% reference
        /// for every bar. Each name is mapped to a result key through
        /// MetricNames.InterfaceToDatabaseNameMap.
        /// </summary>
        private static readonly string[] Metrics = { "Cooling", "Heating", "Domestic Hot Water", "Equipment", "Lighting", "Total Energy" };

        internal readonly ComboBox comboBoxResType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        internal readonly ComboBox comboBoxResNorm = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        internal readonly CheckBox checkBoxMin = new CheckBox { Text = "Lock min", AutoSize = true };
        internal readonly CheckBox checkBoxMax = new CheckBox { Text = "Lock max", AutoSize = true };
        private readonly TextBox textBoxMin = new TextBox { Width = 60 };
        private readonly TextBox textBoxMax = new TextBox { Width = 60 };
        private readonly Button buttonSimulate = new Button { Image = Resources.simulate_energy, Text = "Simulate", TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true };
        /// <summary>
        /// One label and one bar per metric, paired with Metrics by index.
        /// </summary>
        private readonly Label[] labels = Metrics.Select(_ => new Label { AutoSize = true }).ToArray();
        private readonly ProgressBarEx[] bars = Metrics.Select(_ => new ProgressBarEx { Maximum = 100, Width = 100, ForeColor = Color.OrangeRed, BackColor = Color.Yellow }).ToArray();
        private readonly Label labelOverheating = new Label { AutoSize = true };

        public ShoeboxerCalWFC()
        {
            // The type list is the six metrics plus the thermal comfort entry.
            // UpdateThermalComfortQuickResults compares the selected text against that display
            // name.
            comboBoxResType.Items.AddRange(Metrics.Concat(new[] { MetricNames.ThermalComfortDisplayName }).ToArray<object>());
            comboBoxResType.SelectedIndex = 0;
            comboBoxResNorm.Items.AddRange(new object[] { "TotalValue", "PerFloorArea" });
            comboBoxResNorm.SelectedIndex = 0;
            buttonSimulate.Click += (s, e) => RhinoApp.RunScript("UmiSimulateEnergy", true);
            var buttonOverheating = new Button { Text = "Recalculate overheating", AutoSize = true };
            buttonOverheating.Click += (s, e) => RhinoApp.RunScript("UmiRecalculateOverheating", true);
            var buttonShoeboxes = new Button { Text = "Show/hide shoeboxes", AutoSize = true };
            buttonShoeboxes.Click += (s, e) => RhinoApp.RunScript("UmiToggleShoeboxDisplay", true);
            comboBoxResType.SelectedIndexChanged += (s, e) => Recolor();
            // Normalisation changes both the quick-result figures and the colouring, so both are
            // refreshed.
            comboBoxResNorm.SelectedIndexChanged += (s, e) => { UpdateQuickResults(); Recolor(); };
            checkBoxMin.CheckedChanged += (s, e) => Recolor();
            checkBoxMax.CheckedChanged += (s, e) => Recolor();
            // The range boxes recolour on Leave rather than on every keystroke, so a half-typed
            // number is never applied.
            textBoxMin.Leave += (s, e) => Recolor();
            textBoxMax.Leave += (s, e) => Recolor();

            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            layout.Controls.AddRange(new Control[]
            {
                Row(buttonSimulate, buttonShoeboxes),
                Row(comboBoxResType, comboBoxResNorm),
                Row(checkBoxMin, textBoxMin, new ColorScaleBar { Width = 120, Height = 20 }, textBoxMax, checkBoxMax),
            });
            layout.Controls.AddRange(labels.Select((l, i) => Row(bars[i], l)).ToArray());
            layout.Controls.Add(Row(buttonOverheating, labelOverheating));
            Controls.Add(layout);
        }

        public string EResultMin { get => textBoxMin.Text; set => textBoxMin.Text = value; }

        public string EResultMax { get => textBoxMax.Text; set => textBoxMax.Text = value; }

        /// <summary>The selected buildings' results summed (per floor area when normalised), each bar its share of the total.</summary>
        public void UpdateQuickResults()
        {
            // Selected objects without results are dropped, so every sum below covers only
            // simulated buildings.
            var selected = SelectedIds().Select(id => EnergyPlugIn.Instance.Results.TryGetValue(id, out var r) ? r : null).Where(r => r != null).ToList();
            var normalize = EnergyPlugIn.Instance.NormalizeCurrentMetric;
            // Floor area is the first value of each building's TotalArea series, or 0 when it has
            // none.
            var area = selected.Sum(r => r.Data.TryGetValue(MetricName.TotalArea, out var a) ? a.Data.First() : 0);
            // Each metric sums all values of every selected building's series and divides by the
            // summed area when normalising. For example, areas of 100 and 300 m² with heating
            // totals of 2000 and 6000 give 8000/400 = 20.
            var values = Metrics.Select(m => selected.Sum(r => r.Data.TryGetValue(MetricNames.InterfaceToDatabaseNameMap[m], out var s) ? s.Data.Sum() : 0) / (normalize ? area : 1)).ToArray();
            for (var i = 0; i < Metrics.Length; i++)
            {
                labels[i].Text = selected.Count == 0 ? $"{Metrics[i]}: -" : $"{Metrics[i]}: {values[i]:F1} {(normalize ? "kWh/m²" : "kWh")}";
                // A bar shows the metric's percentage of total energy, capped at 100. It is 0 when
                // nothing is selected or the total is not positive, and the negated comparison
                // also catches NaN. Cooling of 30 out of a total of 120 gives 25.
                bars[i].Value = selected.Count == 0 || !(values[5] > 0) ? 0 : (int)Math.Min(100, 100 * values[i] / values[5]);
            }
            ShowOverheating();
        }

        /// <summary>Green while every selected building has results, so nothing selected needs simulating.</summary>
        public void UpdateButtonCol()
        {
            var ids = SelectedIds();
            // Green only when at least one object is selected and every selected id has a result.
            // An empty selection keeps the default colour.
            buttonSimulate.BackColor = ids.Count > 0 && ids.All(EnergyPlugIn.Instance.Results.ContainsKey) ? Color.LightGreen : SystemColors.Control;
        }

        /// <summary>Recounts the overheating hours with the project's thresholds; the buildings are recoloured when they show it.</summary>
        public void UpdateThermalComfortQuickResults()
        {
            ShowOverheating();
            // Recolouring matters only while the buildings display the thermal comfort metric.
            if (comboBoxResType.Text == MetricNames.ThermalComfortDisplayName) Recolor();
        }

        private void ShowOverheating()
        {
            var context = UmiContext.Current;
            var ids = SelectedIds();
            var buildings = context?.Buildings.All.Where(b => ids.Contains(b.Id)).ToList();
            // Shows a dash when there is no context or weather file, no selected building, or no
            // comfort region loaded. The weather check runs first, so a null building list is
            // never counted.
            if (context?.WeatherFilePath == null || buildings.Count == 0 || ThermalComfort.CurrentRegions.Count == 0)
            {
                labelOverheating.Text = "Overheating: -";
                return;
            }
            var hours = Falsecoloring.GetOverheatingResults(context, buildings).ToList();
            // The mean of the per-building overheating hours, rounded to whole hours.
            labelOverheating.Text = hours.Count == 0 ? "Overheating: -" : $"Overheating: {hours.Average(h => h.Value):F0} h";
        }

        private static List<Guid> SelectedIds() =>
            RhinoDoc.ActiveDoc?.Objects.GetSelectedObjects(false, false).Select(o => o.Id).ToList() ?? new List<Guid>();

        private static void Recolor()
        {
            // Falsecolor receives all buildings of the context, not just the selection.
            if (UmiContext.Current != null) Falsecoloring.Falsecolor(UmiContext.Current.Buildings.All);
        }

        private static Control Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            row.Controls.AddRange(controls);
            return row;
        }
    }
}
