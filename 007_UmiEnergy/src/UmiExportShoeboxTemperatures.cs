/*
 * Rhino command that writes the current thermal comfort regions to a CSV file, one row per region
 * with its building id, area weight and temperatures. RunCommand stops early when no umi context
 * is loaded. Otherwise it takes the target path from a save dialog in interactive runs or from a
 * typed string in scripted runs, and both routes end in Export. Any exception is printed to the
 * command line and returned as Failure.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Microsoft.Win32;
using System.Windows;
using Umi.RhinoServices.Context;

namespace Umi.Energy
{
    [System.Runtime.InteropServices.Guid("C860389D-0238-4052-B6E1-CA1CD2AD5826")]
    public class UmiExportShoeboxTemperatures : Command
    {
        public override string EnglishName
        {
            get { return "UmiExportShoeboxTemperatures"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                if (UmiContext.Current == null)
                {
                    RhinoApp.WriteLine("No umi project is loaded");
                    return Result.Nothing;
                }

                return mode == RunMode.Interactive ? RunInteractive() : RunScripted();
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("umi export error: " + ex.Message);
                return Result.Failure;
            }
        }

        private void Export(string path)
        {

            // Creating the StreamWriter this way overwrites any existing file at the path.
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.WriteLine("Building id,Area weight,Temperatures");
                foreach (ThermalComfortRegion t in ThermalComfort.CurrentRegions)
                {
                    sw.Write($"{t.ParentBuildingId},{t.AreaWeight},");
                    // Each temperature becomes its own comma-separated column, so rows vary in
                    // width. A region whose Temperature is null gets a single "?" instead.
                    sw.WriteLine(t.Temperature == null ? "?" : String.Join(",", t.Temperature));
                }
            }
        }

        private Result RunInteractive()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                Title = "Choose export location",
                Filter = "*.csv files|*.csv"
            };
            // ShowDialog returns a nullable bool, so both false and null count as a cancel.
            var wasOk = saveFileDialog.ShowDialog();
            if (wasOk != true)
                return Result.Cancel;
            else
                Export(saveFileDialog.FileName);
            return Result.Success;
        }

        private Result RunScripted()
        {
            string path = null;
            // Passing false means an empty answer is not accepted. A cancelled or failed prompt
            // returns its result unchanged, and nothing is written.
            var res = RhinoGet.GetString("Enter export path", false, ref path);
            if(res != Result.Success)            
            {
                return res;
            }
            Export(path);
            return Result.Success;
        }
    }
}
