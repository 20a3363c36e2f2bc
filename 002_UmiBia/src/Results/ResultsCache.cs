/*
 * Holds the current farm simulation results keyed by building id in one shared instance, and turns
 * them into per-crop and per-color summaries. RebuildFrom fills the cache from a context,
 * replacing its contents, and then raises Updated. ByCrop joins the known vegetables to the cached
 * results by name. ByCropGroup groups those per-crop results by color.
 */
using Umi.Bia.Extensions;
using Umi.RhinoServices.Context;

namespace Umi.Bia.Results
{
    public class ResultsCache
    {
        public static ResultsCache Instance { get; } = new();

        public IEnumerable<IFarmSimulationResults> All => cache.Values;

        public event EventHandler Updated;

        public IEnumerable<CropResults> ByCrop(VegetableManager vegetables,
                                               int consumers,
                                               double carbonPerKilowattHour,
                                               double costPerKilowattHour)
        {
            // GroupJoin yields one CropResults for every known vegetable, including vegetables
            // with no results, which get an empty array. Results whose CropName matches no
            // vegetable are left out. The query is lazy, so it reads the cache when it is
            // enumerated.
            return vegetables.KnownVegetables.
                              GroupJoin(All,
                                        v => v.Name,
                                        r => r.CropName,
                                        (v, rs) => new CropResults(v,
                                                                   rs.Sum(r => r.Workers),
                                                                   consumers,
                                                                   carbonPerKilowattHour,
                                                                   costPerKilowattHour,
                                                                   rs.ToArray()));
        }

        public IEnumerable<CropGroupResults> ByCropGroup(VegetableManager vegetables,
                                                         int consumers,
                                                         double carbonPerKilowattHour,
                                                         double costPerKilowattHour)

        {
            // GroupBy never produces an empty group, and each group shares one color, so the
            // CropGroupResults checks hold.
            return ByCrop(vegetables, consumers, carbonPerKilowattHour, costPerKilowattHour)
                  .GroupBy(r => r.CropColor)
                  .Select(rs => new CropGroupResults(rs.ToArray()));
        }

        public void RebuildFrom(UmiContext context)
        {
            var results = context.GetObjects<LoadedFarmSimulationResults>();
            // ToDictionary throws ArgumentException if two buildings share an Id.
            var buildingIdToVegetableName = context.Buildings.All.ToDictionary(b => b.Id, b => b.VegetableName());

            cache.Clear();
            foreach (var result in results)
            {
                // Results with no matching building, or whose building has no vegetable name, are
                // left out of the cache.
                if (!buildingIdToVegetableName.TryGetValue(result.ObjectId, out var name) || name is null)
                    continue;

                result.CropName = name;
                // Dictionary.Add throws ArgumentException if two results share an ObjectId.
                cache.Add(result.ObjectId, result);
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        public IFarmSimulationResults TryGet(Guid id)
        {
            return cache.TryGetValue(id, out var result) ? result : null;
        }

        public IEnumerable<IFarmSimulationResults> TryGet(IEnumerable<Guid> ids)
        {
            // Unknown ids are skipped, and results are produced lazily as the sequence is
            // enumerated.
            foreach (var id in ids)
                if (cache.TryGetValue(id, out var result) && result is not null)
                    yield return result;
        }

        private readonly Dictionary<Guid, IFarmSimulationResults> cache = new();
    }
}
