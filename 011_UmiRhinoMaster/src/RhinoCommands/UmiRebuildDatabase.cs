/*
 * Rebuilds the active UMI database: copies its file into a new workspace, deletes the original
 * file, opens a new database interface at the original path and copies all objects and raw
 * settings back from the copy. The Rhino document is then marked modified, a context bound to the
 * new database is derived, buildings are re-resolved from the umi::Buildings layer tree and that
 * context becomes current. Interactive runs ask for confirmation first, and any exception is
 * printed to the command line and gives Failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Rhino;
using Rhino.Commands;
using Umi.Core;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("c762bd43-45e0-4b2e-b39f-063579e71b9d")]
    public class UmiRebuildDatabase : UmiCommand
    {
        public override string EnglishName => nameof(UmiRebuildDatabase);

        public override Result Run(RhinoDoc doc, UmiContext context, RunMode mode)
        {
            try
            {
                // Scripted runs skip the confirmation dialog and go straight to the rebuild.
                if (mode == RunMode.Interactive)
                {
                    var answer = MessageBox.Show("This command is for advanced use when the UMI database has been corrupted or needs to be migrated to a more recent schema. Are you sure you want to proceed?",
                        "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (answer != MessageBoxResult.Yes) return Result.Cancel;
                }

                RebuildDatabase(doc, context);
                return Result.Success;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error: " + ex.Message);
                return Result.Failure;
            }
        }

        private void RebuildDatabase(RhinoDoc doc, UmiContext context)
        {
            // The rebuild copies from this path and recreates the database at it, so a database
            // without a path cannot be handled.
            if (context.Database.Path == null)
                throw new Exception($"The active database has no path, so it cannot be rebuilt. Please report this error to UMI support.");

            var workspaces = ServiceContainer.SafeInstance.Workspaces;
            var rhinoFacade = ServiceContainer.SafeInstance.RhinoFacade;

            using (var ws = workspaces.CreateNew())
            {
                var tempFile = Path.Combine(ws.RootPath, "rebuilding.sqlite3");
                // The copy must come before the delete below because it is then the only source of
                // the data; File.Copy throws if the temp file already exists.
                File.Copy(context.Database.Path, tempFile);
                var oldDB = new UmiDatabaseInterface(tempFile);

                var originalPath = context.Database.Path;
                // The old file is removed first so the new interface opens at the original path
                // without the old contents.
                File.Delete(originalPath);
                var newDB = new UmiDatabaseInterface(originalPath);

                CopyData(newDB, oldDB);

                rhinoFacade.SetActiveDocModified();
                // The old context is left as it was; only the derived context carries the rebuilt
                // database.
                var newContext = context.WithDatabase(newDB);

                RegenerateBuildings(newContext, doc);
                // The new context becomes current only after buildings are regenerated, so if
                // resolving buildings throws, the previous context stays current.
                UmiContext.Current = newContext;
            }
        }

        private void CopyData(IUmiDatabaseInterface toDB, IUmiDatabaseInterface fromDB)
        {
            // ToArray reads every object from the copy before any are stored in the new database.
            toDB.StoreData(fromDB.GetObjects().Cast<IUmiObject>().ToArray());
            toDB.StoreRawSettings(fromDB.GetRawSettings());
        }

        private void RegenerateBuildings(UmiContext context, RhinoDoc doc)
        {
            var buildings = ServiceContainer.SafeInstance.BuildingResolver
                .ResolveBuildings(doc.LayerTreeObjects("umi::Buildings").Select(o => o.Id), context.BuildingSettings, context.TemplateLibrary)
                .ToArray();

            // Clearing before adding replaces the whole building list instead of merging it with
            // old entries.
            context.ClearBuildings();
            context.AddBuildings(buildings);
        }
    }
}
