/*
 * Gathers a project name, building data, optional blockage and ambient Breps, optional XML
 * settings and a run flag, and hands them to a SolverShared that runs the daylight simulation.
 * SolveInstance rebuilds the input lists on every pass and keeps one solver between passes,
 * starting it only when RUN is true. When the solver's form closes, a callback re-solves the
 * component so downstream components refresh. Settings live in setCon, which can be edited through
 * a Settings button drawn under the component and is saved with the document as XML. The outputs
 * are the buildings, the expected .udx result path and the current settings XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security.Permissions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;

using GH_IO.Serialization;

using Rhino.Geometry;
using Rhino;
using Rhino.Display;


using UrbanDaylightLib;

namespace UrbanDaylight
{
    public class UD3_Solver : GH_Component
    {
        /// <summary>
        /// Holds the latest value of the RUN input; the simulation only starts in a solve where it
        /// is true.
        /// </summary>
        private bool TRIG;
        private SimulationParametersInput inputForm;
        private SolverShared Solver;
        private Attributes_Custom ac;

        public SolverSettings setCon = new SolverSettings();
        /// <summary>
        /// Set only while OutFormClosing_RefreshDownstream runs its ExpireSolution call, so a solve
        /// within that call does not restart the simulation.
        /// </summary>
        private bool simCompleted;



        /// <summary>
        /// These fields are cleared and refilled on every solve, and the same list objects are
        /// passed to each new SolverShared.
        /// </summary>
        List<Building> BLDG = new List<Building>();
        List<Brep> BLK = new List<Brep>();
        List<Brep> AMB = new List<Brep>();

        public UD3_Solver()
          : base("Solver", "Solver", "Runs daylight simulation", "UD", "Simulation")
        {

        }

        void txt_TextChangedEvent(UD_Text sender)
        {
            setCon.PROJNAME = sender.Text.Trim();
            ExpireSolution(true);
        }
        void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            inputForm = null;
            ExpireSolution(true);
        }

        void b1_MouseDownEvent(object sender)
        {

        }

        /// <summary>
        /// Opens the settings dialog modally on setCon, which is passed by ref. ShowDialog blocks
        /// until the dialog closes; then the form reference is dropped and the component re-solves
        /// with the edited settings. The null check stops a second dialog from opening while one is
        /// shown.
        /// </summary>
        private void b2_MouseDownEvent(object sender)
        {
            if (inputForm == null)
            {
                inputForm = new SimulationParametersInput(ref setCon);
                inputForm.ShowDialog();
                inputForm = null;
                ExpireSolution(true);
            }
        }

        public override void CreateAttributes()
        {
            // The custom attributes add the Settings button, and its click is routed to
            // b2_MouseDownEvent.
            ac = new Attributes_Custom(this);
            ac.MouseDownEvent += new Attributes_Custom.Button_Handler(b2_MouseDownEvent);
            m_attributes = ac;
        }




        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Project name", "NAME", "Project name", GH_ParamAccess.item);
            pManager.AddGenericParameter("Building Data Collection", "BLDG", "...", GH_ParamAccess.list);
            pManager.AddBrepParameter("Blockage", "BLK", "Blockage Geometry: Volumetric representation (Brep) of neighbouring buildings", GH_ParamAccess.list);
            pManager.AddBrepParameter("Ambient", "AMB", "Ambient Geometry: Like ground, trees, etc", GH_ParamAccess.list);
            pManager.AddTextParameter("Optional Settings", "SET", "Optional Settings in XML format to override GUI settings", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Run Simulation", "RUN", "Run Simulation", GH_ParamAccess.item);

            // Blockage, ambient geometry and XML settings may be left unconnected; the name,
            // buildings and RUN inputs are required.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Buildings", "BLDG", "Data collection of building geometry");
            pManager.Register_GenericParam("UDX file path", "PATH", "Result file path");
            pManager.Register_GenericParam("UI Settings in XML format", "SET", "UI Settings in XML format");

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The field lists are emptied first so geometry from a previous solve is not carried
            // over.
            BLK.Clear();
            AMB.Clear();
            BLDG.Clear();
            string projname = "default";
            //Project Name
            if (!DA.GetData(0, ref projname))
            {
                return;
            }
            if (string.IsNullOrEmpty(projname))
            {
                return;
            }
            else projname.Trim();
            // All whitespace is removed from the name, so "My Project " becomes "MyProject". This
            // name forms both the folder and the file name of the result path.
            projname = System.Text.RegularExpressions.Regex.Replace(projname, @"\s+", "");



            //Building
            List<GH_ObjectWrapper> objLst = new List<GH_ObjectWrapper> { };
            if (!DA.GetDataList(1, objLst))
            {
                return;
            }

            if (objLst.Count > 0)
            {
                foreach (GH_ObjectWrapper a in objLst)
                {
                    // Any item that is not a Building ends the solve without setting outputs.
                    if (a.Value is Building)
                    {
                        Building bldg = a.Value as Building;
                        BLDG.Add(bldg);
                    }
                    else { return; }

                }
            }

            //get geometry
            DA.GetDataList(2, BLK);
            DA.GetDataList(3, AMB);

            string xmlSettings = null;
            DA.GetData(4, ref xmlSettings);
            if (xmlSettings != null)
            {
                // Connected XML settings replace setCon wholesale on every solve, so edits made
                // through the Settings dialog are overwritten on the next solve.
                setCon = SolverSettings.FromXml(xmlSettings);
            }
            setCon.PROJNAME = projname.Trim();

            if (!DA.GetData(5, ref TRIG))
            {
                return;
            }

            // The SolverShared is kept between solves and rebuilt only when none exists or its OF
            // is null.
            if (Solver == null)
            {
                Solver = new SolverShared(BLDG, BLK, AMB, setCon);
            }
            else if (Solver.OF == null)
            {
                Solver = new SolverShared(BLDG, BLK, AMB, setCon);
            }

            Solver.set_THE_ID(); //probably unnecessary

            //back to run!
            if (!simCompleted && TRIG)
            {
                // Start is given OutFormClosing_RefreshDownstream as a FormClosing handler. It is
                // skipped during the re-solve that this handler triggers.
                Solver.Start(new FormClosingEventHandler(this.OutFormClosing_RefreshDownstream));
            };

            DA.SetDataList(0, BLDG);
            // The path has the form PROJDIR\NAME\NAME.udx, for example
            // <PROJDIR>\MyProject\MyProject.udx.
            DA.SetData(1, setCon.PROJDIR + @"\" + setCon.PROJNAME + @"\" + setCon.PROJNAME + ".udx");
            DA.SetData(2, setCon.XMLify());

        }

        /// <summary>
        /// When the form closes, the component re-solves so downstream components pick up results,
        /// unless CB_LockSolver is set. simCompleted is true only for the duration of that
        /// ExpireSolution call.
        /// </summary>
        public void OutFormClosing_RefreshDownstream(object sender, FormClosingEventArgs e)
        {
            simCompleted = true;
            if (!setCon.CB_LockSolver)
                ExpireSolution(true);
            simCompleted = false;
        }

        public override bool Write(GH_IWriter writer)
        {
            // Settings are stored as XML under the key "settings" so they persist with the
            // document; Read restores them from the same key.
            writer.SetString("settings", setCon.XMLify());
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            setCon = SolverSettings.FromXml(reader.GetString("settings"));
            return base.Read(reader);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("C1E802B1-2A00-4DCB-B343-79C3D291DD67"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and acces them like this:
                return Properties.Resources.risingsun;
            }
        }


        public class Attributes_Custom : GH_ComponentAttributes
        {
            public Attributes_Custom(GH_Component owner)
              : base(owner)
            {

            }

            /// <summary>
            /// The component box is extended by 22 pixels, and the button fills that strip inset by
            /// 2 pixels on each side. For bounds at Y 100 with height 60, the box becomes 82 high
            /// and the button spans Y 162 to 180.
            /// </summary>
            protected override void Layout()
            {
                base.Layout();

                Rectangle rec0 = GH_Convert.ToRectangle(Bounds);
                rec0.Height += 22;

                Rectangle rec1 = rec0;
                rec1.Y = rec1.Bottom - 22;
                rec1.Height = 22;
                rec1.Inflate(-2, -2);

                Bounds = rec0;
                ButtonBounds = rec1;
            }

            private Rectangle ButtonBounds
            {
                get;
                set;
            }

            protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
            {
                base.Render(canvas, graphics, channel);

                if (channel == GH_CanvasChannel.Objects)
                {
                    // The button is drawn only on the Objects channel, on top of the base
                    // component, as a black text capsule labelled Settings.
                    GH_Capsule button = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, GH_Palette.Black, "Settings", 2, 0);
                    button.Render(graphics, Selected, Owner.Locked, false);
                    button.Dispose();
                }
            }
            public event Button_Handler MouseDownEvent;
            public delegate void Button_Handler(object sender);

            public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // A left click inside the button raises MouseDownEvent and is marked handled
                    // only when a subscriber exists. Any other click falls through to the base
                    // attributes.
                    if (((RectangleF)ButtonBounds).Contains(e.CanvasLocation))
                    {
                        if (MouseDownEvent != null) { MouseDownEvent(this); return GH_ObjectResponse.Handled; }
                    }
                }
                return base.RespondToMouseDown(sender, e);
            }



        }


    }
}
