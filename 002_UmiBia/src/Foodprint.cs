/*
 * Holds a named set of crop definitions. It is read from JSON text or from the foodprint.fpr
 * auxiliary file of a project, written as indented JSON, and also offered as a built-in four-crop
 * Default.
 */
using Newtonsoft.Json;
using System.Drawing;
using Umi.RhinoServices.Context;

namespace Umi.Bia
{
    public class Foodprint
    {
        public const string FilenameInBundle = "foodprint.fpr";

        public Foodprint(string name, Vegetable[] vegetables)
        {
            Name = name;
            Vegetables = vegetables;
        }
        public string Name { get; }
        public Vegetable[] Vegetables { get; }

        /// <summary>
        /// The properties have no setters, so Newtonsoft builds the object through the single
        /// constructor, matching JSON properties to its parameters by name; JSON text of null
        /// yields null.
        /// </summary>
        public static Foodprint LoadFrom(string json)
        {
            return JsonConvert.DeserializeObject<Foodprint>(json);
        }

        public static Foodprint LoadFrom(UmiContext context)
        {
            try
            {
                var path = context.AuxiliaryFiles.GetFullPath(FilenameInBundle);
                // A missing file returns null before any read is attempted.
                if (!System.IO.File.Exists(path))
                    return null;
                var json = System.IO.File.ReadAllText(path);
                return LoadFrom(json);
            }
            catch
            {
                // must return null rather than crash
                return null;
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Arguments follow the Vegetable constructor order: name, group code, crop losses, food
        /// miles, harvest index, occupancy coefficient, and so on. Example for RedCrops: a 4 m
        /// floor height divided by (0.3 + 0.6) x 1.5 = 1.35 gives 2 trays, and 100 kg of gross mass
        /// gives 100 x 0.33 x 0.95 = 31.35 kg marketable.
        /// </summary>
        public static Foodprint Default { get; } = new Foodprint("Default", new Vegetable[]
        {
                new Vegetable("RedCrops", "R", 0.05, 4950, 0.33, 0.42, 12.4, 2.2, 0.0068, 0.3, 0.6, 1.5, 0.063, 220, 4.8, 23866, 0.0045, 0.477, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Red),
                new Vegetable("OrangeCrops", "O", 0.05, 4950, 0.33, 0.42, 36.2, 2.2, 0.01465, 0.3, 1.5, 1.5, 0.0796, 250, 5, 23866, 0.0045, 0.477, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Orange),
                new Vegetable("LightGreenCrops", "LG", 0.05, 4950, 0.67, 0.42, 35, 2.2, 0.0119, 0.1, 0.3, 1.5, 0.0305, 210, 3, 23866, 0.0045, 0.477, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.LightGreen),
                new Vegetable("DarkGreenCrops", "DG", 0.05, 4950, 0.6, 0.42, 29.4, 2.2, 0.01048, 0.4, 0.5, 1.5, 0.0459, 170, 6, 23866, 0.0045, 0.477, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.DarkGreen)
        });

        public static class KnownColors
        {
            /// <summary>
            /// All four colours are opaque (alpha 255), one per crop group.
            /// </summary>
            public static Color Red { get; } = Color.FromArgb(255, 249, 111, 93);
            public static Color Orange { get; } = Color.FromArgb(255, 245, 165, 100);
            public static Color LightGreen { get; } = Color.FromArgb(255, 180, 204, 117);
            public static Color DarkGreen { get; } = Color.FromArgb(255, 88, 108, 64);
        }
    }
}
