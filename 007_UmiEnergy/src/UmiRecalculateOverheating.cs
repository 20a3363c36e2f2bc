/*
 * Rhino command that asks the energy plug-in singleton to recompute thermal comfort. Any exception
 * is caught, printed to the command line and turned into a Failure result.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;


namespace Umi.Energy
{
    [System.Runtime.InteropServices.Guid("1324DBD3-D76F-43B3-B251-ADF1E684799F")]
    public class UmiRecalculateOverheating : Command
    {
        public override string EnglishName
        {
            get { return "UmiRecalculateOverheating"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                EnergyPlugIn.Instance.UpdateThermalComfort();
                return Result.Success;
                
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("UMI internal error: " + ex.Message);
                return Result.Failure;
            }
        }
    }
}
