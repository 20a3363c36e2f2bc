/*
 * Copies a building-settings container to and from this control's tabs, in both directions.
 * getSettings first has each child control (loads, conditioning, materials, windows, mass,
 * ventilation) fill the perimeter, core or window part of the container. It then parses the Bldg
 * and Mesh text boxes into numbers. setSettings goes the other way, passing the same Library to
 * every child control and formatting the numbers back into text.
 */
using ArchsimLib;
using System;
using System.Windows.Forms;

namespace ShoeboxerLib
{
    public partial class userControlBuilding : UserControl
    {
        public userControlBuilding()
        {
            InitializeComponent();
        }
        /// <summary>
        /// setCont is filled in place. Child controls write first, so if a text box that does not
        /// parse makes Parse throw, the zone settings are already changed but the later fields are
        /// not.
        /// </summary>
        public void getSettings(ref BuilderSettingsContainer setCont)
        {
            loadsPERIM.getSettings(ref setCont.PerimeterSettings);
            loadsCORE.getSettings(ref setCont.CoreSettings);
            conditioningPERIM.getSettings(ref setCont.PerimeterSettings);
            conditioningCORE.getSettings(ref setCont.CoreSettings);
            // One materials control feeds both zones, so perimeter and core receive the same
            // material values.
            materials1.getSettings(ref setCont.PerimeterSettings);
            materials1.getSettings(ref setCont.CoreSettings);
            windows1.getSettings(ref setCont.WindowSettings);
            massUserControl1.getSettings(ref setCont.PerimeterSettings);
            massUserControl2.getSettings(ref setCont.CoreSettings);
            userControlVentPerim.getSettings(ref setCont.PerimeterSettings);
            userControlVentCore.getSettings(ref setCont.CoreSettings);


            // building

            setCont.EnvelopeResolution = Double.Parse(textBox_ENVR.Text);
            setCont.EnvelopeResolutionSimple = Double.Parse(textBox_ENVRS.Text);
            setCont.FloorToFloorDistance = Double.Parse(textBox_F2F.Text);
            setCont.F2FSTRICT = checkBox_F2F_strict.Checked;
            setCont.FacadeSegmentLength = Double.Parse(textBoxFDIST.Text);

            // tbDyShd (labelled "dy Shading") feeds VerticalShadingDiv and tbDxShd feeds
            // HorizontalShadingDiv. Int32.Parse accepts whole numbers only, so "1.5" throws.
            setCont.VerticalShadingDiv = Int32.Parse(tbDyShd.Text);
            setCont.HorizontalShadingDiv = Int32.Parse(tbDxShd.Text);

            setCont.PerimeterOffset = Double.Parse(textBox_perimOffset.Text);

            // simulation

            setCont.SamplingRateN = int.Parse(textBoxSBsamples.Text);
            setCont.SamplingRateE = int.Parse(textBoxSBsamplesE.Text);
            setCont.SamplingRateS = int.Parse(textBoxSBsamplesS.Text);
            setCont.SamplingRateW = int.Parse(textBoxSBsamplesW.Text);
            // Each opening-ratio box holds a comma-separated list. "0.2, 0.4" splits into "0.2"
            // and " 0.4", and double.Parse allows the leading space, giving {0.2, 0.4}. The
            // default "0.4" gives a one-element array. An empty box splits into one empty string,
            // which fails to parse.
            setCont.WWRARR_N = Array.ConvertAll(textBoxWWRARR.Text.Split(','), double.Parse);
            setCont.WWRARR_E = Array.ConvertAll(textBoxWWRARR_E.Text.Split(','), double.Parse);
            setCont.WWRARR_S = Array.ConvertAll(textBoxWWRARR_S.Text.Split(','), double.Parse);
            setCont.WWRARR_W = Array.ConvertAll(textBoxWWRARR_W.Text.Split(','), double.Parse);


            setCont.RoomWidth = Double.Parse(textBox_rWidth.Text);
            setCont.CoreDepth = Double.Parse(textBox_coreDepth.Text);


        }
        /// <summary>
        /// materials1 is loaded from PerimeterSettings only, while getSettings later writes its
        /// values into both zones.
        /// </summary>
        public void setSettings(BuilderSettingsContainer setCont, Library eplusIDF_Library)
        {
            loadsPERIM.setSettings(setCont.PerimeterSettings, eplusIDF_Library);
            loadsCORE.setSettings(setCont.CoreSettings, eplusIDF_Library);
            conditioningPERIM.setSettings(setCont.PerimeterSettings, eplusIDF_Library);
            conditioningCORE.setSettings(setCont.CoreSettings, eplusIDF_Library);
            materials1.setSettings(setCont.PerimeterSettings, eplusIDF_Library);
            windows1.setSettings(setCont.WindowSettings, eplusIDF_Library);
            massUserControl1.setSettings(setCont.PerimeterSettings, eplusIDF_Library);
            massUserControl2.setSettings(setCont.CoreSettings, eplusIDF_Library);
            userControlVentPerim.setSettings(setCont.PerimeterSettings, eplusIDF_Library);
            userControlVentCore.setSettings(setCont.CoreSettings, eplusIDF_Library);


            //bldg

            textBoxFDIST.Text = setCont.FacadeSegmentLength.ToString();
            textBox_ENVR.Text = setCont.EnvelopeResolution.ToString();

            textBox_ENVRS.Text = setCont.EnvelopeResolutionSimple.ToString();
            textBox_F2F.Text = setCont.FloorToFloorDistance.ToString();
            checkBox_F2F_strict.Checked = setCont.F2FSTRICT;
            textBox_perimOffset.Text = setCont.PerimeterOffset.ToString();
            textBoxSBsamples.Text = setCont.SamplingRateN.ToString();
            textBoxSBsamplesE.Text = setCont.SamplingRateE.ToString();
            textBoxSBsamplesS.Text = setCont.SamplingRateS.ToString();
            textBoxSBsamplesW.Text = setCont.SamplingRateW.ToString();

            tbDyShd.Text = setCont.VerticalShadingDiv.ToString();
            tbDxShd.Text = setCont.HorizontalShadingDiv.ToString();

            wwrArr2texbox(textBoxWWRARR, setCont.WWRARR_N);
            wwrArr2texbox(textBoxWWRARR_E, setCont.WWRARR_E);
            wwrArr2texbox(textBoxWWRARR_S, setCont.WWRARR_S);
            wwrArr2texbox(textBoxWWRARR_W, setCont.WWRARR_W);

            textBox_rWidth.Text = setCont.RoomWidth.ToString();
            textBox_coreDepth.Text = setCont.CoreDepth.ToString();


        }
        /// <summary>
        /// Joins the ratios with commas and no spaces. counter is 1-based, so a comma follows every
        /// element but the last. For {0.2, 0.4, 0.6}, 1&lt;3 and 2&lt;3 add commas and 3&lt;3 does
        /// not, giving "0.2,0.4,0.6". An empty array clears the box.
        /// </summary>
        private void wwrArr2texbox(TextBox tb, double[] wwrArr)
        {
            string WWR = "";
            int counter = 1;
            foreach (double d in wwrArr)
            {
                WWR += d.ToString();
                if (wwrArr.Length > counter) WWR += ",";
                counter++;
            }
            tb.Text = WWR;

        }
        /// <summary>
        /// This handler and the two that follow are subscribed in InitializeComponent, so removing
        /// one also means removing its subscription there.
        /// </summary>
        private void Building_Load(object sender, EventArgs e)
        {

        }

        private void textBoxFDIST_TextChanged(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void userControlVent1_Load(object sender, EventArgs e)
        {

        }

        private void tabPageBuilding_Click(object sender, EventArgs e)
        {

        }
    }
}
