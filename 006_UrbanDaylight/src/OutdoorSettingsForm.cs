/*
 * Shows a dialog for editing the outdoor solver settings. The constructor fills each text box from
 * the OutdoorSolverSettings passed in. The OK button parses the boxes back into that settings
 * object and then closes the form. Mesh, sensor, time-frame, Radiance and threshold values go
 * through number parsing, while the project directory and weather file path are copied as text.
 * Clicking the weather path box opens a file picker. Closing the window any other way leaves the
 * settings untouched.
 */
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
            // InitializeComponent must run first because it creates the text boxes; the values
            // written after it replace the defaults set there.
            InitializeComponent();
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
            // Every field is read before any setting is written; if one cannot be read, nothing is
            // changed and the dialog stays open. Parsing and ToString both use the current
            // culture, so decimals round-trip. Integer fields refuse text like "8.5".
            double meshRes, radRes, senOff, aa, tCold, tHot;
            // @as lets the Radiance AS value use a name that would otherwise be the C# as keyword.
            int start, stop, ab, ad, @as, ar;
            if (!Double.TryParse(textBox_MESHRES.Text, out meshRes) ||
                !Double.TryParse(textBox_RADRES.Text, out radRes) ||
                !Double.TryParse(textBox_SENOFF.Text, out senOff) ||
                !Int32.TryParse(textBox_START.Text, out start) ||
                !Int32.TryParse(textBox_STOP.Text, out stop) ||
                !Int32.TryParse(textBox_AB.Text, out ab) ||
                !Int32.TryParse(textBox_AD.Text, out ad) ||
                !Int32.TryParse(textBox_AS.Text, out @as) ||
                !Int32.TryParse(textBox_AR.Text, out ar) ||
                !Double.TryParse(textBox_AA.Text, out aa) ||
                !Double.TryParse(textBoxTCOLD.Text, out tCold) ||
                !Double.TryParse(textBoxTHOT.Text, out tHot))
            {
                MessageBox.Show("Please enter a numeric value in every field.");
                return;
            }
            setCon.MESHRES = meshRes;
            setCon.RADRES = radRes;
            setCon.SENOFF = senOff;
            setCon.START = start;
            setCon.STOP = stop;
            setCon.AB = ab;
            setCon.AD = ad;
            setCon.AS = @as;
            setCon.AR = ar;
            setCon.AA = aa;
            setCon.TCOLD = tCold;
            setCon.THOT = tHot;
            // These two values are stored exactly as typed; no check is made that the folder or
            // file exists.
            setCon.PROJDIR = textBoxProjDir.Text;
            setCon.EPWPATH = textBoxWeatherPath.Text;

            this.Close();
        }

        private void textBox1_Click(object sender, EventArgs e)
        {
            // The dialog opens in this folder when it exists, otherwise at the drive root; a
            // cancelled dialog leaves the path box as it was.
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
                // FileName holds the full path of the chosen file, not just its name.
                string safeFileName = openFileDialog1.FileName;
                textBoxWeatherPath.Text = safeFileName;
            }
        }
    }
}
