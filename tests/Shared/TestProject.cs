using Basilisk.Core;
using Rhino;
using Rhino.Commands;
using Umi.Core;
using Umi.RhinoServices;
using Umi.RhinoServices.AuxiliaryFiles;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Falsecoloring;
using Umi.RhinoServices.UmiEvents;
using Umi.RhinoServices.Workspaces;

// Test host shared by the plug-in test projects: a project opened in a folder of the test, commands run as Rhino runs them.
static class TestProject
{
    class Modified : IActiveDocModifiedSetter
    {
        public void SetActiveDocModified() => RhinoDoc.ActiveDoc.Modified = true;
    }

    /// <summary>A project context as ContextResolver builds one: its database, auxiliary files and workspaces in the folder.</summary>
    public static UmiContext Open(string dir, IEnumerable<IUmiBuilding> buildings = null, IBuildingResolver resolver = null, ProjectSettings settings = null,
        Library library = null, string libraryPath = null, string epw = null, UmiEventSource events = null, IFalsecolorer falsecolorer = null)
    {
        var modified = new Modified();
        events ??= new UmiEventSource();
        return new UmiContext(new BuildingStore(buildings ?? []), resolver, "Campus", new UmiDatabaseInterface(Path.Combine(dir, "umi.sqlite3")), settings ?? new ProjectSettings(),
            library, libraryPath, epw, Helpers.ParseEpwName(epw), new AuxiliaryFileStore(new FileSystem(), Directory.CreateDirectory(Path.Combine(dir, "sdl-common")).FullName, modified),
            modified, new WorkspaceService(dir, events, new WorkspaceFactory(new FileSystem())), events, falsecolorer ?? new Falsecolorer(null, RhinoDoc.ActiveDoc), null);
    }

    /// <summary>Runs the script as the host does and gives the result of its last command.</summary>
    public static Result Run(string script)
    {
        var result = Result.Nothing;
        EventHandler<CommandEventArgs> end = (_, e) => result = e.CommandResult;
        Command.EndCommand += end;
        try { RhinoApp.RunScript(script, false); }
        finally { Command.EndCommand -= end; }
        return result;
    }
}
