/*
 * Rhino command that builds the UMI layer structure in the active document through the layers
 * manager from the service container, and reports the outcome on the command line.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Runtime.InProcess;
using Rhino.UI;
using Umi.RhinoServices.Facades;
using Umi.RhinoMaster.Services;

namespace Umi.RhinoMaster.RhinoCommands;

[Guid("a08322d7-03ad-4944-bba5-7686810f242b")]
public class UmiCreateLayers : Command
{
    public override string EnglishName => "UmiCreateLayers";

    /// <summary>
    /// Public and parameterized so the layer manager and output can be substituted. A false return
    /// from CreateUmiLayers becomes Result.Failure, with a hint about an existing layer named
    /// 'umi'.
    /// </summary>
    public static Result Run(RhinoDoc doc, IUmiLayersManager builder, IRhinoFacade rhino)
    {
        if (builder.CreateUmiLayers(doc))
        {
            rhino.WriteLine("UMI layer structure created.");
            return Result.Success;
        }
        else
        {
            rhino.WriteLine(
                "UMI layer structure was not created. Make sure you have no layer named 'umi'.");
            return Result.Failure;
        }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        return Run(doc, ServiceContainer.SafeInstance.LayersManager, ServiceContainer.SafeInstance.RhinoFacade);
    }
}
