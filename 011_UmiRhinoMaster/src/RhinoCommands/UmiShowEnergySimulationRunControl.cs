/*
 * Shows the shared energy simulation control window and reports success; it uses none of its
 * arguments and, in ScriptRunner style, can be run from scripts.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy.SimulationControlInterface;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("8bf39c53-129e-4a60-b957-c707b6ad0f63")]
    [CommandStyle(Style.ScriptRunner)]
    public class UmiShowEnergySimulationRunControl : UmiCommand
    {
        public override string EnglishName => nameof(UmiShowEnergySimulationRunControl);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            SimulationControlWindow.Instance.Show();
            return Result.Success;
        }
    }
}
