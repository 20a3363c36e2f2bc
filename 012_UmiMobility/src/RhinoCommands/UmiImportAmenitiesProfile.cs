/*
 * Reads an amenities profile from a JSON file, chosen in a dialog or typed on the command line. It
 * stores the profile in the project's module settings and passes its name to the plug-in. Path
 * selection works the same way as in the export command. Any read, parse or storage error is
 * reported on the command line and returned as Failure.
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
    [Guid("E7835E69-12E4-4F14-A0E3-E5C73A2F37A0")]
    public class UmiImportAmenitiesProfile : UmiCommand
    {
        public override string EnglishName => "UmiImportAmenitiesProfile";

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                var pathResult = mode == RunMode.Interactive
                    ? GetPathInteractive()
                    : GetPathScripted();
                if (pathResult.Result != Result.Success)
                {
                    return pathResult.Result;
                }

                // A missing or unreadable file throws here and ends in the catch block below.
                var raw = File.ReadAllText(pathResult.Path);
                // A file that holds only the JSON literal null deserialises to null, and that null
                // is passed unchecked to the next two lines.
                var profile = JsonConvert.DeserializeObject<AmenitiesProfile>(raw);
                // The settings are stored before the plug-in name is updated. If that call throws,
                // the new profile stays stored but the command reports Failure.
                context.ModuleProjectSettings.Set<AmenitiesProfile>(profile);
                MobilityPlugIn.Instance.SetAmenitiesProfileName(profile.ProfileName);
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("UMI mobility error: Could not import amenities profile (" + ex.Message + ")");
                return Result.Failure;
            }
        }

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

        /// <summary>
        /// Cancelling the dialog gives a null path with Cancel, which Run returns before any file
        /// is opened.
        /// </summary>
        private GetPathResult GetPathInteractive()
        {
            var dlg = new OpenFileDialog
            {
                Title = "Select amenities profile",
                Filter = "UMI amenities profiles (*.uap)|*.uap"
            };

            var success = dlg.ShowOpenDialog();
            if (!success)
            {
                return new GetPathResult(null, Result.Cancel);
            }

            return new GetPathResult(dlg.FileName, Result.Success);
        }

        private GetPathResult GetPathScripted()
        {
            var output = System.String.Empty;
            var result = RhinoGet.GetString("Enter amenities profile path", false, ref output);
            return new GetPathResult(output, result);
        }
    }
}
