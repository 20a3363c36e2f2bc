/*
 * Assembles a GeoJSON FeatureCollection describing an open project. CreateSummary first asks each
 * summary provider for project-level data, then groups buildings by name and turns each group into
 * one Feature. A Feature's geometry is the footprint polygons of its buildings, and its properties
 * come from every provider. Exceptions from project data and buildings lacking geometry become
 * entries in one shared warnings list, which is passed down through the feature-building calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Rhino.Geometry;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Summarization
{
    [SuppressMessage("Design", "CA1051:Do not declare visible instance fields", Justification = "Fields follow the GeoJSON specification")]
    internal class ProjectSummary
    {
        public string type => "FeatureCollection";

        public IDictionary<string, object> project { get; set; }

        public IReadOnlyCollection<Feature> features { get; set; }

        public IReadOnlyCollection<string> warnings { get; set; }
    }

    internal class ProjectSummaryFactory
    {
        private readonly IBuildingGeometryProvider geometryProvider;
        private readonly IReadOnlyCollection<ISummaryProvider> providers;

        public ProjectSummaryFactory(IBuildingGeometryProvider geometryProvider, IEnumerable<ISummaryProvider> providers)
        {
            this.geometryProvider = geometryProvider;
            // Copied once, so every summary uses the same provider set even if the source sequence
            // changes.
            this.providers = providers.ToArray();
        }

        public ProjectSummary CreateSummary(UmiContext context, double groundEps)
        {
            var warnings = new List<string>();

            var projectData = new Dictionary<string, object>();

            foreach (var provider in providers)
            {
                try
                {
                    // A provider returning null adds no entry; one that throws adds a warning, and
                    // the remaining providers still run.
                    var data = provider.ProjectData(context);

                    if (data is not null)
                    {
                        // Keyed by provider name, so two providers with the same name would leave
                        // only the later one's data.
                        projectData[provider.Name] = data;
                    }
                }
                catch (Exception e)
                {
                    warnings.Add($"Error getting project data for provider '{provider.Name}': {e.Message}");
                }
            }

            var groups = GroupByName(context.Buildings.All);

            // ToArray forces every feature, and so every warning, to be produced before the
            // summary is returned.
            var features = groups.Select(group => CreateFeature(group.ToArray(), context, groundEps, warnings)).ToArray();

            return new ProjectSummary
            {
                project = projectData,
                features = features,
                warnings = warnings
            };
        }

        private IEnumerable<IEnumerable<IUmiBuilding>> GroupByName(IEnumerable<IUmiBuilding> buildings)
        {
            // Buildings with a null name are never merged: each becomes its own one-building
            // group, while buildings sharing a non-null name form one group.
            var named = buildings.GroupBy(b => b.Name);

            foreach (var group in named)
            {
                if (group.Key is null)
                {
                    foreach (var building in group)
                    {
                        yield return Enumerable.Repeat(building, 1);
                    }
                }
                else
                {
                    yield return group;
                }
            }
        }

        private Feature CreateFeature(IReadOnlyCollection<IUmiBuilding> buildings, UmiContext context, double groundEps, ICollection<string> warnings)
        {
            // Runs before FeatureId, so an empty group fails with this method's ArgumentException
            // rather than with Aggregate's exception.
            var geometry = FeatureGeometry(buildings, groundEps, warnings);

            var id = FeatureId(buildings);

            var properties = from provider in providers
                             from p in provider.FeatureProperties(buildings, context)
                             select p;

            var feature = new Feature
            {
                id = id,
                geometry = geometry,
                properties = new Dictionary<string, object>()
            };

            // When providers emit the same property name, the later one overwrites the earlier.
            foreach (var p in properties)
            {
                feature.properties[p.Name] = p.Value;
            }

            return feature;
        }

        private MultiPolygon FeatureGeometry(IReadOnlyCollection<IUmiBuilding> buildings, double groundEps, ICollection<string> warnings)
        {
            if (!buildings.Any())
            {
                throw new ArgumentException("Cannot build a feature from zero buildings", nameof(buildings));
            }

            // Evaluated once into an array, so each missing-geometry warning is recorded exactly
            // once.
            var toBeRepresented = RemoveBuildingsWithoutRhinoObject(buildings, warnings).ToArray();

            if (!toBeRepresented.Any())
            {
                return null;
            }

            // With one building, a null from AsSolidBrep yields null geometry. For groups, null
            // Breps are skipped inside FromBreps, which can give fewer polygons or an empty
            // MultiPolygon.
            if (buildings.Count == 1)
            {
                var brep = geometryProvider.TryGetGeometry(toBeRepresented.Single().Id)?.AsSolidBrep();

                return brep is not null ? MultiPolygon.FromBrep(brep, groundEps) : null;
            }

            return MultiPolygon.FromBreps(from b in toBeRepresented
                                          select geometryProvider.TryGetGeometry(b.Id).AsSolidBrep(),
                                          groundEps);
        }

        private IEnumerable<IUmiBuilding> RemoveBuildingsWithoutRhinoObject(IEnumerable<IUmiBuilding> buildings, ICollection<string> warnings)
        {
            foreach (var b in buildings)
            {
                var hasRhinoObject = geometryProvider.TryGetGeometry(b.Id) is not null;

                if (!hasRhinoObject)
                {
                    warnings.Add($"Building {b.Id} has no geometry");
                    continue;
                }

                yield return b;
            }
        }

        private string FeatureId(IReadOnlyCollection<IUmiBuilding> buildings)
        {
            // XORs all building Guids together, so the id does not depend on order; one building
            // keeps its own Guid, and a Guid appearing twice cancels out.
            return buildings.Select(b => b.Id).Aggregate(XorGuids).ToString();
        }

        private static Guid XorGuids(Guid a, Guid b)
        {
            // Both arrays are 16 bytes in the same layout, so the byte-wise XOR converts back to a
            // valid Guid.
            var baBytes = a.ToByteArray();
            var bbBytes = b.ToByteArray();
            var resultBytes = new byte[baBytes.Length];

            for (var i = 0; i < baBytes.Length; i++)
            {
                resultBytes[i] = (byte)(baBytes[i] ^ bbBytes[i]);
            }

            return new Guid(resultBytes);
        }
    }
}
