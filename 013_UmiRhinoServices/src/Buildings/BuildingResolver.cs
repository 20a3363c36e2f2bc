/*
 * Builds UMI building objects from Rhino object ids, pairing each resolved Rhino object with its
 * common building settings and, when the settings name a template present in the library, with
 * that template. Settings are either created on demand in the cache or only looked up, and ids
 * whose object cannot be resolved are skipped. Window-to-wall ratios are zeroed when the
 * building's known energy simulator does not use windows.
 */
using Basilisk.Core;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.ObjectSettings;

namespace Umi.RhinoServices.Buildings
{
    internal class BuildingResolver : IBuildingResolver
    {
        private readonly IRhinoFacade rhino;
        private readonly EnergySimulatorRegistrar simulatorRegistrar;

        public BuildingResolver(IRhinoFacade rhino, EnergySimulatorRegistrar simulatorRegistrar) {
            this.rhino = rhino;
            this.simulatorRegistrar = simulatorRegistrar;
        }

        public IEnumerable<IUmiBuilding> ResolveBuildings(IEnumerable<Guid> objectIds, IMutableObjectSettingsCache<CommonBuildingSettings> settingsCache, Library templateLibrary, bool createSettingsIfMissing = true) {
            // With createSettingsIfMissing false, TryGet may return null, and ResolveBuilding then
            // produces a bare building with no settings.
            Func<Guid, CommonBuildingSettings> getSettings = createSettingsIfMissing ? new Func<Guid, CommonBuildingSettings>(settingsCache.GetOrCreate) : settingsCache.TryGet;

            // This is an iterator, so no settings are created and no objects resolved until the
            // caller enumerates the result.
            foreach (Guid guid in objectIds) {
                CommonBuildingSettings settings = getSettings(guid);

                // Null settings, or a simulator name matching no known simulator, default to using
                // windows.
                bool useWindows = simulatorRegistrar.KnownSimulators.FirstOrDefault(sim => sim.Name == settings?.EnergySimulatorName)?.UsesWindows ?? true;

                RhinoObject obj = rhino.ResolveObject(guid);
                if (obj == null) {
                    continue;
                }

                yield return ResolveBuilding(obj, settings, templateLibrary, useWindows);
            }
        }

        private UmiBuilding ResolveBuilding(RhinoObject obj, CommonBuildingSettings settings, Library templateLibrary, bool useWindows) {
            if (settings == null) {
                return new UmiBuilding(obj);
            }

            // A null library, or no template with this name, falls through to the constructor that
            // takes only the template name.
            BuildingTemplate template = templateLibrary?.BuildingTemplates.FirstOrDefault(t => t.Name == settings.TemplateName);
            if (template != null) {
                return new UmiBuilding(
                    obj,
                    settings.EnergySimulatorName,
                    template,
                    settings.FloorToFloorHeight.Value,
                    useWindows ? settings.WindowToWallRatioE.Value : 0,
                    useWindows ? settings.WindowToWallRatioN.Value : 0,
                    useWindows ? settings.WindowToWallRatioRoof.Value : 0,
                    useWindows ? settings.WindowToWallRatioS.Value : 0,
                    useWindows ? settings.WindowToWallRatioW.Value : 0
                );
            }

            // Same values as above, but the building keeps just the template name string, so it
            // still records a template the library lacks.
            return new UmiBuilding(
                obj,
                settings.EnergySimulatorName,
                settings.TemplateName,
                settings.FloorToFloorHeight.Value,
                useWindows ? settings.WindowToWallRatioE.Value : 0,
                useWindows ? settings.WindowToWallRatioN.Value : 0,
                useWindows ? settings.WindowToWallRatioRoof.Value : 0,
                useWindows ? settings.WindowToWallRatioS.Value : 0,
                useWindows ? settings.WindowToWallRatioW.Value : 0
            );
        }
    }
}
