/*
 * Builds the Mobility tab in code as a top-down stack of rows: profile label, command buttons,
 * walk/bike choice, colour range with a scale bar, and two score bars. The buttons and the network
 * checkbox run Rhino commands by script. Switching to bikeability sets the plug-in's flag and
 * recolors, and leaving either range box recolors too. UpdateQuickResults averages the stored
 * scores of the selected objects; it runs once at construction and does not follow the selection
 * itself, so it has to be called again when the selection or the results change.
 */
using System.Drawing;
using System.Windows.Forms;
using Rhino;
using Umi.Mobility.Properties;
using Umi.RhinoServices.Context;

namespace Umi.Mobility
{
    /// <summary>
    /// The Mobility tab: runs the commands, picks the score that colours buildings and its range,
    /// and shows the mean scores of the selected buildings.
    /// </summary>
    public class MobilityWFC : UserControl
    {
        internal readonly Label labelProfileName = new Label { AutoSize = true, Text = "Amenities Profile:" };
        /// <summary>
        /// The range boxes accept digits only through their mask and start at 0 and 100.
        /// </summary>
        internal readonly MaskedTextBox maskedTextBoxMin = new MaskedTextBox { Mask = "000", Text = "0", Width = 30 };
        internal readonly MaskedTextBox maskedTextBoxMax = new MaskedTextBox { Mask = "000", Text = "100", Width = 30 };
        private readonly RadioButton radioButtonWalk = new RadioButton { Image = Resources.walker, Text = "Walkability", TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true, Checked = true };
        private readonly RadioButton radioButtonBike = new RadioButton { Image = Resources.bike, Text = "Bikeability", TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true };
        private readonly Label labelWalk = new Label { AutoSize = true };
        private readonly Label labelBike = new Label { AutoSize = true };
        /// <summary>
        /// Maximum 100 matches the 0–100 scale the labels show.
        /// </summary>
        private readonly ProgressBarEx progressBarWalk = new ProgressBarEx { Maximum = 100, ForeColor = Color.Green, BackColor = Color.Yellow };
        private readonly ProgressBarEx progressBarBike = new ProgressBarEx { Maximum = 100, ForeColor = Color.Green, BackColor = Color.Yellow };

        public MobilityWFC()
        {
            var buttonSimulate = new Button { Image = Resources.simulate_mobility, Text = "Simulate", TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true };
            buttonSimulate.Click += (s, e) => RhinoApp.RunScript("UmiSimulateMobility", true);
            var buttonReport = new Button { Text = "Report", AutoSize = true };
            buttonReport.Click += (s, e) => RhinoApp.RunScript("UmiShowMobilityReport", true);
            var checkBoxNetwork = new CheckBox { Text = "Show network", AutoSize = true };
            checkBoxNetwork.CheckedChanged += (s, e) => RhinoApp.RunScript(checkBoxNetwork.Checked ? "UmiShowMobilityNetwork" : "UmiHideMobilityNetwork", true);
            // Only the bike button is watched: the two radio buttons share a row and so are
            // exclusive, its Checked state alone says which score is active, and handling one
            // event per switch avoids recoloring twice.
            radioButtonBike.CheckedChanged += (s, e) => { MobilityPlugIn.Instance.BikeabilitiesActive = radioButtonBike.Checked; Recolor(); };
            // The range is applied when a box loses focus, not on every keystroke.
            maskedTextBoxMin.LostFocus += (s, e) => Recolor();
            maskedTextBoxMax.LostFocus += (s, e) => Recolor();

            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            layout.Controls.AddRange(new Control[]
            {
                labelProfileName,
                Row(buttonSimulate, buttonReport, checkBoxNetwork),
                Row(radioButtonWalk, radioButtonBike),
                Row(maskedTextBoxMin, new ColorScaleBar { Width = 120, Height = 20 }, maskedTextBoxMax),
                Row(new PictureBox { Image = Resources.walklogo, SizeMode = PictureBoxSizeMode.AutoSize }, progressBarWalk, labelWalk),
                Row(new PictureBox { Image = Resources.bikelogo, SizeMode = PictureBoxSizeMode.AutoSize }, progressBarBike, labelBike),
            });
            Controls.Add(layout);
            // Fills the score rows at once, so they show values or "-" before any later refresh.
            UpdateQuickResults();
        }

        /// <summary>
        /// Shows the mean scores of the selected buildings that have results; none gives "-".
        /// </summary>
        public void UpdateQuickResults()
        {
            // With no plug-in instance or no results, every object maps to null and is filtered
            // out below.
            var results = MobilityPlugIn.Instance?.Results;
            // With no active document an empty sequence is used; the two false arguments leave
            // lights and grips out of the selection.
            var selected = (RhinoDoc.ActiveDoc?.Objects.GetSelectedObjects(false, false) ?? Enumerable.Empty<Rhino.DocObjects.RhinoObject>())
                .Select(o => results != null && results.TryGetValue(o.Id, out var r) ? r : null)
                .Where(r => r != null)
                .ToArray();
            Show(labelWalk, progressBarWalk, "Walkability", selected.Average(r => r.Walkability));
            Show(labelBike, progressBarBike, "Bikeability", selected.Average(r => r.Bikeability));
        }

        private static void Show(Label label, ProgressBarEx bar, string name, double? score)
        {
            // The score is truncated, not rounded: 72.9 shows as "72/100" and sets the bar to 72,
            // while null shows "-" and empties the bar.
            label.Text = score.HasValue ? $"{name}: {(int)score}/100" : $"{name}: -";
            bar.Value = (int)(score ?? 0);
        }

        private static void Recolor()
        {
            // Without an open project there is nothing to recolor, so the plug-in is not called.
            if (UmiContext.Current != null) MobilityPlugIn.Instance.Recolor();
        }

        private static Control Row(params Control[] controls)
        {
            // Each row sizes itself to its controls and keeps them on one line.
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            row.Controls.AddRange(controls);
            return row;
        }
    }
}
