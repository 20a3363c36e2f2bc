using System.IO;
using Newtonsoft.Json;
using Umi.RhinoServices.Context;

namespace Umi.Energy.ShoeboxWeights
{
    /// <summary>The shoebox weights of the open project, kept in its auxiliary file shoebox-weights.json.</summary>
    public static class ShoeboxWeightMaster
    {
        private const string FileName = "shoebox-weights.json";
        private static List<ShoeboxWeight> weights = new List<ShoeboxWeight>();

        public static ICollection<ShoeboxWeight> CurrentWeights => weights;

        public static void SetShoeboxWeights(IEnumerable<ShoeboxWeight> shoeboxWeights) => weights = shoeboxWeights.ToList();

        public static void AppendShoeboxWeights(IEnumerable<ShoeboxWeight> shoeboxWeights) => weights.AddRange(shoeboxWeights);

        public static void SaveShoeboxWeights(UmiContext context)
        {
            SetShoeboxPath(context);
            context.AuxiliaryFiles.StoreText(FileName, JsonConvert.SerializeObject(weights, Formatting.Indented));
        }

        public static void PurgeShoeboxWeights(UmiContext context)
        {
            foreach (var w in weights) context.AuxiliaryFiles.DeleteFile(BundleName(w));
            weights = new List<ShoeboxWeight>();
            context.AuxiliaryFiles.DeleteFile(FileName);
        }

        /// <summary>
        /// Points each weight at its model: with SaveIdfModelsInUmiBundle a copy in the project bundle (made while the
        /// simulation's file exists), else the simulation's file, the copy then leaving the bundle.
        /// </summary>
        public static void SetShoeboxPath(UmiContext context)
        {
            var inBundle = context.ProjectSettings.SaveIdfModelsInUmiBundle;
            foreach (var shoebox in weights.GroupBy(BundleName))
            {
                var idf = shoebox.First().IdfPath;
                if (!inBundle) context.AuxiliaryFiles.DeleteFile(shoebox.Key);
                else if (File.Exists(idf)) context.AuxiliaryFiles.StoreText(shoebox.Key, File.ReadAllText(idf));
                foreach (var w in shoebox) w.ShoeboxPath = inBundle ? context.AuxiliaryFiles.GetFullPath(shoebox.Key) : w.IdfPath;
            }
        }

        private static string BundleName(ShoeboxWeight w) => $"shoebox-{w.GroupId}-{w.Shoebox}.idf";
    }
}
