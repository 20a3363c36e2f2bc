/*
 * Switches the document's weather file to an EnergyPlus EPW file chosen by the user. Interactive
 * runs pick it with an open-file dialog, and scripted runs with a command-line prompt that
 * defaults to the current path; both call SetEpwPath. SetEpwPath parses the file for its location
 * and replaces UmiContext.Current with the result of WithWeatherFile. It then marks the document
 * modified and broadcasts the old and new values through WeatherFileSwitchNotifier.
 */
using System;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Weather;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("e34e2037-b1c5-4396-94f9-067e78f31c8b")]
    public class UmiImportWeatherFile : UmiCommand
    {
        public override string EnglishName
        {
            get
            {
                return "UmiImportWeatherFile";
            }
        }

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            if (mode == RunMode.Scripted)
            {
                return this.RunCommandScripted(doc, context);
            }

            return this.RunCommandInteractive(doc, context);
        }

        private Result RunCommandInteractive(RhinoDoc doc, UmiContext context)
        {
            var dialog = new OpenFileDialog
            {
                Title = "Select weather file",
                Filter = "EnergyPlus weather files (*.epw)|*.epw",
            };

            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so anything but true is treated as a cancel.
            if (result is not true)
            {
                return Result.Cancel;
            }

            // Only the switch itself is guarded; an exception from the dialog would propagate out
            // of the command.
            try
            {
                this.SetEpwPath(doc, context, dialog.FileName);

                return Result.Success;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(
                    $"Error importing the weather file: {ex.Message}",
                    "Error importing file",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return Result.Failure;
            }
        }

        private Result RunCommandScripted(RhinoDoc doc, UmiContext context)
        {
            var initialLocation = context.WeatherFilePath;
            var selectedLocation = initialLocation;
            // Unlike the template import, entering the current path again still re-reads the file
            // and raises the switch notification.
            Result result = RhinoGet.GetString("Enter weather file location:", false, ref selectedLocation);

            if (result != Result.Success)
            {
                return result;
            }

            try
            {
                this.SetEpwPath(doc, context, selectedLocation);

                return Result.Success;
            }
            catch (System.Exception ex)
            {
                RhinoApp.WriteLine("The selected file could not be read: {0}", ex.Message);

                return Result.Failure;
            }
        }

        /// <summary>
        /// The EPW is read before anything changes, so an unreadable file throws while the context,
        /// the modified flag and the listeners are all untouched. The old path and location are
        /// captured first so the event can report both sides of the switch.
        /// </summary>
        private void SetEpwPath(RhinoDoc doc, UmiContext context, string newPath)
        {
            var oldPath = context.WeatherFilePath;
            var oldLocation = context.WeatherFileName;
            var newLocation = EpwFile.Read(newPath).Location;

            // The value returned by WithWeatherFile becomes UmiContext.Current, so later code
            // reading the global sees the new weather file.
            UmiContext.Current = context.WithWeatherFile(newPath, newLocation);

            doc.Modified = true;

            WeatherFileSwitchNotifier.Instance.NotifyWeatherFileSwitched(new WeatherFileSwitchEventArgs(oldPath, oldLocation, newPath, newLocation));
        }
    }
}
