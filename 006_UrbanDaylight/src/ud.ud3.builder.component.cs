/*
 * Turns Grasshopper geometry into Building objects for the simulation and outputs the settings
 * used to build them. SolveInstance casts each input item to a Brep. It wraps each Brep in a
 * Building with the setCon settings and the active document's absolute tolerance, and referenced
 * geometry also carries its Rhino object ID. setCon is shared by three paths: the Settings button
 * passes it by reference to a modal GeoParametersInput dialog, the optional SET input replaces it
 * with parsed XML, and Write/Read store it in the Grasshopper file. The nested attributes class
 * adds the button strip under the component and raises an event when it is left-clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Rhino.Geometry;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using Rhino.Collections;
using UrbanDaylightLib;
using Rhino;
using UrbanDaylight.Properties;

namespace UrbanDaylight
{
    public class UD3_Builder : GH_Component
    {

        public GeoParametersInput inputForm;
        Attributes_Custom ac;

        /// <summary>
        /// Starts as a default BuildingSettings so the component can solve before any dialog,
        /// override or saved file supplies one. FromXml in SolveInstance and Read replaces it whole
        /// rather than merging.
        /// </summary>
        UrbanDaylightLib.BuildingSettings setCon = new UrbanDaylightLib.BuildingSettings();

        /// <summary>
        /// Initializes a new instance of the UD3_Builder class.
        /// </summary>
        public UD3_Builder()
          : base("Geometry Builder", "Builder", "Build up simulation geometry", "UD", "Simulation")
        {
        }

        //form closing events
        private void inputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the field lets the button open a dialog again, and expiring the solution
            // rebuilds the Buildings with whatever settings the form left in setCon.
            inputForm = null;
            ExpireSolution(true);
        }

        private void b2_MouseDownEvent(object sender)
        {
            // A dialog opens only while no form is recorded in inputForm.
            if (inputForm == null)
            {
                // The settings are passed by reference so the dialog can edit or replace setCon
                // directly.
                inputForm = new GeoParametersInput(ref setCon);
                // ShowDialog is modal, so the following lines run only after the user closes the
                // form.
                inputForm.ShowDialog();
                inputForm = null;
                // Re-solving here applies the edited settings to freshly built Buildings.
                ExpireSolution(true);
            }
        }
        public override void CreateAttributes()
        {
            ac = new Attributes_Custom(this);
            // This handler runs only when Attributes_Custom sees a left click inside its button
            // rectangle.
            ac.MouseDownEvent += new Attributes_Custom.Button_Handler(b2_MouseDownEvent);

            // initialize attributes
            m_attributes = ac;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Analysis", "GEO", "Analysis Geometry: Volumetric representation (Brep) of the floors of the buildings", GH_ParamAccess.list);
            pManager.AddTextParameter("Optional Settings", "SET", "Optional Settings in XML format to override GUI settings", GH_ParamAccess.item);
            // Making SET optional lets the component solve with the GUI settings when nothing is
            // connected.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Buildings", "BLDG", "Data collection of building geometry");
            pManager.Register_GenericParam("UI Settings in XML format", "SET", "UI Settings in XML format");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {   
            string settingOverride = null;
            
  
            List<IGH_GeometricGoo> bldgs = new List<IGH_GeometricGoo>();
            // Without geometry on GEO the solve ends here and neither output is set.
            if (!DA.GetDataList(0, bldgs)) return;
            if (bldgs == null) return;

            DA.GetData(1, ref settingOverride);

            if (settingOverride != null)
            {
                // The override is stored in setCon, so it is also what the dialog later shows and
                // what Write saves with the file.
                setCon = UrbanDaylightLib.BuildingSettings.FromXml(settingOverride);
            }

            List<Building> blds = new List<Building>();
            for (int i = 0; i < bldgs.Count; i++)
            {
                IGH_GeometricGoo bldg = bldgs[i];
                if (bldg != null)
                {
                    // Referenced items are checked against the active Rhino document before
                    // conversion; each failure adds a warning naming the item index and skips only
                    // that item.
                    if (bldg.IsReferencedGeometry)
                    {
                        Guid objid = bldg.ReferenceID;
                        if (objid == Guid.Empty)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, i.ToString() + " Reference ID is blank.");
                            continue;
                        }
                           
                        // The ID is looked up in RhinoDoc.ActiveDoc, so a reference into another
                        // document is reported as no longer existing.
                        Rhino.DocObjects.ObjRef objref = new Rhino.DocObjects.ObjRef(RhinoDoc.ActiveDoc, objid);
                        if (objref.Object() == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Referenced object " + i.ToString() + " no longer exists in the current document.");
                            continue;
                        }
                        else if (objref.Object().Document == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Referenced object " + i.ToString() + " is not associated with a document.");
                            continue;
                        }
                        else
                        {
                            Brep brfg;
                            // An item that cannot cast to a Brep leaves brfg null and is dropped
                            // without a warning, here and in the branch below.
                            bldg.CastTo(out brfg);
                            if (brfg != null)
                            {
                                // This overload records objid with the Building; a default
                                // CancellationToken cannot be cancelled.
                                blds.Add(new Building(brfg, setCon, objid, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, new System.Threading.CancellationToken()));
                            }
                        }
                    }
                    else
                    {
                        Brep brfg;
                        bldg.CastTo(out brfg);
                        if (brfg != null)
                        {
                            // Geometry with no document reference is built with the overload that
                            // takes no object ID.
                            blds.Add(new Building(brfg, setCon, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, new System.Threading.CancellationToken()));
                        }
                    }
                }
            }
            // Only items that became Buildings are output, so output indices differ from input
            // indices once anything is skipped.
            DA.SetDataList(0, blds);
            // The XML reflects whichever settings this solve used, GUI or override, in the form
            // FromXml reads on SET.
            DA.SetData(1, setCon.XMLify());
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Storing the settings under the key "settings" keeps the GUI choices with the
            // definition; Read uses the same key.
            writer.SetString("settings", setCon.XMLify());
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            setCon = UrbanDaylightLib.BuildingSettings.FromXml(reader.GetString("settings"));
            return base.Read(reader);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.builderlogo;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A2648EFD-D88A-4A33-B0B3-8684FA515BB6"); }
        }


        /// <summary>
        /// Extends the standard component attributes with a 22-pixel button strip below the body
        /// and turns left clicks on it into MouseDownEvent.
        /// </summary>
        public class Attributes_Custom : Grasshopper.Kernel.Attributes.GH_ComponentAttributes
        {
            private Rectangle ButtonBounds { get; set; }
            public Attributes_Custom(GH_Component owner) : base(owner) { }

            protected override void Layout()
            {
                base.Layout();

                Rectangle rec0 = GH_Convert.ToRectangle(Bounds);
                // Example: base bounds at Y 100 with height 60 grow to height 82. The strip starts
                // at Bottom 182 minus 22, so Y 160, and Inflate(-2, -2) shrinks it to Y 162 and
                // height 18, with 2 pixels trimmed from each side.
                rec0.Height += 22;

                Rectangle rec1 = rec0;
                rec1.Y = rec1.Bottom - 22;
                rec1.Height = 22;
                rec1.Inflate(-2, -2);

                // Enlarging Bounds makes the component body cover the strip the button is drawn
                // in.
                Bounds = rec0;
                ButtonBounds = rec1;
            }
            protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
            {
                base.Render(canvas, graphics, channel);
                // Drawing only on the Objects channel stops the capsule being painted again on
                // other channels.
                if (channel == GH_CanvasChannel.Objects)
                {         
                    GH_Capsule button = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, GH_Palette.Black, "Settings", 2, 0);
                    button.Render(graphics, Selected, Owner.Locked, false);
                    // A new capsule is created on each render, so it is disposed as soon as it is
                    // drawn.
                    button.Dispose();
                }
            }

            public delegate void Button_Handler(object sender);
            public event Button_Handler MouseDownEvent;

            public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                // Only the left button is handled; other buttons, clicks outside the strip and a
                // click with no subscriber fall through to the default handling.
                if ((int)e.Button == (int)System.Windows.Forms.MouseButtons.Left)
                {
                    if (((RectangleF)ButtonBounds).Contains(e.CanvasLocation) && MouseDownEvent != null)
                    {
                        MouseDownEvent(this);
                        // Returning Handled reports the click as consumed by the button.
                        return GH_ObjectResponse.Handled;
                    }
                }
                return base.RespondToMouseDown(sender, e);
            }
        }
    }
}
