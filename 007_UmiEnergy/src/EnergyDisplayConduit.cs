/*
 * Draws a set of meshes shaded in the Rhino viewport foreground through one shared instance, which
 * is created the first time the class is used. Callers swap in a new mesh collection to change
 * what is drawn.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Umi.Energy
{
    internal class EnergyDisplayConduit : DisplayConduit
    {
        private ICollection<Mesh> shoeboxes = new List<Mesh>();
        /// <summary>
        /// One default material is shared by every mesh drawn.
        /// </summary>
        private static readonly DisplayMaterial mat = new DisplayMaterial();

        static EnergyDisplayConduit()
        {
            Instance = new EnergyDisplayConduit();
        }

        public static EnergyDisplayConduit Instance { get; }

        public ICollection<Mesh> Shoeboxes
        {
            get
            {
                return shoeboxes;
            }
            set
            {
                // Null is rejected so that DrawForeground can loop without a check. An empty
                // collection simply draws nothing.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                shoeboxes = value;
            }
        }

        protected override void DrawForeground(DrawEventArgs e)
        {
            base.DrawForeground(e);

            foreach (var mesh in Shoeboxes)
            {
                e.Display.DrawMeshShaded(mesh, mat);
            }
        }
    }
}
