/*
 * Colors the given buildings in the active document using a per-building function that may return
 * no color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Falsecoloring
{
    internal interface IFalsecolorer
    {
        void FalsecolorActiveDoc(IEnumerable<IUmiBuilding> buildings, Func<IUmiBuilding, Color?> getColor);
    }
}
