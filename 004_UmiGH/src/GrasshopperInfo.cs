/*
 * Describes the plug-in assembly to Grasshopper: its name and author, an empty description and
 * contact, and no icon.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace UmiGH
{
    public class GrasshopperInfo : GH_AssemblyInfo
    {
        #region Properties
        public override string Name
        {
            get { return "Umi"; }
        }

        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override string Description
        {
            get { return ""; }
        }

        /// <summary>
        /// Grasshopper tells plug-in assemblies apart by this id, so it must stay the same between
        /// builds for saved files and components to resolve to this assembly.
        /// </summary>
        public override Guid Id
        {
            //Return a unique ID for this plug-in.
            get { return new Guid("19c6eec0-c0ff-4a3a-9d40-549b421f692d"); }
        }

        public override string AuthorName
        {
            get { return "UMI"; }
        }

        public override string AuthorContact
        {
            get { return ""; }
        }
        #endregion
    }
}
