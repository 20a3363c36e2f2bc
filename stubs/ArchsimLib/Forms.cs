// Stand-in for ArchsimLib (outside energy-modelling library): the settings and output-selection windows, in plain WinForms.
using System.Globalization;
using System.Windows.Forms;

namespace ArchsimLib
{
    /// <summary>Builds the plain editors: a captioned box holding labelled rows, and OK/Cancel.</summary>
    internal static class Ui
    {
        public static TableLayoutPanel Grid(Control owner, string title)
        {
            var box = new GroupBox { Text = title, Dock = DockStyle.Fill };
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            box.Controls.Add(grid);
            owner.Controls.Add(box);
            return grid;
        }

        public static T Row<T>(TableLayoutPanel grid, string label, T editor) where T : Control
        {
            grid.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            editor.Width = 180;
            grid.Controls.Add(editor);
            return editor;
        }

        public static TextBox Text(TableLayoutPanel grid, string label, double value) =>
            Row(grid, label, new TextBox { Text = value.ToString(CultureInfo.InvariantCulture) });

        public static double Num(TextBox box) => double.Parse(box.Text, CultureInfo.InvariantCulture);

        public static ComboBox Combo(TableLayoutPanel grid, string label, IEnumerable<string> items, string value)
        {
            var c = Row(grid, label, new ComboBox());
            c.Items.AddRange(items.Cast<object>().ToArray());
            c.Text = value;
            return c;
        }

        public static CheckBox Check(TableLayoutPanel grid, string label, bool value) => Row(grid, label, new CheckBox { Checked = value });

        public static CheckedListBox List(TableLayoutPanel grid, string label, IEnumerable<string> items, Func<string, bool> isChecked)
        {
            var list = Row(grid, label, new CheckedListBox { CheckOnClick = true, Height = 120, Width = 300 });
            foreach (var i in items) list.Items.Add(i, isChecked(i));
            return list;
        }

        /// <summary>OK runs apply and closes; Cancel closes.</summary>
        public static void Buttons(Form form, Action apply)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => { apply(); form.Close(); };
            cancel.Click += (s, e) => form.Close();
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.AddRange(new Control[] { cancel, ok });
            form.Controls.Add(bar);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new System.Drawing.Size(520, 420);
        }
    }

    /// <summary>Edits the EnergyPlus folder, ground temperature, output resolution and the output variables asked for.</summary>
    public class EnergyPlusSettingsWindow : Form
    {
        public EnergyPlusSettingsWindow(ref ThermalModelSettingsContainer settings, List<OutputVariable> variables)
        {
            var s = settings ??= new ThermalModelSettingsContainer();
            Text = "EnergyPlus settings";
            var g = Ui.Grid(this, "Simulation");
            var epdir = Ui.Row(g, "EnergyPlus folder", new TextBox { Text = s.LaunchSettings.EPDIR, Width = 300 });
            var ground = Ui.Row(g, "Ground temperature [C]", new TextBox { Text = s.GroundTemperature });
            var res = Ui.Combo(g, "Output resolution", new[] { "Hourly", "Monthly" }, s.OutputResolution);
            var vars = Ui.List(g, "Output variables", variables.Select(v => v.key), s.OutputVariables.Contains);
            Ui.Buttons(this, () =>
            {
                s.LaunchSettings.EPDIR = epdir.Text;
                s.GroundTemperature = ground.Text;
                s.OutputResolution = res.Text;
                s.OutputVariables = vars.CheckedItems.Cast<string>().ToList();
            });
        }
    }

    /// <summary>Picks the outputs (of those the model asked for) the result readers collect.</summary>
    public class ZoneResSelector : Form
    {
        public ZoneResSelector(ThermalModelSettingsContainer settings, ref ZoneResSelectorSettings selection) : this(settings, null, ref selection) { }

        /// <summary>With zone ids, the zones are picked too.</summary>
        protected ZoneResSelector(ThermalModelSettingsContainer settings, List<string> zoneIds, ref ZoneResSelectorSettings selection)
        {
            var sel = selection ??= new ZoneResSelectorSettings();
            Text = "Select results";
            var g = Ui.Grid(this, "Results");
            var outs = Ui.List(g, "Outputs", settings.OutputVariables, k => sel.output2Display.Any(o => Library.Same(o.key, k)));
            var zones = zoneIds == null ? null : Ui.List(g, "Zones", zoneIds, z => sel.zoneIDs.Any(x => Library.Same(x, z)));
            Ui.Buttons(this, () =>
            {
                sel.output2Display = outs.CheckedItems.Cast<string>().Select(k => new OutputVariable(k)).ToList();
                if (zones != null) sel.zoneIDs = zones.CheckedItems.Cast<string>().ToList();
            });
        }
    }

    public class resSelector : ZoneResSelector
    {
        public resSelector(ThermalModelSettingsContainer settings, List<string> zoneIds, ref ZoneResSelectorSettings selection) : base(settings, zoneIds, ref selection) { }
    }
}
