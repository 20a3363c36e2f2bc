/*
 * Implements a tree of rectangular canvas controls. Each control keeps two rectangles: local
 * bounds relative to its parent's global location, and global bounds on the canvas. Setting either
 * one recomputes the other and pushes the change down to all descendants. Children register with
 * their parent on construction or reparenting. Drawing and access to the owning component walk
 * this same tree, drawing downward and asking upward.
 */
using System;
using System.Collections.Generic;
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


using Rhino.Geometry;
using Rhino;
using Rhino.Display;




namespace UrbanDaylight
{
    public class UD_Control : UD_IControl
    {

        protected UD_IControl _Parent;

        //Location in information of a control
        protected RectangleF _lBounds = new RectangleF(0, 0, 10, 10); //always local to parent
        protected RectangleF _gBounds = new RectangleF(0, 0, 10, 10); //project on the font-end

        //others
        public Color c = Color.Gray;

        //Children
        protected List<UD_Control> _Children = new List<UD_Control>();

        #region constructor

        /// <summary>
        /// The parent is stored before SetLocalPositioning so that gOrigin can read the parent's
        /// location. The control also adds itself to the parent's child list.
        /// </summary>
        public UD_Control(UD_IControl _parent, float _lX, float _lY, float _w, float _h)
        {
            _Parent = _parent;
            if (_Parent != null)
            {
                _Parent.gChildren.Add(this);
            }
            SetLocalPositioning(_lX, _lY, _w, _h);
        }

        #endregion 

        #region children Management

        public List<UD_Control> gChildren
        {
            get { return _Children; }
        }

        #endregion

        #region localLocation and boundsmanagement

        public void SetLocalPositioning(float _lX, float _lY, float _w, float _h)
        {
            _lBounds = new RectangleF(_lX, _lY, _w, _h);
            UpdateGLocation();
        }

        public void SetGlobalPositioning(float _gX, float _gY, float _w, float _h)
        {
            _gBounds = new RectangleF(_gX, _gY, _w, _h);
            UpdateLLocation();
        }

        #endregion

        #region parent managmeent

        public UD_IControl gParent
        {
            get { return _Parent; }

            set
            {
                // Reparenting removes the control from the old parent's list and adds it to the
                // new one. Global bounds are then recomputed from the unchanged local bounds, so
                // the control moves with its new parent.
                if (_Parent == value)
                    return; //no changes

                if (_Parent != null)
                    _Parent.gChildren.Remove(this);

                _Parent = value;

                if (_Parent != null)
                    _Parent.gChildren.Add(this);

                UpdateGLocation();
            }
        }
        #endregion

        #region Object Location Communication 

        public void UpdateChildrenLocations()
        {
            foreach (UD_Control _UI in _Children)
            {
                _UI.UpdateGLocation();
            }
        }

        /// <summary>
        /// Global bounds follow from local ones. With the parent at (100, 50) and local location
        /// (10, 5), the global location is (110, 55). Children are updated next, and each recurses
        /// into its own children, so the whole subtree moves.
        /// </summary>
        public void UpdateGLocation()
        {
            _gBounds.Width = _lBounds.Width;
            _gBounds.Height = _lBounds.Height;
            _gBounds.Location = Local2Global(_lBounds.Location);
            UpdateChildrenLocations();
        }

        /// <summary>
        /// Derives local bounds from the global ones, keeping the control where it is on the
        /// canvas, then recomputes its children.
        /// </summary>
        public void UpdateLLocation()
        {
            _lBounds.Width = _gBounds.Width;
            _lBounds.Height = _gBounds.Height;
            _lBounds.Location = Global2Local(_gBounds.Location);
            UpdateChildrenLocations();
        }

        /// <summary>
        /// Width and Height set both rectangles directly. Children are not updated, since their
        /// positions depend only on the parent's location.
        /// </summary>
        public float Width
        {
            get { return _lBounds.Width; }

            set { _lBounds.Width = value; _gBounds.Width = value; }
        }
            public float Height
    {
        get { return _lBounds.Height; }

        set { _lBounds.Height = value; _gBounds.Height = value; }
    }

        public PointF gLocation
        {
            get { return _gBounds.Location; }

            // Setting gLocation goes through gX and then gY, so children are updated twice.
            set { gX = value.X; gY = value.Y; }
        }

        public PointF lLocation
        {
            get { return _lBounds.Location; }

            set { lX = value.X; lY = value.Y; }
        }


        public PointF Local2Global(PointF _p)
        {
            return new PointF(_p.X + gOrigin.X, _p.Y + gOrigin.Y);
        }

        public PointF Global2Local(PointF _p)
        {

            return new PointF(_p.X - gOrigin.X, _p.Y - gOrigin.Y);
        }

        /// <summary>
        /// Returns the parent's global location, or (0, 0) for a control without a parent, where
        /// local and global coordinates are therefore equal.
        /// </summary>
        public PointF gOrigin
        {
            get
            {
                if (_Parent != null)
                    return _Parent.gLocation;
                return new PointF(0, 0);
            }
        }

        public float gX
        {
            get { return _gBounds.X; }
            set { _gBounds.X = value; _lBounds.X = value - gOrigin.X; UpdateChildrenLocations(); }
        }
        public float gY
        {
            get { return _gBounds.Y; }
            set { _gBounds.Y = value; _lBounds.Y = value - gOrigin.Y; UpdateChildrenLocations(); }
        }
        public float lX
        {
            get { return _lBounds.X; }
            set { _lBounds.X = value; _gBounds.X = gOrigin.X + value; UpdateChildrenLocations(); }
        }
        public float lY
        {
            get { return _lBounds.Y; }
            set { _lBounds.Y = value; _gBounds.Y = gOrigin.Y + value; UpdateChildrenLocations(); }
        }

        public RectangleF lBounds
        {
            get { return _lBounds; }
            set { _lBounds = value; UpdateGLocation(); }
        }

        public RectangleF gBounds
        {
            get { return _gBounds; }
            set { _gBounds = value; UpdateLLocation(); }
        }
        #endregion
        #region drawing and render

        public virtual void Render(GH_Canvas canvas, System.Drawing.Graphics graphics)
        {
            graphics.FillRectangle(new System.Drawing.SolidBrush(c), _gBounds);
        }

        #endregion

        #region object Interaction
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            return GH_ObjectResponse.Ignore;
        }


        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            return GH_ObjectResponse.Ignore;
        }


        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            return GH_ObjectResponse.Ignore;
        }

        #endregion

        #region screen management

        /// <summary>
        /// The root attributes and component are found by asking up the parent chain. A control
        /// with no parent returns null, and ExpireDisplay then does nothing.
        /// </summary>
        public GH_ComponentAttributes RootAttributes
        {
            get
            {
                if (gParent == null) return null;
                return gParent.RootAttributes;
            }
        }

        public IGH_Component RootComponent
        {
            get
            {
                if (gParent == null) return null;
                return gParent.RootComponent;
            }
        }

        public void ExpireDisplay()
        {
            if (RootComponent != null)
                RootComponent.OnDisplayExpired(true);
        }
        #endregion 
        #region draw
        /// <summary>
        /// Draws this control before its children, depth first, so children paint over their
        /// parent.
        /// </summary>
        public void DrawMe(GH_Canvas canvas, Graphics graphics)
        {
            //parent
            Render(canvas, graphics);

            //children
            foreach (UD_Control _C in _Children)
            {
                _C.DrawMe(canvas, graphics);
            }
        }



        #endregion

    }
}
