using System;
using EmbodiedUmi.Extensions;
using Umi.Core;
using Umi.RhinoServices.Buildings;

namespace EmbodiedUmi
{
    /// <summary>
    /// A building's stored lifecycle series. Creating one enters the building into the set that
    /// EVisualizationManager colours, until ClearResults.
    /// </summary>
    public class EBuildingColorResult
    {
        public EBuildingColorResult(IUmiBuilding building)
        {
            var data = Simulation.Results[building.Id.ToString()].Data;
            Id = building.Id;
            Name = building.Name ?? "";
            FloorArea = data[Simulation.FloorArea].Data[0];
            EEFacadeRes = data[Simulation.FacadeEnergy];
            EEWindowRes = data[Simulation.WindowEnergy];
            EEBuildingRes = data[Simulation.BuildingEnergy];
            ECFacadeRes = data[Simulation.FacadeCarbon];
            ECWindowRes = data[Simulation.WindowCarbon];
            ECBuildingRes = data[Simulation.BuildingCarbon];
            EVisualizationManager.Add(this);
        }

        public Guid Id { get; }
        public string Name { get; }
        public double FloorArea { get; }
        public UmiDataSeries EEFacadeRes { get; }
        public UmiDataSeries EEWindowRes { get; }
        public UmiDataSeries EEBuildingRes { get; }
        public UmiDataSeries ECFacadeRes { get; }
        public UmiDataSeries ECWindowRes { get; }
        public UmiDataSeries ECBuildingRes { get; }

        /// <summary>
        /// The value the panel shows for this building: cumulative to the year, facade plus windows
        /// or the whole building, per m2 of floor area or in total.
        /// </summary>
        internal double Value(bool carbon, string resType, string resNorm, int year)
        {
            var norm = resNorm == "Normalized (m2)" ? FloorArea : 1;
            if (resType == "Facade&Glazing")
                return ((carbon ? ECFacadeRes : EEFacadeRes).Data.ItemOrLast(year) + (carbon ? ECWindowRes : EEWindowRes).Data.ItemOrLast(year)) / norm;
            return (carbon ? ECBuildingRes : EEBuildingRes).Data.ItemOrLast(year) / norm;
        }
    }
}
