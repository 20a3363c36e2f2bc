/*
 * Starts a new UMI project from the active Rhino document by delegating to the ProjectStarter
 * service with the default EPW and template library paths.
 */
using System.Windows;
using Rhino;
using Rhino.Commands;
using Umi.Core;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("d2c36b33-bb56-4225-92ed-1d05e0ca58df")]
    [CommandStyle(Rhino.Commands.Style.ScriptRunner)]
    public class UmiNewProject : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiNewProject";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The throw expressions fail fast if either default path is null, before the starter
            // is called. The interactive flag is passed through, and the last argument is a
            // factory that maps a database path to a UmiDatabaseInterface.
            return ServiceContainer.SafeInstance.ProjectStarter.StartNewProjectFromActiveDoc(
                mode == RunMode.Interactive,
                DefaultPaths.Epw ?? throw new System.InvalidOperationException("UMI internal error: A default EPW path was not configured"),
                DefaultPaths.TemplateLibrary ?? throw new System.InvalidOperationException("UMI internal error: A default template library path was not configured"),
                "sdl-common",
                dbPath => new UmiDatabaseInterface(dbPath));
        }
    }
}
