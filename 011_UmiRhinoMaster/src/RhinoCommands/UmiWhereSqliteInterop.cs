/*
 * Implements a diagnostic Rhino command that finds the loaded System.Data.SQLite assembly and
 * checks whether its native SQLite.Interop.dll sits beside it, either in the same folder or in an
 * x64 subfolder. The outcome is written to the command line. Not finding the assembly at all is
 * reported as Success, because it may simply not be loaded until a project is opened.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("E4ADB5E9-85EE-4788-89ED-5830921C68CE")]
    public class UmiWhereSqliteInterop : Rhino.Commands.Command
    {
        public override string EnglishName => "UmiWhereSqliteInterop";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var sqlite = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "System.Data.SQLite");
            if (sqlite is null)
            {
                RhinoApp.WriteLine("UMI: System.Data.SQLite is not loaded. (Try opening a project to load it.)");
                return Result.Success;
            }

            RhinoApp.WriteLine($"UMI: System.Data.SQLite is loaded from {sqlite.Location}");

            var sqliteDir = Path.GetDirectoryName(sqlite.Location);
            if (sqliteDir is null)
            {
                RhinoApp.WriteLine("UMI internal error: System.Data.SQLite does not appear to be loaded from an identifiable directory!");
                return Result.Failure;
            }

            bool interopPresent = File.Exists(Path.Combine(sqliteDir, "SQLite.Interop.dll")) || File.Exists(Path.Combine(sqliteDir, "x64", "SQLite.Interop.dll"));
            // This is an exact, case-sensitive comparison against the fixed installation folder,
            // so any other spelling or a trailing separator counts as a non-standard location.
            bool isGlobalPath = sqliteDir == @"C:\UMI";

            // When the interop file is present, the final branch is taken whatever the location.
            // The two warning branches differ only in whether the assembly came from the
            // installation folder.
            if (!interopPresent & isGlobalPath)
            {
                RhinoApp.WriteLine("UMI warning: SQLite.Interop.dll was not found in the same directory as the loaded System.Data.SQLite.dll. Please repair your UMI installation.");
            }
            else if (!interopPresent && !isGlobalPath)
            {
                RhinoApp.WriteLine("UMI warning: SQLite.Interop.dll was not found in the same directory as the loaded System.Data.SQLite.dll, which is not the standard UMI installation directory. If this directory contains a third-party UMI module, the module may have been authored incorrectly. Try deleting the copy of System.Data.SQLite referenced above and restarting Rhino. If this fixes your problem, please contact the module author; otherwise, contact UMI support.");
            }
            else
            {
                RhinoApp.WriteLine("UMI: Located SQLite.Interop.dll successfully.");
            }

            return Result.Success;
        }
    }
}
