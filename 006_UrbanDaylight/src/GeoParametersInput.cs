/*
 * Lets the user edit a BuildingSettings object in a tabbed dialog. The constructor copies each
 * setting into its text box, the check box and the schedule list, which it fills from the CSV
 * files in a fixed folder. The OK handler parses the boxes back into setCon, maps the chosen
 * schedule name to its file path, and closes the form. The two static dictionaries link schedule
 * names and file paths in both directions, with both sides upper-cased.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;


namespace UrbanDaylight
{
    /// <summary>
    /// Parameters input for geometric parameters
    /// </summary>
    public partial class GeoParametersInput : Form
    {
        /// <summary>
        /// Any instance made here is replaced by the constructor's argument, so edits go to the
        /// object the caller passed in.
        /// </summary>
        UrbanDaylightLib.BuildingSettings setCon = new UrbanDaylightLib.BuildingSettings();

        public GeoParametersInput(ref UrbanDaylightLib.BuildingSettings _setCon)
        {
            // Must run first: the controls filled below exist only after it.
            InitializeComponent();
            setCon = _setCon;
            // ToString uses the current culture, the same culture TryParse reads in on OK, so
            // unedited values parse back.
            textBox_LUXTARGET.Text = setCon.LUXTARGET.ToString();
            textBox_LUXMAX.Text = setCon.LUXMAX.ToString();
            textBox_ENVR.Text = setCon.EnvelopeMeshing.ToString();
            textBox_ENVRS.Text = setCon.MeshingRadianceFile.ToString();
            textBox_FLRR.Text = setCon.FLRR.ToString();
            textBox_BLND.Text = setCon.BlindThreshold.ToString();
            textBox_BLSC.Text = setCon.BlindShadingCoefficient.ToString();
            textBox_F2F.Text = setCon.F2F.ToString();
            checkBox_F2F_strict.Checked = setCon.F2FSTRICT;
            textBox_WWRN.Text = setCon.WWRN.ToString();
            textBox_WWRS.Text = setCon.WWRS.ToString();
            textBox_WWRE.Text = setCon.WWRE.ToString();
            textBox_WWRW.Text = setCon.WWRW.ToString();
            try
            {
                // The dictionaries are static and shared by every dialog, so they are cleared
                // before each refill to avoid duplicate-key exceptions.
                schedDict.Clear();
                schedDict_reverse.Clear();
                comboBoxOCCschedule.Items.Clear();
                // "SUN" is a fixed first entry with no file behind it, so neither dictionary holds
                // it.
                comboBoxOCCschedule.Items.Add("SUN");
                // If the folder is missing, the exception is caught below, and the list then holds
                // only "SUN" with no text selected.
                foreach (var f in Directory.GetFiles("C:\\UD\\lib\\schedules", "*.csv"))
                {
                    string file_name = Path.GetFileNameWithoutExtension(f);
                    comboBoxOCCschedule.Items.Add(file_name);
                    schedDict.Add(file_name.ToUpper(), f.ToUpper());
                    schedDict_reverse.Add(f.ToUpper(), file_name.ToUpper());
                }
                // Comparing upper-cased paths makes the match case-insensitive. A path outside the
                // folder falls back to "SUN".
                if (schedDict_reverse.ContainsKey(setCon.SchedulePath.ToUpper()))
                {
                    comboBoxOCCschedule.Text = schedDict_reverse[setCon.SchedulePath.ToUpper()];
                }
                else
                {
                    comboBoxOCCschedule.Text = "SUN"; //default sun schedule
                }

            }
            catch (Exception e)
            {
                Rhino.RhinoApp.WriteLine("Schedule List Failed " + e.Message);
            }
        }

        //Schedule Dictionaries
        public static Dictionary<string, string> schedDict = new Dictionary<string, string>();
        public static Dictionary<string, string> schedDict_reverse = new Dictionary<string, string>();



        private void SimulationParametersInput_Load(object sender, EventArgs e)
        {

        }
        private void button_PARAMOK_Click(object sender, EventArgs e)
        {
            // Every field is read in the current culture before any setting is written; if one
            // cannot be read, nothing is changed and the dialog stays open.
            double envr, envrs, flrr, f2f, blnd, blsc, wwrn, wwrs, wwre, wwrw, luxTarget, luxMax;
            if (!Double.TryParse(textBox_ENVR.Text, out envr) ||
                !Double.TryParse(textBox_ENVRS.Text, out envrs) ||
                !Double.TryParse(textBox_FLRR.Text, out flrr) ||
                !Double.TryParse(textBox_F2F.Text, out f2f) ||
                !Double.TryParse(textBox_BLND.Text, out blnd) ||
                !Double.TryParse(textBox_BLSC.Text, out blsc) ||
                !Double.TryParse(textBox_WWRN.Text, out wwrn) ||
                !Double.TryParse(textBox_WWRS.Text, out wwrs) ||
                !Double.TryParse(textBox_WWRE.Text, out wwre) ||
                !Double.TryParse(textBox_WWRW.Text, out wwrw) ||
                !Double.TryParse(textBox_LUXTARGET.Text, out luxTarget) ||
                !Double.TryParse(textBox_LUXMAX.Text, out luxMax))
            {
                MessageBox.Show("Please enter a numeric value in every field.");
                return;
            }
            setCon.EnvelopeMeshing = envr;
            setCon.MeshingRadianceFile = envrs;
            setCon.FLRR = flrr;
            setCon.F2F = f2f;
            setCon.F2FSTRICT = checkBox_F2F_strict.Checked;
            setCon.BlindThreshold = blnd;
            setCon.BlindShadingCoefficient = blsc;
            setCon.WWRN = wwrn;
            setCon.WWRS = wwrs;
            setCon.WWRE = wwre;
            setCon.WWRW = wwrw;
            setCon.LUXTARGET = luxTarget;
            setCon.LUXMAX = luxMax;

            // Typed text that names no listed file, such as "abc", also leads to "SUN".
            if (comboBoxOCCschedule.Text != "SUN" & schedDict.ContainsKey(comboBoxOCCschedule.Text.ToUpper()))
            {
                setCon.SchedulePath = schedDict[comboBoxOCCschedule.Text.ToUpper()];
            }
            else
            {
                setCon.SchedulePath = "SUN";
            }
            Close();
        }
        private void resetParameters()
        {
            // After this, OK writes into the new default object, not into the one passed to the
            // constructor.
            setCon = new UrbanDaylightLib.BuildingSettings();
        }
    }


}
