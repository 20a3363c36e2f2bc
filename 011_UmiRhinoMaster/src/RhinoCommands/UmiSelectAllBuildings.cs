/*
 * Selection command whose filter accepts only objects that are visible buildings in the current
 * context; with no current context or no matching building the filter returns false.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("8B36E810-493D-40CB-9172-5781982AC31D")]
    public class UmiSelectAllBuildings: SelCommand
    {
        public override string EnglishName => nameof(UmiSelectAllBuildings);

        protected override bool SelFilter(RhinoObject rhObj)
        {
            return UmiContext.Current?.Buildings.TryGet(rhObj.Id)?.IsVisible == true;
        }
    }
}
