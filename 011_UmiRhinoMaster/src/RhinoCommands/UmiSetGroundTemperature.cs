/*
 * Prompts for the site's ground temperature in degrees Celsius, starting from the current project
 * value, and on success writes it back and marks the document modified; any other prompt result is
 * returned unchanged.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("B69929FC-AC8E-4820-BC27-B715F110C765")]
    public class UmiSetGroundTemperature : UmiCommand
    {
        public override string EnglishName => nameof(UmiSetGroundTemperature);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            var temp = context.ProjectSettings.GroundTemperatureInDegreesCelsius;
            // Input is limited to the range from -273.15, absolute zero, to 1500.
            var result = RhinoGet.GetNumber("Enter the site's ground temperature in degrees C", false, ref temp, -273.15, 1500);
            if (result == Result.Success)
            {
                context.ProjectSettings.GroundTemperatureInDegreesCelsius = temp;
                doc.Modified = true;
            }
            return result;
        }
    }
}
