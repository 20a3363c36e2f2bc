using System;
using System.Collections.Generic;
using System.Linq;
using Basilisk.Core;
using Rhino;
using Rhino.Commands;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace EmbodiedUmi
{
    /// <summary>
    /// Embodied energy and carbon of each building of a context, cumulated from year 0 through
    /// each later year, from its geometry (EBuilding) and its template's constructions.
    /// </summary>
    public static class Simulation
    {
        internal const string FloorArea = "SDL Lifecycle/Floor Area";
        internal const string FacadeEnergy = "SDL/Facade Embodied Energy";
        internal const string WindowEnergy = "SDL/Windows Embodied Energy";
        internal const string BuildingEnergy = "SDL/Building Embodied Energy";
        internal const string FacadeCarbon = "SDL/Facade Embodied CO2";
        internal const string WindowCarbon = "SDL/Windows Embodied CO2";
        internal const string BuildingCarbon = "SDL/Building Embodied CO2";

        /// <summary>
        /// The latest results by building id, which EmbodiedUmiPlugIn.Results hands to the panel.
        /// They are kept here so the classes that compute and colour them don't load the plug-in
        /// class.
        /// </summary>
        internal static IDictionary<string, UmiObject> Results { get; set; } = new Dictionary<string, UmiObject>();

        /// <summary>
        /// Years 0 to 99: the CSV export has room for 100 values a building.
        /// </summary>
        private const int Years = 100;

        /// <summary>
        /// Stores the results in the project and in Results, calling progress five times. A
        /// building that can't be computed is reported and left out; Failure if none could be.
        /// </summary>
        public static Result Simulate(UmiContext context, Action progress)
        {
            var buildings = context.Buildings.All.ToList();
            progress();

            var built = new List<(IUmiBuilding building, EBuilding geometry)>();
            foreach (var building in buildings)
            {
                try { built.Add((building, Build(building))); }
                catch (Exception e) { RhinoApp.WriteLine("Lifecycle: building {0} was skipped ({1}).", building.Name ?? building.Id.ToString(), e.Message); }
            }
            progress();

            var results = built.Select(x => UmiObject.Create(x.building.Name, x.building.Id.ToString(), Series(x.geometry))).ToList();
            progress();

            context.StoreObjects(results.ToList<IUmiObject>());
            progress();

            foreach (var result in results) Results[result.Id] = result;
            progress();

            return results.Any() ? Result.Success : Result.Failure;
        }

        /// <summary>
        /// The envelope and partitions come from the perimeter zone's constructions; interior and
        /// exposed floors both use its slab; the structure is taken under normal loads.
        /// </summary>
        private static EBuilding Build(IUmiBuilding building)
        {
            var template = building.Template;
            var c = template.Perimeter.Constructions;
            var wwr = new[] { building.WindowToWallRatioE, building.WindowToWallRatioN, building.WindowToWallRatioS, building.WindowToWallRatioW }.Average(x => x ?? 0);
            var slab = Assembly(c.Slab);
            var structure = new EStructureAssembly();
            structure.FromSLTemplate(template.Structure);
            var windows = new EMaterialAssembly();
            windows.FromSLTemplate(template.Windows.Construction);

            var result = new EBuilding();
            result.Build(building.Geometry.AsSolidBrep(), building.FloorToFloorDistanceRequested.Value, wwr, c.PartitionRatio,
                Assembly(c.Facade), Assembly(c.Ground), Assembly(c.Roof), slab, slab, windows, structure, Assembly(c.Partition));
            return result;
        }

        private static EMaterialAssembly Assembly(OpaqueConstruction construction)
        {
            var assembly = new EMaterialAssembly();
            assembly.FromSLTemplate(construction);
            return assembly;
        }

        private static IEnumerable<UmiDataSeries> Series(EBuilding b)
        {
            yield return new UmiDataSeries { Name = FloorArea, Data = new[] { b.FloorArea }, Units = "m2" };
            yield return Cumulative(FacadeEnergy, "kWh", b.FacEenergyAtYear);
            yield return Cumulative(WindowEnergy, "kWh", b.WinEenergyAtYear);
            yield return Cumulative(BuildingEnergy, "kWh", b.GetEenergyAtYearLST);
            yield return Cumulative(FacadeCarbon, "kgCO2", b.FacEcarbonAtYear);
            yield return Cumulative(WindowCarbon, "kgCO2", b.WinEcarbonAtYear);
            yield return Cumulative(BuildingCarbon, "kgCO2", b.GetEcarbonAtYearLST);
        }

        private static UmiDataSeries Cumulative(string name, string units, Func<double, double> atYear)
        {
            var data = new double[Years];
            double sum = 0;
            for (var year = 0; year < Years; year++) data[year] = sum += atYear(year);
            return new UmiDataSeries { Name = name, Data = data, Units = units, Resolution = "Yearly" };
        }
    }
}
