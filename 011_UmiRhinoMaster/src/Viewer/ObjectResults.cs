using System;
using System.Collections.Generic;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.Viewer
{
    /// <summary>
    /// The stored results of one object, with the floor area and occupancy of its building in the
    /// current project (null for objects that are not buildings there).
    /// </summary>
    public class ObjectResults
    {
        public ObjectResults(Guid id, string name, Dictionary<MetricIdentifier, IList<double>> data)
        {
            Id = id;
            Name = name;
            Data = data;
            var building = UmiContext.Current?.Buildings.TryGet(id);
            Area = building?.GrossFloorArea;
            Occupancy = building?.Occupancy;
        }

        public Guid Id { get; }
        public string Name { get; }
        /// <summary>The name, or the id for an unnamed object.</summary>
        public string Identifier => string.IsNullOrWhiteSpace(Name) ? Id.ToString() : Name;
        public IDictionary<MetricIdentifier, IList<double>> Data { get; }
        public double? Area { get; }
        public int? Occupancy { get; }

        public class GuidComparer : IEqualityComparer<ObjectResults>
        {
            public bool Equals(ObjectResults x, ObjectResults y) => x?.Id == y?.Id;
            public int GetHashCode(ObjectResults obj) => obj.Id.GetHashCode();
        }
    }
}
