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
        UrbanDaylightLib.BuildingSettings setCon = new UrbanDaylightLib.BuildingSettings();

        public GeoParametersInput(ref UrbanDaylightLib.BuildingSettings _setCon)
        {
            InitializeComponent();
            setCon = _setCon;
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
            // If the schedule folder is missing or unreadable, the error is only logged and the
            // dialog still opens.
            try
            {
                // The dictionaries are static and shared by every instance, so they are cleared
                // first; otherwise Add would throw on keys left by an earlier dialog.
                schedDict.Clear();
                schedDict_reverse.Clear();
                comboBoxOCCschedule.Items.Clear();
                comboBoxOCCschedule.Items.Add("SUN");
                foreach (var f in Directory.GetFiles("C:\\UD\\lib\\schedules", "*.csv"))
                {
                    string file_name = Path.GetFileNameWithoutExtension(f);
                    comboBoxOCCschedule.Items.Add(file_name);
                    // Keys are upper-cased so that lookups here and on OK ignore case.
                    schedDict.Add(file_name.ToUpper(), f.ToUpper());
                    schedDict_reverse.Add(f.ToUpper(), file_name.ToUpper());
                }
                // SchedulePath is matched as a full upper-cased path; a path not found among the
                // listed CSV files falls back to SUN.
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
            // Double.Parse throws on text it cannot read in the current culture. Fields before the
            // failing one are already written, and Close is not reached.
            setCon.EnvelopeMeshing = Double.Parse(textBox_ENVR.Text);
            setCon.MeshingRadianceFile = Double.Parse(textBox_ENVRS.Text);
            setCon.FLRR = Double.Parse(textBox_FLRR.Text);
            setCon.F2F = Double.Parse(textBox_F2F.Text);
            setCon.F2FSTRICT = checkBox_F2F_strict.Checked;
            setCon.BlindThreshold = Double.Parse(textBox_BLND.Text);
            setCon.BlindShadingCoefficient = Double.Parse(textBox_BLSC.Text);
            setCon.WWRN = Double.Parse(textBox_WWRN.Text);
            setCon.WWRS = Double.Parse(textBox_WWRS.Text);
            setCon.WWRE = Double.Parse(textBox_WWRE.Text);
            setCon.WWRW = Double.Parse(textBox_WWRW.Text);
            setCon.LUXTARGET = Double.Parse(textBox_LUXTARGET.Text);
            setCon.LUXMAX = Double.Parse(textBox_LUXMAX.Text);

            // Any text that is not a listed file name, including typed text, is saved as SUN.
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
            setCon = new UrbanDaylightLib.BuildingSettings();
        }
    }


}
