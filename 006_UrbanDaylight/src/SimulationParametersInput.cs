/*
 * Lets the user edit a SolverSettings object in a small dialog. The constructor keeps the settings
 * passed in and copies their values into the text boxes and check boxes. Clicking OK parses those
 * controls back into the same settings object and closes the form. Parse errors are caught and
 * written to the Rhino command line. Clicking the weather path box opens a file picker for .epw
 * files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino;
using System.IO;
using UrbanDaylightLib;

namespace UrbanDaylight
{
    public partial class SimulationParametersInput : Form
    {
        public SimulationParametersInput(ref UrbanDaylightLib.SolverSettings _setCon)
        {
            InitializeComponent();
            setCon = _setCon;
            UpdateFields();
        }
        
        public static Dictionary<string, string> weatherDict = new Dictionary<string, string>();
        public static Dictionary<string, string> weatherDict_reverse = new Dictionary<string, string>();
        /// <summary>
        /// The constructor replaces this default with the settings passed in, before UpdateFields
        /// reads from it.
        /// </summary>
        UrbanDaylightLib.SolverSettings setCon = new UrbanDaylightLib.SolverSettings();
        
        private void UpdateFields()
        {
            try
            {
                this.textBox_START.Text = setCon.START.ToString();
                this.textBox_STOP.Text = setCon.STOP.ToString();
                this.textBox_AB.Text = setCon.AB.ToString();
                this.textBox_AD.Text = setCon.AD.ToString();
                this.textBox_AS.Text = setCon.AS.ToString();
                this.textBox_AR.Text = setCon.AR.ToString();
                this.textBox_AA.Text = setCon.AA.ToString();
                this.checkBox1.Checked = setCon.CB_Files;
                this.checkBox2.Checked = setCon.CB_Rtrace;
                this.checkBox3.Checked = setCon.CB_Impulse;
                this.checkBoxLockSolver.Checked = setCon.CB_LockSolver;
                this.textBoxProjDir.Text = setCon.PROJDIR;
                this.textBoxWeatherPath.Text = setCon.EPWPATH; 

            }
            catch (Exception)
            {

                RhinoApp.WriteLine("UpdateFields Failed");
            }


        }
        private void UpdateDict()
        {
            try
            {
                // Fields are parsed in order, and the first exception ends the block. For example,
                // "abc" in AB keeps the new START and STOP values but leaves AD through EPWPATH,
                // including the check boxes, at their old values.
                setCon.START = Int32.Parse(this.textBox_START.Text);
                setCon.STOP = Int32.Parse(this.textBox_STOP.Text);
                setCon.AB = Int32.Parse(this.textBox_AB.Text);
                setCon.AD = Int32.Parse(this.textBox_AD.Text);
                setCon.AS = Int32.Parse(this.textBox_AS.Text);
                setCon.AR = Int32.Parse(this.textBox_AR.Text);
                setCon.AA = Double.Parse(this.textBox_AA.Text);
                setCon.CB_Files = checkBox1.Checked;
                setCon.CB_Rtrace = checkBox2.Checked;
                setCon.CB_Impulse = checkBox3.Checked;
                setCon.CB_LockSolver = checkBoxLockSolver.Checked;
                setCon.PROJDIR = textBoxProjDir.Text;
                setCon.EPWPATH = textBoxWeatherPath.Text;

            }
            catch (Exception e)
            { RhinoApp.WriteLine("UpdateDict Failed: " + e.Message); };
        }

        private void SimulationParametersInput_Load(object sender, EventArgs e)
        {

        }

        private void button_PARAMOK_Click(object sender, EventArgs e)
        {
            // Settings change only on this path. Closing the window any other way leaves the
            // settings object as it was.
            UpdateDict();
            this.Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void textBox1_Click(object sender, EventArgs e)
        {
            String Folderpath;    //  weather data folder path
            Folderpath = "C:\\UD\\Lib";

            // If the weather library folder is missing, the dialog opens at the drive root
            // instead.
            if (System.IO.Directory.Exists(Folderpath))
            {
                openFileDialog1.InitialDirectory = Folderpath;
            }
            else openFileDialog1.InitialDirectory = "C:\\";
            // If the dialog is cancelled, the path box keeps its previous text.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                String epwpath = openFileDialog1.FileName;
                textBoxWeatherPath.Text = epwpath;

            }
        }
    }
}
