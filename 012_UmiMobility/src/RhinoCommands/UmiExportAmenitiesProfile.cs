/*
 * Serialises the project's amenities profile to indented JSON, asks for a destination path and
 * writes the JSON there. Interactive runs ask through a save dialog and scripted runs ask on the
 * command line. Both return a GetPathResult that pairs the path with the prompt's Result. Any
 * exception in these steps is reported on the command line and returned as Failure.
 */
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Umi.Mobility.Amenities;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.Mobility.RhinoCommands
{
    [Guid("89A49181-838D-418A-BB8B-6F734F6E7B20")]
    public class UmiExportAmenitiesProfile : UmiCommand
    {
        public override string EnglishName => "UmiExportAmenitiesProfile";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                // Serialising happens before the prompt, so a serialisation error fails the
                // command without ever asking for a path.
                var settings = JsonConvert.SerializeObject(
                    context.ModuleProjectSettings.Get<AmenitiesProfile>(),
                    Formatting.Indented);

                var pathResult = mode == RunMode.Interactive
                    ? GetPathInteractive()
                    : GetPathScripted();
                // A cancelled or failed prompt passes its own Result straight back, and nothing is
                // written.
                if (pathResult.Result != Result.Success)
                {
                    return pathResult.Result;
                }

                // WriteAllText replaces any existing file at this path.
                File.WriteAllText(pathResult.Path, settings);
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("UMI mobility error: Could not export amenities profile (" + ex.Message + ")");
                return Result.Failure;
            }
        }

        /// <summary>
        /// Carries the chosen path together with the prompt outcome. Path is null when the dialog
        /// is cancelled.
        /// </summary>
        private class GetPathResult
        {
            public GetPathResult(string path, Result result)
            {
                Path = path;
                Result = result;
            }

            public string Path { get; }

            public Result Result { get; }
        }

        private GetPathResult GetPathInteractive()
        {
            var dlg = new SaveFileDialog
            {
                Title = "Specify profile destination",
                Filter = "UMI amenities profile (*.uap)|*.uap"
            };

            var success = dlg.ShowSaveDialog();
            if (!success)
            {
                return new GetPathResult(null, Result.Cancel);
            }

            return new GetPathResult(dlg.FileName, Result.Success);
        }

        private GetPathResult GetPathScripted()
        {
            var output = System.String.Empty;
            var result = RhinoGet.GetString("Specify output path:", false, ref output);
            return new GetPathResult(output, result);
        }
    }
}
