using System;
using System.Windows.Forms;
using UrbanDaylightLib;
using System.IO;

namespace UrbanDaylight
{
    public partial class OutdoorSettingsForm : Form
    {
        OutdoorSolverSettings setCon = new OutdoorSolverSettings();

        public OutdoorSettingsForm(ref OutdoorSolverSettings _setCon)
        {
            InitializeComponent();
            // Must run after InitializeComponent so the boxes exist; the loads below overwrite the
            // designer's default texts with the current settings.
            setCon = _setCon;

            textBox_MESHRES.Text = setCon.MESHRES.ToString();
            textBox_RADRES.Text = setCon.RADRES.ToString();
            textBox_SENOFF.Text = setCon.SENOFF.ToString();
            textBox_START.Text = setCon.START.ToString();
            textBox_STOP.Text = setCon.STOP.ToString();
            textBox_AB.Text = setCon.AB.ToString();
            textBox_AD.Text = setCon.AD.ToString();
            textBox_AS.Text = setCon.AS.ToString();
            textBox_AR.Text = setCon.AR.ToString();
            textBox_AA.Text = setCon.AA.ToString();
            textBoxTHOT.Text = setCon.THOT.ToString();
            textBoxTCOLD.Text = setCon.TCOLD.ToString();
            textBoxProjDir.Text = setCon.PROJDIR;
            textBoxWeatherPath.Text = setCon.EPWPATH;
        }

        private void OutdoorSettingsForm_Load(object sender, EventArgs e)
        {

        }

        private void button_PARAMOK_Click(object sender, EventArgs e)
        {
            // Fields are assigned one at a time, so if a later Parse throws on empty or
            // non-numeric text, the earlier fields keep their new values and Close is never
            // reached. Parse and ToString both use the current culture, so decimals round-trip.
            setCon.MESHRES = Double.Parse(textBox_MESHRES.Text);
            setCon.RADRES = Double.Parse(textBox_RADRES.Text);
            setCon.SENOFF = Double.Parse(textBox_SENOFF.Text);
            // Integer fields: text like "8.5" throws here.
            setCon.START = Int32.Parse(textBox_START.Text);
            setCon.STOP = Int32.Parse(textBox_STOP.Text);
            setCon.AB = Int32.Parse(textBox_AB.Text);
            setCon.AD = Int32.Parse(textBox_AD.Text);
            setCon.AS = Int32.Parse(textBox_AS.Text);
            setCon.AR = Int32.Parse(textBox_AR.Text);
            setCon.AA = Double.Parse(textBox_AA.Text);
            setCon.TCOLD = Double.Parse(textBoxTCOLD.Text);
            setCon.THOT = Double.Parse(textBoxTHOT.Text);
            setCon.PROJDIR = textBoxProjDir.Text;
            setCon.EPWPATH = textBoxWeatherPath.Text;

            this.Close();
        }

        /// <summary>
        /// Runs on every click in the weather path box. Cancel leaves the current path unchanged.
        /// </summary>
        private void textBox1_Click(object sender, EventArgs e)
        {
            String initD = "C:\\UD\\Lib";
            if (Directory.Exists(initD))
            {
                openFileDialog1.InitialDirectory = initD;
            }
            else
            {
                openFileDialog1.InitialDirectory = "C:\\";
            }
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // FileName is the full path, not only the name.
                string safeFileName = openFileDialog1.FileName;
                textBoxWeatherPath.Text = safeFileName;
            }
        }
    }
}
