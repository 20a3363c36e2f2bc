/*
 * Rhino panel that runs an embodied energy and carbon simulation on Umi buildings and shows its
 * results. The run button validates the visible or selected buildings, passes the valid ones to
 * Simulation.Simulate with a progress callback, and on success false-colors every visible
 * building. The false-color, CSV export and quick-result paths all read per-building results from
 * EmbodiedUmiPlugIn.Instance.Results, keyed by the object Id string. They also all read the same
 * controls: the energy/carbon radio pair, the result-type and normalization combo boxes, the year
 * box and the lockable min/max bounds. Button captions double as state: the Update* methods
 * rewrite them from the current selection, and the click handlers compare those exact strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EmbodiedUmi.Extensions;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Validation;
using Umi.RhinoServices.Validation.Rules;

namespace EmbodiedUmi
{
    /// <summary>
    /// User control holding the simulation, false-color and export controls. It has no state of its
    /// own beyond its child controls, so every action reads its settings from the controls at the
    /// moment it runs.
    /// </summary>
    public class EmbodiedCalWFC : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSim;
        private System.Windows.Forms.Label labelRes;
        private System.Windows.Forms.Label labelHundred;
        private System.Windows.Forms.Label labelZero;
        /// <summary>
        /// Progress of the simulation run: it is reset to zero before validation and advanced by
        /// barUpDate each time the simulation invokes the callback.
        /// </summary>
        public ProgressBarEx progressBarSim;
        public System.Windows.Forms.Button buttonSimAll;
        /// <summary>
        /// The carbon half of the metric pair. Code checks radioButtonEne first, so when neither is
        /// checked most paths leave the metric string empty or report "(no result)".
        /// </summary>
        public System.Windows.Forms.RadioButton radioButtonCar;
        public System.Windows.Forms.RadioButton radioButtonEne;
        private System.Windows.Forms.Panel panelMetric;
        public ColorScaleBar colorBar;
        public System.Windows.Forms.Label labelUnit;
        public System.Windows.Forms.Label labelSelId;
        public System.Windows.Forms.Label labelSelNum;
        /// <summary>
        /// Normalization choice. Its Text is compared against the literals "TotalValue" and
        /// "Normalized (m2)" throughout, so the item strings set in InitializeComponent must match
        /// them exactly.
        /// </summary>
        public System.Windows.Forms.ComboBox comboBoxResNorm;
        private System.Windows.Forms.Label labelNorm;
        private System.Windows.Forms.Label labelYear;
        /// <summary>
        /// Result scope, compared against "Building" and "Facade&amp;Glazing"; any other text
        /// yields no value.
        /// </summary>
        public System.Windows.Forms.ComboBox comboBoxResType;
        private System.Windows.Forms.Label labelType;
        /// <summary>
        /// Year index used as the time step into each result series; a blank or unparsable entry
        /// becomes 0 through int.TryParse.
        /// </summary>
        public System.Windows.Forms.MaskedTextBox maskedTextBoxYear;
        public System.Windows.Forms.Button buttonColAll;
        public System.Windows.Forms.Button buttonExpAll;
        private System.Windows.Forms.Panel panelYear;
        /// <summary>
        /// Upper bound of the color range. When checkBoxMax is checked the box is read-only and its
        /// value is passed to the coloring; otherwise it only displays the maximum returned after
        /// coloring.
        /// </summary>
        public System.Windows.Forms.MaskedTextBox maskedTextBoxMax;
        public System.Windows.Forms.MaskedTextBox maskedTextBoxMin;
        /// <summary>
        /// Lock toggles: checked means the neighbouring bound is fixed by the user rather than
        /// taken from the data.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxMax;
        private System.Windows.Forms.CheckBox checkBoxMin;
        public System.Windows.Forms.Button buttonLinkS;
        public System.Windows.Forms.Button buttonLinkF;
        private System.Windows.Forms.ToolTip toolTipLC;
        private System.Windows.Forms.Label labelEne;
        private System.Windows.Forms.Label labelCar;

        /// <summary>
        /// Sets the progress range to 0..5 after the designer code so barUpDate can count up to
        /// five steps; double buffering reduces flicker on redraw.
        /// </summary>
        public EmbodiedCalWFC()
        {
            InitializeComponent();

            this.DoubleBuffered = true;
            this.progressBarSim.Minimum = 0;
            this.progressBarSim.Maximum = 5;
        }

        #region thread-safe UI update helpers
        /// <summary>
        /// Each E* property below wraps one control property. The getter reads the control
        /// directly, while the setter runs the assignment through Invoke on the UI thread. If the
        /// control has no window handle yet, it defers the assignment to HandleCreated with the
        /// value captured at the time of the set. This lets the refresh methods be called from any
        /// thread without touching a control from the wrong one.
        /// </summary>
        internal string EResultOfSelected
        {
            get => labelSelNum.Text;
            private set
            {
                void update(string newText) { labelSelNum.Text = newText; }

                if (labelSelNum.IsHandleCreated) { labelSelNum.Invoke((Action<string>)update, value); }
                else { labelSelNum.HandleCreated += (s, e) => labelSelNum.Invoke((Action<string>)update, value); }
            }
        }
        internal string EIdOfSelected
        {
            get => labelSelId.Text;
            private set
            {
                void update(string newText) { labelSelId.Text = newText; }

                if (labelSelId.IsHandleCreated) { labelSelId.Invoke((Action<string>)update, value); }
                else { labelSelId.HandleCreated += (s, e) => labelSelId.Invoke((Action<string>)update, value); }
            }
        }
        /// <summary>
        /// Text of the lower-bound box; false-coloring writes the rounded minimum here after every
        /// run.
        /// </summary>
        internal string EResultMin
        {
            get => maskedTextBoxMin.Text;
            private set
            {
                void update(string newText) { maskedTextBoxMin.Text = newText; }

                if (maskedTextBoxMin.IsHandleCreated) { maskedTextBoxMin.Invoke((Action<string>)update, value); }
                else { maskedTextBoxMin.HandleCreated += (s, e) => maskedTextBoxMin.Invoke((Action<string>)update, value); }
            }
        }
        internal string EResultMax
        {
            get => maskedTextBoxMax.Text;
            private set
            {
                void update(string newText) { maskedTextBoxMax.Text = newText; }

                if (maskedTextBoxMax.IsHandleCreated) { maskedTextBoxMax.Invoke((Action<string>)update, value); }
                else { maskedTextBoxMax.HandleCreated += (s, e) => maskedTextBoxMax.Invoke((Action<string>)update, value); }
            }
        }
        internal string EResultUnit
        {
            get => labelUnit.Text;
            private set
            {
                void update(string newText) { labelUnit.Text = newText; }

                if (labelUnit.IsHandleCreated) { labelUnit.Invoke((Action<string>)update, value); }
                else { labelUnit.HandleCreated += (s, e) => labelUnit.Invoke((Action<string>)update, value); }
            }
        }
        /// <summary>
        /// The caption read back here is what buttonSimAll_Click matches on, so the texts set in
        /// UpdateButtonSim must stay identical to the ones it compares.
        /// </summary>
        internal string EButtonSimText
        {
            get => buttonSimAll.Text;
            private set
            {
                void update(string newText) { buttonSimAll.Text = newText; }

                if (buttonSimAll.IsHandleCreated) { buttonSimAll.Invoke((Action<string>)update, value); }
                else { buttonSimAll.HandleCreated += (s, e) => buttonSimAll.Invoke((Action<string>)update, value); }
            }
        }
        internal Color EButtonSimCol
        {
            get => buttonSimAll.BackColor;
            private set
            {
                void update(Color newColor) { buttonSimAll.BackColor = newColor; }

                if (buttonSimAll.IsHandleCreated) { buttonSimAll.Invoke((Action<Color>)update, value); }
                else { buttonSimAll.HandleCreated += (s, e) => buttonSimAll.Invoke((Action<Color>)update, value); }
            }
        }
        internal string EButtonColText
        {
            get => buttonColAll.Text;
            private set
            {
                void update(string newText) { buttonColAll.Text = newText; }

                if (buttonColAll.IsHandleCreated) { buttonColAll.Invoke((Action<string>)update, value); }
                else { buttonColAll.HandleCreated += (s, e) => buttonColAll.Invoke((Action<string>)update, value); }
            }
        }
        internal Color EButtonColCol
        {
            get => buttonColAll.BackColor;
            private set
            {
                void update(Color newColor) { buttonColAll.BackColor = newColor; }

                if (buttonColAll.IsHandleCreated) { buttonColAll.Invoke((Action<Color>)update, value); }
                else { buttonColAll.HandleCreated += (s, e) => buttonColAll.Invoke((Action<Color>)update, value); }
            }
        }
        internal string EButtonExpText
        {
            get => buttonExpAll.Text;
            private set
            {
                void update(string newText) { buttonExpAll.Text = newText; }

                if (buttonExpAll.IsHandleCreated) { buttonExpAll.Invoke((Action<string>)update, value); }
                else { buttonExpAll.HandleCreated += (s, e) => buttonExpAll.Invoke((Action<string>)update, value); }
            }
        }
        internal Color EButtonExpCol
        {
            get => buttonExpAll.BackColor;
            private set
            {
                void update(Color newColor) { buttonExpAll.BackColor = newColor; }

                if (buttonExpAll.IsHandleCreated) { buttonExpAll.Invoke((Action<Color>)update, value); }
                else { buttonExpAll.HandleCreated += (s, e) => buttonExpAll.Invoke((Action<Color>)update, value); }
            }
        }
        #endregion

        #region update button states
        /// <summary>
        /// Switches the run button between whole-model and selection mode. An empty selection gives
        /// "Run All" on a light background, and any brep or extrusion selected gives "Run Selected"
        /// on a dark one. Errors are only written to the Rhino command line.
        /// </summary>
        internal void UpdateButtonSim()
        {
            try
            {
                var selected = GetAnySelectedGeomObjects(RhinoDoc.ActiveDoc).ToList();
                if (selected.Count == 0)
                {
                    this.EButtonSimText = "Run All";
                    this.EButtonSimCol  = System.Drawing.SystemColors.ControlLightLight;
                }
                else if (selected.Count > 0)
                {
                    this.EButtonSimText = "Run Selected";
                    this.EButtonSimCol  = System.Drawing.SystemColors.ControlDark;
                }
            }
            catch (Exception err) { RhinoApp.WriteLine("umi internal error: embodied energy selection update failed ({0})", err.Message); }
        }

        /// <summary>
        /// Same rule as UpdateButtonSim for the false-color button; its caption is later matched by
        /// buttonColAll_Click.
        /// </summary>
        internal void UpdateButtonCol()
        {
            try
            {
                var selected = GetAnySelectedGeomObjects(RhinoDoc.ActiveDoc).ToList();
                if (selected.Count == 0)
                {
                    this.EButtonColText = "Falsecolor All";
                    this.EButtonColCol  = System.Drawing.SystemColors.ControlLightLight;
                }
                else if (selected.Count > 0)
                {
                    this.EButtonColText = "Falsecolor Selected";
                    this.EButtonColCol  = System.Drawing.SystemColors.ControlDark;
                }
            }
            catch (Exception err) { RhinoApp.WriteLine("umi internal error: embodied energy selection update failed ({0})", err.Message); }
        }

        /// <summary>
        /// Same rule for the export button; buttonExpAll_Click dispatches on the exact caption set
        /// here.
        /// </summary>
        internal void UpdateButtonExp()
        {
            try
            {
                var selected = GetAnySelectedGeomObjects(RhinoDoc.ActiveDoc).ToList();
                if (selected.Count == 0)
                {
                    this.EButtonExpText = "Export All (CSV)";
                    this.EButtonExpCol  = System.Drawing.SystemColors.ControlLightLight;
                }
                else if (selected.Count > 0)
                {
                    this.EButtonExpText = "Export Selected (CSV)";
                    this.EButtonExpCol  = System.Drawing.SystemColors.ControlDark;
                }
            }
            catch (Exception err) { RhinoApp.WriteLine("umi internal error: embodied energy selection update failed ({0})", err.Message); }
        }

        /// <summary>
        /// Fills the big result label and the caption under it for the current selection. Zero
        /// objects show "(no selection)". One object shows its value at the chosen year, divided by
        /// 1 or by its floor area and rounded to two decimals. Several objects show the sum over
        /// all of them, but only when every selected object has results.
        /// </summary>
        internal void UpdateQuickResults()
        {
            try
            {
                var selected = GetAnySelectedGeomObjects(RhinoDoc.ActiveDoc).ToList();
                if (selected.Count == 0)
                {
                    this.EResultOfSelected = "(no selection)";
                    this.EIdOfSelected     = "(no selection)";
                }
                else if (selected.Count == 1)
                {
                    UmiObject build;
                    // Results is keyed by the Rhino object Id as a string, so a selected object
                    // that has not been simulated falls through to "(no data)".
                    if (EmbodiedUmiPlugIn.Instance.Results.TryGetValue(selected[0].Id.ToString(), out build))
                    {
                        int.TryParse(this.maskedTextBoxYear.Text, out int timeStep);
                        // normType is the divisor: 1 for totals, the first floor-area value for
                        // per-m2 output. For example, 120000 kWh over 1000 m2 gives 120 kWh/m2. A
                        // zero floor area divides as doubles and yields infinity or NaN, not an
                        // exception.
                        double normType = 0;
                        var metric      = "";
                        var metricgrey  = " (_" + build.Name + ")";

                        if (radioButtonEne.Checked)
                        {
                            if      (this.comboBoxResNorm.Text == "TotalValue")       { normType = 1;                                        metric = " kWh";    }
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)")  { normType = build.Data["SDL Lifecycle/Floor Area"].Data[0]; metric = " kWh/m2"; }
                            else { this.EResultOfSelected = "(no result)"; return; }
                        }
                        else if (radioButtonCar.Checked)
                        {
                            if      (this.comboBoxResNorm.Text == "TotalValue")       { normType = 1;                                        metric = " kgCO2";   }
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)")  { normType = build.Data["SDL Lifecycle/Floor Area"].Data[0]; metric = " kgCO2/m2"; }
                            else { this.EResultOfSelected = "(no result)"; return; }
                        }
                        else { this.EResultOfSelected = "(no result)"; return; }

                        double numResult = 0;
                        if (this.comboBoxResType.Text == "Facade&Glazing")
                        {
                            if (radioButtonEne.Checked)
                            {
                                // Facade and window values are each rounded to two decimals before
                                // adding. So 10.004 and 20.004 give 10.0 + 20.0 = 30.0, not the
                                // 30.01 that rounding the sum would give.
                                numResult  = Math.Round(build.Data["SDL/Facade Embodied Energy"].Data.ItemOrLast(timeStep) / normType, 2);
                                numResult += Math.Round(build.Data["SDL/Windows Embodied Energy"].Data.ItemOrLast(timeStep) / normType, 2);
                            }
                            else if (radioButtonCar.Checked)
                            {
                                numResult  = Math.Round(build.Data["SDL/Facade Embodied CO2"].Data.ItemOrLast(timeStep) / normType, 2);
                                numResult += Math.Round(build.Data["SDL/Windows Embodied CO2"].Data.ItemOrLast(timeStep) / normType, 2);
                            }
                            else { this.EResultOfSelected = "(no result)"; return; }
                        }
                        else if (this.comboBoxResType.Text == "Building")
                        {
                            if      (radioButtonEne.Checked) numResult = Math.Round(build.Data["SDL/Building Embodied Energy"].Data.ItemOrLast(timeStep) / normType, 2);
                            else if (radioButtonCar.Checked) numResult = Math.Round(build.Data["SDL/Building Embodied CO2"]   .Data.ItemOrLast(timeStep) / normType, 2);
                            else { this.EResultOfSelected = "(no result)"; return; }
                        }
                        else { this.EResultOfSelected = "(no result)"; return; }

                        // The number and the unit with the building name go to separate labels;
                        // the name is shown in the " (_name)" suffix.
                        var strNumResult  = numResult.ToString();
                        var strMetricGrey = metric + metricgrey;
                        this.EResultOfSelected = strNumResult;
                        this.EIdOfSelected     = strMetricGrey;
                    }
                    else
                    {
                        this.EResultOfSelected = "(no data)";
                        this.EIdOfSelected     = "(no data)";
                    }
                }
                else
                {
                    // Multi-selection path. The label is set to "(no data)" first so it is not
                    // left showing an older value if a later check returns early.
                    this.EResultOfSelected = "(no data)";

                    var results = EmbodiedUmiPlugIn.Instance.Results;
                    var anyData = false;
                    // anyData becomes true as soon as one selected object has no entry in Results,
                    // and the loop stops there. The sums below run only when it stays false, that
                    // is when all selected objects have results.
                    foreach (var s in selected)
                    {
                        if (results.TryGetValue(s.Id.ToString(), out _)) continue;
                        anyData = true;
                        break;
                    }

                    if (!anyData)
                    {
                        int.TryParse(maskedTextBoxYear.Text, out int timeStep);
                        double normType = 0;
                        string metric     = "";

                        // Every series is summed for all buildings before the metric is chosen, so
                        // switching metric needs no second pass. The floor-area sum is the divisor
                        // for per-m2 output, giving an area-weighted value rather than an average
                        // of per-building ratios.
                        double sumFloorArea = 0, sumFacadeEE = 0, sumWindowEE = 0, sumBuildingEE = 0;
                        double sumFacadeEC  = 0, sumWindowEC = 0, sumBuildingEC = 0;

                        foreach (var s in selected)
                        {
                            results.TryGetValue(s.Id.ToString(), out UmiObject build);
                            if (build == null) continue;
                            sumFloorArea  += build.Data["SDL Lifecycle/Floor Area"].Data[0];
                            sumFacadeEE   += build.Data["SDL/Facade Embodied Energy"]  .Data.ItemOrLast(timeStep);
                            sumWindowEE   += build.Data["SDL/Windows Embodied Energy"] .Data.ItemOrLast(timeStep);
                            sumBuildingEE += build.Data["SDL/Building Embodied Energy"].Data.ItemOrLast(timeStep);
                            sumFacadeEC   += build.Data["SDL/Facade Embodied CO2"]     .Data.ItemOrLast(timeStep);
                            sumWindowEC   += build.Data["SDL/Windows Embodied CO2"]    .Data.ItemOrLast(timeStep);
                            sumBuildingEC += build.Data["SDL/Building Embodied CO2"]   .Data.ItemOrLast(timeStep);
                        }

                        if (radioButtonEne.Checked)
                        {
                            if      (this.comboBoxResNorm.Text == "TotalValue")      { normType = 1;           metric = " kWh";    }
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)") { normType = sumFloorArea; metric = " kWh/m2"; }
                            else { this.EResultOfSelected = "(choose a normalization type)"; return; }
                        }
                        else if (radioButtonCar.Checked)
                        {
                            if      (this.comboBoxResNorm.Text == "TotalValue")      { normType = 1;           metric = " kgCO2eq"; }
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)") { normType = sumFloorArea; metric = " kgCO2/m2"; }
                            else { this.EResultOfSelected = "(choose a normalization type)"; return; }
                        }
                        else { this.EResultOfSelected = "(choose a metric type)"; return; }

                        // As in the single path, facade and window shares are rounded separately,
                        // here after dividing the summed totals.
                        double numResult = 0;
                        if (this.comboBoxResType.Text == "Facade&Glazing")
                        {
                            if      (radioButtonEne.Checked) { numResult  = Math.Round(sumFacadeEE / normType, 2); numResult += Math.Round(sumWindowEE / normType, 2); }
                            else if (radioButtonCar.Checked) { numResult  = Math.Round(sumFacadeEC / normType, 2); numResult += Math.Round(sumWindowEC / normType, 2); }
                        }
                        else if (this.comboBoxResType.Text == "Building")
                        {
                            if      (radioButtonEne.Checked) numResult = Math.Round(sumBuildingEE / normType, 2);
                            else if (radioButtonCar.Checked) numResult = Math.Round(sumBuildingEC / normType, 2);
                        }
                        else { this.EResultOfSelected = "(choose a visualization type)"; return; }

                        var strNumResult  = numResult.ToString();
                        var strMetricGrey = metric + " (_multiselect)";
                        this.EResultOfSelected = strNumResult;
                        this.EIdOfSelected     = strMetricGrey;
                    }
                    else
                    {
                        this.EResultOfSelected = "(no data)";
                        // Shown when at least one selected object lacks results; the total would
                        // otherwise silently omit it.
                        this.EIdOfSelected     = "(no data in 1+)";
                    }
                }
            }
            catch (Exception err) { RhinoApp.WriteLine("umi internal error: embodied energy selection update failed ({0})", err.Message); }
        }
        #endregion

        #region simulation
        /// <summary>
        /// Progress callback passed to Simulation.Simulate. It stops at Maximum (5), so extra calls
        /// leave the bar full instead of exceeding its range.
        /// </summary>
        private void barUpDate()
        {
            if (this.progressBarSim.Value < this.progressBarSim.Maximum) this.progressBarSim.Value++;
        }
        private void barClearUp()
        {
            this.progressBarSim.Value = 0;
        }

        /// <summary>
        /// The run scope comes from the button caption: all visible buildings, the selected ones,
        /// or an empty set for any other caption. Validation rejects buildings with no template or
        /// a non-positive floor count. It returns a success flag and the buildings that passed.
        /// Only those are simulated, in a context restricted to them, and a successful run is
        /// followed by EFalseColorAll so the new results appear at once.
        /// </summary>
        private void buttonSimAll_Click(object sender, EventArgs e)
        {
            IEnumerable<IUmiBuilding> buildings;
            if      (this.EButtonSimText == "Run All")      buildings = Umi.RhinoServices.Context.UmiContext.Current.Buildings.Visible;
            else if (this.EButtonSimText == "Run Selected") buildings = Umi.RhinoServices.Context.UmiContext.Current.Buildings.Selected(RhinoDoc.ActiveDoc);
            else                                            buildings = Enumerable.Empty<IUmiBuilding>();

            this.barClearUp();
            var validationResult  = Validator.CreateInteractive().Validate(buildings, new IBuildingValidationRule[] { new UnassignedTemplateValidationRule(), new NonPositiveFloorCountValidationRule() });
            var validationSuccess = validationResult.Item1;
            var validBuildings    = validationResult.Item2;

            if (validationSuccess)
            {
                var result = Simulation.Simulate(UmiContext.Current.WithOnlyBuildings(validBuildings.ToList()), this.barUpDate);
                if (result == Rhino.Commands.Result.Success)
                {
                    this.EFalseColorAll();
                }
            }
        }

        /// <summary>
        /// Dispatches on the caption set by UpdateButtonCol; any other caption does nothing.
        /// </summary>
        private void buttonColAll_Click(object sender, EventArgs e)
        {
            if      (this.EButtonColText == "Falsecolor All")      EFalseColorAll();
            else if (this.EButtonColText == "Falsecolor Selected") EFalseColorSel();
        }

        /// <summary>
        /// Two independent ifs; the captions are mutually exclusive, so at most one export runs.
        /// </summary>
        private void buttonExpAll_Click(object sender, EventArgs e)
        {
            if (this.EButtonExpText == "Export All (CSV)")      EExportCsvAll();
            if (this.EButtonExpText == "Export Selected (CSV)") EExportCsvSel();
        }

        /// <summary>
        /// Collects selected Brep and Extrusion objects only, skipping other geometry. A null
        /// document yields an empty sequence, and the result is copied into a list so callers can
        /// count and index it.
        /// </summary>
        private IEnumerable<RhinoObject> GetAnySelectedGeomObjects(RhinoDoc doc)
        {
            // collecting all breps and extrusion selected objects
            var selectedObjects = (doc?.Objects.GetSelectedObjects(false, false)
                                       .Where(o => o is BrepObject || o is ExtrusionObject)
                                   ?? Enumerable.Empty<RhinoObject>()) ?? Enumerable.Empty<RhinoObject>();
            var sel = new List<RhinoObject>();
            foreach (RhinoObject obj in selectedObjects) { sel.Add(obj); }

            return sel;
        }
        #endregion

        #region falsecolor / export
        /// <summary>
        /// False-colors only the selected Umi buildings. It clears earlier coloring and creates an
        /// EBuildingColorResult for each selected building that has results, counting them. It then
        /// calls EColorResults with the current metric, scope, normalization and year, and finally
        /// shows the resulting range and unit. All failures are caught and written to the command
        /// line.
        /// </summary>
        public void EFalseColorSel()
        {
            RhinoApp.WriteLine("Please wait while results are falsecolored.");
            try
            {
                var visManager = new EVisualizationManager();
                visManager.ClearResults();
                var buildings = RhinoDoc.ActiveDoc.GetSelectedBuildings(UmiContext.Current.Buildings.Visible);
                if (buildings.Any())
                {
                    var count = 0;
                    foreach (var building in buildings)
                    {
                        if (EmbodiedUmiPlugIn.Instance.Results.ContainsKey(building.Id.ToString()))
                        {
                            EBuildingColorResult t = new EBuildingColorResult(building);
                            count++;
                        }
                    }
                    if (count == 0) { RhinoApp.WriteLine("None of the selected objects contained results."); }

                    var metric = "";
                    if (radioButtonEne.Checked)      { metric = "E Energy (kWh)"; }
                    else if (radioButtonCar.Checked) { metric = "E Carbon (kgCO2)"; }

                    int   .TryParse(maskedTextBoxYear.Text, out int timeStep);
                    // The min box is parsed into maxInterest and the max box into minInterest.
                    // differenceMin is therefore max box minus min box, and any lock requires it
                    // to be positive. For example, min 100 and max 500 give 400 and pass, while
                    // equal values stop the coloring.
                    double.TryParse(maskedTextBoxMin .Text, out double maxInterest);
                    double.TryParse(maskedTextBoxMax .Text, out double minInterest);
                    if (checkBoxMin.Checked || checkBoxMax.Checked)
                    {
                        var differenceMin = minInterest - maxInterest;
                        if (differenceMin <= 0) { RhinoApp.WriteLine("The selected max/min values are impossible."); return; }
                    }

                    // An unlocked bound is passed as -1 while a locked one passes the typed value,
                    // so each bound can be fixed independently of the other.
                    if      (checkBoxMin.Checked  && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, minInterest);
                    else if (checkBoxMin.Checked  && !checkBoxMax.Checked) visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, -1);
                    else if (!checkBoxMin.Checked && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, minInterest);
                    else visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, -1);

                    // The range actually used is written back rounded to whole numbers, so
                    // unlocked boxes always show the data range of the last coloring.
                    this.EResultMin = Math.Round(visManager.GetMinValue(), 0).ToString(); 
                    this.EResultMax = Math.Round(visManager.GetMaxValue(), 0).ToString();
                    // The unit label changes only for the two known normalization texts; otherwise
                    // it keeps its previous value.
                    if (radioButtonEne.Checked)
                    {
                        if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kWh";
                        else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kWh/m2";
                    }
                    else if (radioButtonCar.Checked)
                    {
                        if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kgCO2";
                        else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kgCO2/m2";
                    }
                    RhinoApp.WriteLine("Falsecolor complete.");
                }
                else { RhinoApp.WriteLine("No geometry was available for falsecoloring."); }
            }
            catch (Exception err) { RhinoApp.WriteLine("Falsecolor failed: {0}", err.Message); }
        }

        /// <summary>
        /// Same sequence as EFalseColorSel but over all visible buildings; also called right after
        /// a successful simulation.
        /// </summary>
        public void EFalseColorAll()
        {
            RhinoApp.WriteLine("Please wait while results are falsecolored.");
            try
            {
                var visManager = new EVisualizationManager();
                visManager.ClearResults();
                var buildings = UmiContext.Current.Buildings.Visible;
                if (buildings.Any())
                {
                    var count = 0;
                    foreach (var building in buildings)
                    {
                        if (EmbodiedUmiPlugIn.Instance.Results.ContainsKey(building.Id.ToString()))
                        {
                            EBuildingColorResult t = new EBuildingColorResult(building);
                            count++;
                        }
                    }
                    if (count == 0) { RhinoApp.WriteLine("None of the selected objects contained results."); }

                    var metric = "";
                    if (radioButtonEne.Checked)      { metric = "E Energy (kWh)"; }
                    else if (radioButtonCar.Checked) { metric = "E Carbon (kgCO2)"; }

                    int   .TryParse(maskedTextBoxYear.Text, out int timeStep);
                    double.TryParse(maskedTextBoxMin .Text, out double maxInterest);
                    double.TryParse(maskedTextBoxMax .Text, out double minInterest);
                    if (checkBoxMin.Checked || checkBoxMax.Checked)
                    {
                        var differenceMin = minInterest - maxInterest;
                        if (differenceMin <= 0) { RhinoApp.WriteLine("The selected max/min values are impossible."); return; }
                    }
                    if      (checkBoxMin.Checked  && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, minInterest);
                    else if (checkBoxMin.Checked  && !checkBoxMax.Checked) visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, -1);
                    else if (!checkBoxMin.Checked && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, minInterest);
                    else visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, -1);

                    this.EResultMin = Math.Round(visManager.GetMinValue(), 0).ToString(); 
                    this.EResultMax = Math.Round(visManager.GetMaxValue(), 0).ToString();
                    if (radioButtonEne.Checked)
                    {
                        if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kWh";
                        else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kWh/m2";
                    }
                    else if (radioButtonCar.Checked)
                    {
                        if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kgCO2";
                        else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kgCO2/m2";
                    }
                    RhinoApp.WriteLine("Falsecolor complete.");
                }
                else { RhinoApp.WriteLine("No geometry was available for falsecoloring."); }
            }
            catch (Exception err) { RhinoApp.WriteLine("Falsecolor failed: {0}", err.Message); }
        }

        /// <summary>
        /// Re-runs the coloring with the current settings after a control changes. Unlike the two
        /// methods above it neither clears previous results nor creates EBuildingColorResult
        /// objects, so it only re-applies metric, scope, normalization, year and bounds.
        /// </summary>
        public void EFalseColorFal()
        {
            try
            {
                var visManager = new EVisualizationManager();
                var metric     = "";
                if      (radioButtonEne.Checked) { metric = "E Energy (kWh)"; }
                else if (radioButtonCar.Checked) { metric = "E Carbon (kgCO2)"; }

                int   .TryParse(maskedTextBoxYear.Text, out int timeStep);
                double.TryParse(maskedTextBoxMin .Text, out double maxInterest);
                double.TryParse(maskedTextBoxMax .Text, out double minInterest);
                if (checkBoxMin.Checked || checkBoxMax.Checked)
                {
                    var differenceMin = minInterest - maxInterest;
                    if (differenceMin <= 0) { RhinoApp.WriteLine("The selected max/min values are impossible."); return; }
                }
                if      (checkBoxMin.Checked  && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, minInterest);
                else if (checkBoxMin.Checked  && !checkBoxMax.Checked) visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, maxInterest, -1);
                else if (!checkBoxMin.Checked && checkBoxMax.Checked)  visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, minInterest);
                else visManager.EColorResults(metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text, timeStep, -1, -1);

                this.EResultMin = Math.Round(visManager.GetMinValue(), 0).ToString(); 
                this.EResultMax = Math.Round(visManager.GetMaxValue(), 0).ToString(); 
                if (radioButtonEne.Checked)
                {
                    if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kWh";
                    else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kWh/m2";
                }
                else if (radioButtonCar.Checked)
                {
                    if      (this.comboBoxResNorm.Text == "TotalValue")      this.EResultUnit = "kgCO2";
                    else if (this.comboBoxResNorm.Text == "Normalized (m2)") this.EResultUnit = "kgCO2/m2";
                }
                RhinoApp.WriteLine("Falsecolor complete.");
            }
            catch (Exception err) { RhinoApp.WriteLine("Falsecolor failed: {0}", err.Message); }
        }

        /// <summary>
        /// Writes one CSV row per visible building with results to EResults.csv on the desktop,
        /// replacing any existing file. The first row holds a comment marker, the metric, the
        /// result type and the normalization. Each data row holds the name (or "UNNAMED") followed
        /// by one value per time step.
        /// </summary>
        public void EExportCsvAll()
        {
            RhinoApp.WriteLine("Please wait while results are exported.");
            try
            {
                var buildings = UmiContext.Current.Buildings.Visible;
                if (buildings.Any())
                {
                    var separator     = ",";
                    var stringBuilder = new StringBuilder();

                    var metric = "";
                    if      (radioButtonEne.Checked) metric = "E Energy (kWh)";
                    else if (radioButtonCar.Checked) metric = "E Carbon (kgCO2)";

                    var values = new[] { "# Building results file.", metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text };
                    stringBuilder.AppendLine(string.Join(separator, values));

                    foreach (var building in buildings)
                    {
                        if (EmbodiedUmiPlugIn.Instance.Results.ContainsKey(building.Id.ToString()))
                        {
                            var exportData = new EBuildingColorResult(building);
                            // The fixed 101-slot row gives one name column plus up to 100 values.
                            // Unfilled slots are null, which string.Join writes as empty fields. A
                            // series longer than 100 indexes past the array and ends in the catch
                            // with "Export failed".
                            var line = new string[101];
                            if (exportData.Name != "") line[0] = exportData.Name;
                            else line[0] = "UNNAMED";

                            // Stays 0 for an unknown normalization text, and double division by 0
                            // then writes infinity or NaN values.
                            double selNormType = 0;

                            if      (this.comboBoxResNorm.Text == "TotalValue")      selNormType = 1;
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)") selNormType = exportData.FloorArea;

                            // The loop length comes from the building carbon series, and the same
                            // index is used for the facade, window and energy series.
                            for (int i = 0; i < exportData.ECBuildingRes.Data.Count; i++)
                            {
                                if (this.comboBoxResType.Text == "Facade&Glazing") 
                                {
                                    // Facade and window values are added unrounded here, unlike
                                    // the quick-result display.
                                    var faceNorm = exportData.EEFacadeRes.Data[i] / selNormType; 
                                    var faceCarb = exportData.ECFacadeRes.Data[i] / selNormType;
                                    faceNorm = faceNorm + (exportData.EEWindowRes.Data[i] / selNormType);
                                    faceCarb = faceCarb + (exportData.ECWindowRes.Data[i] / selNormType);
                                    if      (radioButtonEne.Checked) line[i + 1] = faceNorm.ToString();
                                    else if (radioButtonCar.Checked) line[i + 1] = faceCarb.ToString();
                                }
                                if (this.comboBoxResType.Text == "Building") 
                                {
                                    var buildNorm = exportData.EEBuildingRes.Data[i] / selNormType; 
                                    var buildCarb = exportData.ECBuildingRes.Data[i] / selNormType;
                                    if      (radioButtonEne.Checked) line[i + 1] = buildNorm.ToString();
                                    else if (radioButtonCar.Checked) line[i + 1] = buildCarb.ToString();
                                }
                            }
                            stringBuilder.AppendLine(string.Join(separator, line));
                        }
                    }
                    var outPut   = stringBuilder.ToString();
                    var path     = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EResults.csv");
                    File.WriteAllText(path, outPut);
                    RhinoApp.WriteLine("Export complete.");
                }
                else { RhinoApp.WriteLine("No geometry was available for export."); }
            }
            catch (Exception err) { RhinoApp.WriteLine("Export failed: {0}", err.Message); }
        }

        /// <summary>
        /// Same export as EExportCsvAll restricted to the selected buildings; it writes to the same
        /// desktop file name, so one export replaces the other.
        /// </summary>
        public void EExportCsvSel()
        {
            RhinoApp.WriteLine("Please wait while results are exported.");
            try
            {
                var buildings = RhinoDoc.ActiveDoc.GetSelectedBuildings(UmiContext.Current.Buildings.Visible);
                if (buildings.Any())
                {
                    var separator     = ",";
                    var stringBuilder = new StringBuilder();

                    var metric = "";
                    if      (radioButtonEne.Checked) metric = "E Energy (kWh)";
                    else if (radioButtonCar.Checked) metric = "E Carbon (kgCO2)";

                    var values = new[] { "# Building results file.", metric, this.comboBoxResType.Text, this.comboBoxResNorm.Text };
                    stringBuilder.AppendLine(string.Join(separator, values));

                    foreach (var building in buildings)
                    {
                        if (EmbodiedUmiPlugIn.Instance.Results.ContainsKey(building.Id.ToString()))
                        {
                            var exportData = new EBuildingColorResult(building);
                            var line = new string[101];
                            if (exportData.Name != "") line[0] = exportData.Name;
                            else line[0] = "UNNAMED";

                            double selNormType = 0;

                            if      (this.comboBoxResNorm.Text == "TotalValue")      selNormType = 1;
                            else if (this.comboBoxResNorm.Text == "Normalized (m2)") selNormType = exportData.FloorArea;

                            for (int i = 0; i < exportData.ECBuildingRes.Data.Count; i++)
                            {
                                if (this.comboBoxResType.Text == "Facade&Glazing") 
                                {
                                    var faceNorm = exportData.EEFacadeRes.Data[i] / selNormType; 
                                    var faceCarb = exportData.ECFacadeRes.Data[i] / selNormType;
                                    faceNorm = faceNorm + (exportData.EEWindowRes.Data[i] / selNormType);
                                    faceCarb = faceCarb + (exportData.ECWindowRes.Data[i] / selNormType);
                                    if      (radioButtonEne.Checked) line[i + 1] = faceNorm.ToString();
                                    else if (radioButtonCar.Checked) line[i + 1] = faceCarb.ToString();
                                }
                                if (this.comboBoxResType.Text == "Building") 
                                {
                                    var buildNorm = exportData.EEBuildingRes.Data[i] / selNormType; 
                                    var buildCarb = exportData.ECBuildingRes.Data[i] / selNormType;
                                    if      (radioButtonEne.Checked) line[i + 1] = buildNorm.ToString();
                                    else if (radioButtonCar.Checked) line[i + 1] = buildCarb.ToString();
                                }
                            }
                            stringBuilder.AppendLine(string.Join(separator, line));
                        }
                    }
                    var outPut   = stringBuilder.ToString();
                    var path     = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EResults.csv");
                    File.WriteAllText(path, outPut);
                    RhinoApp.WriteLine("Export complete.");
                }
                else { RhinoApp.WriteLine("No geometry was available for export."); }
            }
            catch (Exception err) { RhinoApp.WriteLine("Export failed: {0}", err.Message); }
        }
        #endregion

        /// <summary>
        /// Swallowing keystrokes keeps the combo text equal to one of its items, which the string
        /// comparisons elsewhere depend on.
        /// </summary>
        private void comboBoxResType_KeyDown(object sender, KeyEventArgs e) { e.SuppressKeyPress = true; }

        private void comboBoxResNorm_KeyDown(object sender, KeyEventArgs e) { e.SuppressKeyPress = true; }

        /// <summary>
        /// Both radio buttons raise CheckedChanged on a switch, so only the newly checked one
        /// recolors. Both bounds are unlocked first so the new metric's range comes from the data
        /// instead of the old metric's numbers.
        /// </summary>
        private void radioButtonEne_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxMin.Checked = false;
            this.checkBoxMax.Checked = false;
            if (radioButtonEne.Checked) EFalseColorFal();

            this.UpdateQuickResults();
        }

        private void radioButtonCar_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxMin.Checked = false;
            this.checkBoxMax.Checked = false;
            if (radioButtonCar.Checked) EFalseColorFal();

            this.UpdateQuickResults();
        }

        /// <summary>
        /// Any change of scope, normalization or year recolors and refreshes the quick result so
        /// the display matches the controls.
        /// </summary>
        private void comboBoxResType_SelectedIndexChanged(object sender, EventArgs e)
        {
            EFalseColorFal();
            this.UpdateQuickResults();
        }

        private void comboBoxResNorm_SelectedIndexChanged(object sender, EventArgs e)
        {
            EFalseColorFal();
            this.UpdateQuickResults();
        }

        private void maskedTextBoxYear_LostFocus(object sender, EventArgs e)
        {
            EFalseColorFal();
            this.UpdateQuickResults();
        }

        private void maskedTextBoxMax_LostFocus(object sender, EventArgs e)
        {
        }

        private void maskedTextBoxMin_LostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A checked lock greys the box and makes it read-only so the fixed bound cannot be edited;
        /// unchecking restores an editable light box and the open-lock image.
        /// </summary>
        private void checkBoxMin_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxMin.Checked == true) 
            {
                maskedTextBoxMin.BackColor = SystemColors.ControlDark;
                maskedTextBoxMin.ReadOnly = true;
                checkBoxMin.Image = Properties.Resources.LOCKs;
            }
            if (checkBoxMin.Checked == false) 
            {
                maskedTextBoxMin.BackColor = SystemColors.ControlLightLight;
                maskedTextBoxMin.ReadOnly = false;
                checkBoxMin.Image = Properties.Resources.LOCKs1;
            }
        }

        private void checkBoxMax_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxMax.Checked == true) 
            {
                maskedTextBoxMax.BackColor = SystemColors.ControlDark;
                maskedTextBoxMax.ReadOnly = true;
                checkBoxMax.Image = Properties.Resources.LOCKs;
            }
            if (checkBoxMax.Checked == false) 
            {
                maskedTextBoxMax.BackColor = SystemColors.ControlLightLight;
                maskedTextBoxMax.ReadOnly = false;
                checkBoxMax.Image = Properties.Resources.LOCKs1;
            }
        }

        /// <summary>
        /// Opens the help page in the default browser through shell execution; buttonLinkF below
        /// opens the same page.
        /// </summary>
        private void buttonLinkS_Click(object sender, EventArgs e) { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://docs.example/en/latest/docs/life-cycle-simulation-visualization.html") { UseShellExecute = true }); }

        private void buttonLinkF_Click(object sender, EventArgs e) { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://docs.example/en/latest/docs/life-cycle-simulation-visualization.html") { UseShellExecute = true }); }

        /// <summary>
        /// Standard designer disposal of the component container, which owns the tooltip, before
        /// the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It sets the defaults that the logic relies on: energy metric checked,
        /// "Building" scope, "Normalized (m2)" normalization and year 50. The year mask accepts up
        /// to three digits and each bound mask up to nine, with a blank prompt character. It also
        /// wires every event handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelSim = new System.Windows.Forms.Label();
            this.labelRes = new System.Windows.Forms.Label();
            this.labelHundred = new System.Windows.Forms.Label();
            this.labelZero = new System.Windows.Forms.Label();
            this.buttonSimAll = new System.Windows.Forms.Button();
            this.panelMetric = new System.Windows.Forms.Panel();
            this.radioButtonEne = new System.Windows.Forms.RadioButton();
            this.radioButtonCar = new System.Windows.Forms.RadioButton();
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelSelNum = new System.Windows.Forms.Label();
            this.labelSelId = new System.Windows.Forms.Label();
            this.comboBoxResNorm = new System.Windows.Forms.ComboBox();
            this.labelNorm = new System.Windows.Forms.Label();
            this.labelYear = new System.Windows.Forms.Label();
            this.comboBoxResType = new System.Windows.Forms.ComboBox();
            this.labelType = new System.Windows.Forms.Label();
            this.maskedTextBoxYear = new System.Windows.Forms.MaskedTextBox();
            this.buttonColAll = new System.Windows.Forms.Button();
            this.buttonExpAll = new System.Windows.Forms.Button();
            this.panelYear = new System.Windows.Forms.Panel();
            this.maskedTextBoxMax = new System.Windows.Forms.MaskedTextBox();
            this.maskedTextBoxMin = new System.Windows.Forms.MaskedTextBox();
            this.toolTipLC = new System.Windows.Forms.ToolTip(this.components);
            this.buttonLinkF = new System.Windows.Forms.Button();
            this.buttonLinkS = new System.Windows.Forms.Button();
            this.labelEne = new System.Windows.Forms.Label();
            this.labelCar = new System.Windows.Forms.Label();
            this.checkBoxMin = new System.Windows.Forms.CheckBox();
            this.checkBoxMax = new System.Windows.Forms.CheckBox();
            this.colorBar = new ColorScaleBar();
            this.progressBarSim = new ProgressBarEx();
            this.panelMetric.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSim
            // 
            this.labelSim.AutoSize = true;
            this.labelSim.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSim.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelSim.Location = new System.Drawing.Point(0, 4);
            this.labelSim.Name = "labelSim";
            this.labelSim.Size = new System.Drawing.Size(55, 13);
            this.labelSim.TabIndex = 0;
            this.labelSim.Text = "Simulation";
            // 
            // labelRes
            // 
            this.labelRes.AutoSize = true;
            this.labelRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRes.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelRes.Location = new System.Drawing.Point(0, 108);
            this.labelRes.Name = "labelRes";
            this.labelRes.Size = new System.Drawing.Size(42, 13);
            this.labelRes.TabIndex = 3;
            this.labelRes.Text = "Results";
            // 
            // labelHundred
            // 
            this.labelHundred.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHundred.AutoSize = true;
            this.labelHundred.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHundred.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelHundred.Location = new System.Drawing.Point(201, 48);
            this.labelHundred.Name = "labelHundred";
            this.labelHundred.Size = new System.Drawing.Size(24, 9);
            this.labelHundred.TabIndex = 8;
            this.labelHundred.Text = "100%";
            // 
            // labelZero
            // 
            this.labelZero.AutoSize = true;
            this.labelZero.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelZero.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelZero.Location = new System.Drawing.Point(1, 48);
            this.labelZero.Name = "labelZero";
            this.labelZero.Size = new System.Drawing.Size(16, 9);
            this.labelZero.TabIndex = 7;
            this.labelZero.Text = "0%";
            // 
            // buttonSimAll
            // 
            this.buttonSimAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSimAll.BackColor = System.Drawing.SystemColors.Control;
            this.buttonSimAll.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonSimAll.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.buttonSimAll.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonSimAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSimAll.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonSimAll.Location = new System.Drawing.Point(3, 67);
            this.buttonSimAll.Name = "buttonSimAll";
            this.buttonSimAll.Size = new System.Drawing.Size(219, 21);
            this.buttonSimAll.TabIndex = 10;
            this.buttonSimAll.Text = "Run All";
            this.buttonSimAll.UseVisualStyleBackColor = false;
            this.buttonSimAll.Click += new System.EventHandler(this.buttonSimAll_Click);
            // 
            // panelMetric
            // 
            this.panelMetric.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.panelMetric.Controls.Add(this.radioButtonEne);
            this.panelMetric.Controls.Add(this.radioButtonCar);
            this.panelMetric.Location = new System.Drawing.Point(67, 134);
            this.panelMetric.Name = "panelMetric";
            this.panelMetric.Size = new System.Drawing.Size(88, 44);
            this.panelMetric.TabIndex = 14;
            // 
            // radioButtonEne
            // 
            this.radioButtonEne.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.radioButtonEne.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonEne.Checked = true;
            this.radioButtonEne.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.radioButtonEne.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ControlDark;
            this.radioButtonEne.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.radioButtonEne.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
            this.radioButtonEne.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonEne.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonEne.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.radioButtonEne.Image = Properties.Resources.raylogonotext;
            this.radioButtonEne.Location = new System.Drawing.Point(2, 1);
            this.radioButtonEne.Name = "radioButtonEne";
            this.radioButtonEne.Size = new System.Drawing.Size(41, 41);
            this.radioButtonEne.TabIndex = 13;
            this.radioButtonEne.TabStop = true;
            this.radioButtonEne.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonEne.UseVisualStyleBackColor = true;
            this.radioButtonEne.CheckedChanged += new System.EventHandler(this.radioButtonEne_CheckedChanged);
            // 
            // radioButtonCar
            // 
            this.radioButtonCar.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.radioButtonCar.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonCar.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.radioButtonCar.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ControlDark;
            this.radioButtonCar.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.radioButtonCar.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
            this.radioButtonCar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonCar.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonCar.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.radioButtonCar.Image = Properties.Resources.cloudlogonotext;
            this.radioButtonCar.Location = new System.Drawing.Point(46, 1);
            this.radioButtonCar.Name = "radioButtonCar";
            this.radioButtonCar.Size = new System.Drawing.Size(41, 41);
            this.radioButtonCar.TabIndex = 12;
            this.radioButtonCar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonCar.UseVisualStyleBackColor = true;
            this.radioButtonCar.CheckedChanged += new System.EventHandler(this.radioButtonCar_CheckedChanged);
            // 
            // labelUnit
            // 
            this.labelUnit.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelUnit.AutoSize = true;
            this.labelUnit.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUnit.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelUnit.Location = new System.Drawing.Point(96, 258);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(30, 13);
            this.labelUnit.TabIndex = 18;
            this.labelUnit.Text = "(unit)";
            this.labelUnit.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelSelNum
            // 
            this.labelSelNum.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelSelNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelNum.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelSelNum.Location = new System.Drawing.Point(21, 183);
            this.labelSelNum.Name = "labelSelNum";
            this.labelSelNum.Size = new System.Drawing.Size(180, 29);
            this.labelSelNum.TabIndex = 20;
            this.labelSelNum.Text = "(no result)";
            this.labelSelNum.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelSelId
            // 
            this.labelSelId.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelSelId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelId.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelSelId.Location = new System.Drawing.Point(21, 214);
            this.labelSelId.Name = "labelSelId";
            this.labelSelId.Size = new System.Drawing.Size(180, 13);
            this.labelSelId.TabIndex = 21;
            this.labelSelId.Text = "(No selection)";
            this.labelSelId.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // comboBoxResNorm
            // 
            this.comboBoxResNorm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxResNorm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxResNorm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxResNorm.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.comboBoxResNorm.FormattingEnabled = true;
            this.comboBoxResNorm.IntegralHeight = false;
            this.comboBoxResNorm.Items.AddRange(new object[] {
            "Normalized (m2)",
            "TotalValue"});
            this.comboBoxResNorm.Location = new System.Drawing.Point(92, 314);
            this.comboBoxResNorm.Name = "comboBoxResNorm";
            this.comboBoxResNorm.Size = new System.Drawing.Size(130, 21);
            this.comboBoxResNorm.TabIndex = 26;
            this.comboBoxResNorm.Text = "Normalized (m2)";
            this.comboBoxResNorm.SelectedIndexChanged += new System.EventHandler(this.comboBoxResNorm_SelectedIndexChanged);
            this.comboBoxResNorm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxResNorm_KeyDown);
            // 
            // labelNorm
            // 
            this.labelNorm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelNorm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelNorm.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelNorm.Location = new System.Drawing.Point(3, 314);
            this.labelNorm.Name = "labelNorm";
            this.labelNorm.Size = new System.Drawing.Size(90, 21);
            this.labelNorm.TabIndex = 25;
            this.labelNorm.Text = "Type:";
            this.labelNorm.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelYear
            // 
            this.labelYear.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelYear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelYear.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelYear.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelYear.Location = new System.Drawing.Point(3, 338);
            this.labelYear.Name = "labelYear";
            this.labelYear.Size = new System.Drawing.Size(90, 21);
            this.labelYear.TabIndex = 24;
            this.labelYear.Text = "Year:";
            this.labelYear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxResType
            // 
            this.comboBoxResType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxResType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxResType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxResType.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.comboBoxResType.FormattingEnabled = true;
            this.comboBoxResType.IntegralHeight = false;
            this.comboBoxResType.Items.AddRange(new object[] {
            "Building",
            "Facade&Glazing"});
            this.comboBoxResType.Location = new System.Drawing.Point(92, 290);
            this.comboBoxResType.Name = "comboBoxResType";
            this.comboBoxResType.Size = new System.Drawing.Size(130, 21);
            this.comboBoxResType.TabIndex = 23;
            this.comboBoxResType.Text = "Building";
            this.comboBoxResType.SelectedIndexChanged += new System.EventHandler(this.comboBoxResType_SelectedIndexChanged);
            this.comboBoxResType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxResType_KeyDown);
            // 
            // labelType
            // 
            this.labelType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelType.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelType.Location = new System.Drawing.Point(3, 290);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(90, 21);
            this.labelType.TabIndex = 22;
            this.labelType.Text = "Result:";
            this.labelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // maskedTextBoxYear
            // 
            this.maskedTextBoxYear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.maskedTextBoxYear.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.maskedTextBoxYear.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBoxYear.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.maskedTextBoxYear.Location = new System.Drawing.Point(96, 342);
            this.maskedTextBoxYear.Mask = "000";
            this.maskedTextBoxYear.Name = "maskedTextBoxYear";
            this.maskedTextBoxYear.Size = new System.Drawing.Size(122, 13);
            this.maskedTextBoxYear.TabIndex = 29;
            this.maskedTextBoxYear.Text = "50";
            this.maskedTextBoxYear.LostFocus += new System.EventHandler(this.maskedTextBoxYear_LostFocus);
            // 
            // buttonColAll
            // 
            this.buttonColAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColAll.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonColAll.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.buttonColAll.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonColAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonColAll.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonColAll.Location = new System.Drawing.Point(3, 373);
            this.buttonColAll.Name = "buttonColAll";
            this.buttonColAll.Size = new System.Drawing.Size(219, 21);
            this.buttonColAll.TabIndex = 30;
            this.buttonColAll.Text = "Falsecolor All";
            this.buttonColAll.UseVisualStyleBackColor = true;
            this.buttonColAll.Click += new System.EventHandler(this.buttonColAll_Click);
            // 
            // buttonExpAll
            // 
            this.buttonExpAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExpAll.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonExpAll.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.buttonExpAll.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonExpAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonExpAll.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonExpAll.Location = new System.Drawing.Point(3, 393);
            this.buttonExpAll.Name = "buttonExpAll";
            this.buttonExpAll.Size = new System.Drawing.Size(219, 21);
            this.buttonExpAll.TabIndex = 32;
            this.buttonExpAll.Text = "Export All (CSV)";
            this.buttonExpAll.UseVisualStyleBackColor = true;
            this.buttonExpAll.Click += new System.EventHandler(this.buttonExpAll_Click);
            // 
            // panelYear
            // 
            this.panelYear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelYear.BackColor = System.Drawing.SystemColors.Window;
            this.panelYear.ForeColor = System.Drawing.Color.Black;
            this.panelYear.Location = new System.Drawing.Point(92, 338);
            this.panelYear.Name = "panelYear";
            this.panelYear.Size = new System.Drawing.Size(130, 21);
            this.panelYear.TabIndex = 33;
            // 
            // maskedTextBoxMax
            // 
            this.maskedTextBoxMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maskedTextBoxMax.BackColor = System.Drawing.SystemColors.Control;
            this.maskedTextBoxMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBoxMax.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.maskedTextBoxMax.Location = new System.Drawing.Point(171, 256);
            this.maskedTextBoxMax.Mask = "000000000";
            this.maskedTextBoxMax.Name = "maskedTextBoxMax";
            this.maskedTextBoxMax.PromptChar = ' ';
            this.maskedTextBoxMax.Size = new System.Drawing.Size(51, 18);
            this.maskedTextBoxMax.TabIndex = 36;
            this.maskedTextBoxMax.LostFocus += new System.EventHandler(this.maskedTextBoxMax_LostFocus);
            // 
            // maskedTextBoxMin
            // 
            this.maskedTextBoxMin.BackColor = System.Drawing.SystemColors.Control;
            this.maskedTextBoxMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBoxMin.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.maskedTextBoxMin.Location = new System.Drawing.Point(3, 256);
            this.maskedTextBoxMin.Mask = "000000000";
            this.maskedTextBoxMin.Name = "maskedTextBoxMin";
            this.maskedTextBoxMin.PromptChar = ' ';
            this.maskedTextBoxMin.Size = new System.Drawing.Size(51, 18);
            this.maskedTextBoxMin.TabIndex = 37;
            this.maskedTextBoxMin.LostFocus += new System.EventHandler(this.maskedTextBoxMin_LostFocus);
            // 
            // buttonLinkF
            // 
            this.buttonLinkF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLinkF.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonLinkF.FlatAppearance.BorderSize = 0;
            this.buttonLinkF.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.buttonLinkF.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.buttonLinkF.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLinkF.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonLinkF.Image = Properties.Resources.help;
            this.buttonLinkF.Location = new System.Drawing.Point(207, 105);
            this.buttonLinkF.Name = "buttonLinkF";
            this.buttonLinkF.Size = new System.Drawing.Size(16, 16);
            this.buttonLinkF.TabIndex = 41;
            this.toolTipLC.SetToolTip(this.buttonLinkF, "Click here to know more a bout visualization settings.");
            this.buttonLinkF.UseVisualStyleBackColor = true;
            this.buttonLinkF.Click += new System.EventHandler(this.buttonLinkF_Click);
            // 
            // buttonLinkS
            // 
            this.buttonLinkS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLinkS.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonLinkS.FlatAppearance.BorderSize = 0;
            this.buttonLinkS.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.buttonLinkS.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.buttonLinkS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLinkS.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.buttonLinkS.Image = Properties.Resources.help;
            this.buttonLinkS.Location = new System.Drawing.Point(207, 2);
            this.buttonLinkS.Name = "buttonLinkS";
            this.buttonLinkS.Size = new System.Drawing.Size(16, 16);
            this.buttonLinkS.TabIndex = 40;
            this.toolTipLC.SetToolTip(this.buttonLinkS, "Click here to know more about simulation settings.");
            this.buttonLinkS.UseVisualStyleBackColor = true;
            this.buttonLinkS.Click += new System.EventHandler(this.buttonLinkS_Click);
            // 
            // labelEne
            // 
            this.labelEne.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelEne.AutoSize = true;
            this.labelEne.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelEne.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelEne.Location = new System.Drawing.Point(73, 119);
            this.labelEne.Name = "labelEne";
            this.labelEne.Size = new System.Drawing.Size(33, 13);
            this.labelEne.TabIndex = 42;
            this.labelEne.Text = "kWh";
            // 
            // labelCar
            // 
            this.labelCar.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelCar.AutoSize = true;
            this.labelCar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCar.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.labelCar.Location = new System.Drawing.Point(112, 119);
            this.labelCar.Name = "labelCar";
            this.labelCar.Size = new System.Drawing.Size(45, 13);
            this.labelCar.TabIndex = 43;
            this.labelCar.Text = "kgCO2";
            // 
            // checkBoxMin
            // 
            this.checkBoxMin.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxMin.FlatAppearance.BorderSize = 0;
            this.checkBoxMin.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.checkBoxMin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxMin.Image = Properties.Resources.LOCKs1;
            this.checkBoxMin.Location = new System.Drawing.Point(56, 257);
            this.checkBoxMin.Name = "checkBoxMin";
            this.checkBoxMin.Size = new System.Drawing.Size(16, 16);
            this.checkBoxMin.TabIndex = 39;
            this.checkBoxMin.UseVisualStyleBackColor = true;
            this.checkBoxMin.CheckedChanged += new System.EventHandler(this.checkBoxMin_CheckedChanged);
            // 
            // checkBoxMax
            // 
            this.checkBoxMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxMax.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxMax.FlatAppearance.BorderSize = 0;
            this.checkBoxMax.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.checkBoxMax.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxMax.Image = Properties.Resources.LOCKs1;
            this.checkBoxMax.Location = new System.Drawing.Point(153, 257);
            this.checkBoxMax.Name = "checkBoxMax";
            this.checkBoxMax.Size = new System.Drawing.Size(16, 16);
            this.checkBoxMax.TabIndex = 38;
            this.checkBoxMax.UseVisualStyleBackColor = true;
            this.checkBoxMax.CheckedChanged += new System.EventHandler(this.checkBoxMax_CheckedChanged);
            // 
            // colorBar
            // 
            this.colorBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.colorBar.Location = new System.Drawing.Point(3, 238);
            this.colorBar.Name = "colorBar";
            this.colorBar.Size = new System.Drawing.Size(219, 16);
            this.colorBar.TabIndex = 19;
            // 
            // progressBarSim
            // 
            this.progressBarSim.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarSim.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.progressBarSim.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.progressBarSim.Location = new System.Drawing.Point(3, 28);
            this.progressBarSim.Name = "progressBarSim";
            this.progressBarSim.Size = new System.Drawing.Size(219, 16);
            this.progressBarSim.TabIndex = 9;
            this.progressBarSim.Value = 75;
            // 
            // EmbodiedCalWFC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelCar);
            this.Controls.Add(this.labelEne);
            this.Controls.Add(this.buttonLinkF);
            this.Controls.Add(this.buttonLinkS);
            this.Controls.Add(this.checkBoxMin);
            this.Controls.Add(this.checkBoxMax);
            this.Controls.Add(this.maskedTextBoxMin);
            this.Controls.Add(this.maskedTextBoxMax);
            this.Controls.Add(this.colorBar);
            this.Controls.Add(this.buttonExpAll);
            this.Controls.Add(this.buttonColAll);
            this.Controls.Add(this.labelNorm);
            this.Controls.Add(this.labelYear);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.labelSelId);
            this.Controls.Add(this.labelSelNum);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.panelMetric);
            this.Controls.Add(this.buttonSimAll);
            this.Controls.Add(this.labelHundred);
            this.Controls.Add(this.labelZero);
            this.Controls.Add(this.progressBarSim);
            this.Controls.Add(this.labelRes);
            this.Controls.Add(this.labelSim);
            this.Controls.Add(this.comboBoxResNorm);
            this.Controls.Add(this.comboBoxResType);
            this.Controls.Add(this.maskedTextBoxYear);
            this.Controls.Add(this.panelYear);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "EmbodiedCalWFC";
            this.Size = new System.Drawing.Size(225, 418);
            this.panelMetric.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
