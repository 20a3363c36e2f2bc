/*
 * Defines a second crop set of twelve individual crops. Each crop is tagged with one of the group
 * codes R, O, LG or DG and coloured to match that group.
 */
using Newtonsoft.Json;
using System.Drawing;
using Umi.RhinoServices.Context;

namespace Umi.Bia
{
    public class FoodprintAdvanced
    {
        public const string FilenameInBundle = "foodprintadvanced.fpr";

        public FoodprintAdvanced(string name, Vegetable[] vegetables)
        {
            Name = name;
            Vegetables = vegetables;
        }
        public string Name { get; }
        public Vegetable[] Vegetables { get; }

        /// <summary>
        /// Compared with Foodprint.Default, every entry here uses food miles 1112, per-kg energy
        /// use 2.17 and an energy-origin factor of 0.31. Example for Spinach: a 3 m floor height
        /// divided by (0.2 + 0.1) x 1.5 = 0.45 gives 6 trays, so GrowingArea(100, 3) = 100 x 6 x
        /// 0.42 = 252 m2. For Celery, 100 kg of gross mass gives 100 x 0.75 x 0.95 = 71.25 kg
        /// marketable. The names are all distinct, which matters because Vegetable equality
        /// compares Name only.
        /// </summary>
        public static FoodprintAdvanced Default { get; } = new FoodprintAdvanced("Default", new Vegetable[]
        {
                new Vegetable("BokChoy", "LG", 0.05, 1112, 0.67, 0.42, 2.1, 2.17, 0.0109, 0.1, 0.3, 1.5, 0.0311, 207, 2.18, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.LightGreen),
                new Vegetable("Broccoli", "DG",  0.05, 1112, 0.33, 0.42, 3.4, 2.17, 0.0065, 0.4, 0.5, 1.5, 0.0559, 210, 4.23, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.DarkGreen),
                new Vegetable("Celery", "DG",  0.05, 1112, 0.75, 0.42, 2.5, 2.17, 0.021, 0.2, 0.4, 1.5, 0.0445, 161, 4.69, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.DarkGreen),
                new Vegetable("Cucumber", "O", 0.05, 1112, 0.2, 0.42, 3.5, 2.17, 0.0136, 0.3, 1.5, 1.5, 0.1301, 248, 2.78, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Orange),
                new Vegetable("Eggplant", "R", 0.05, 1112, 0.33, 0.42, 0.4, 2.17, 0.0073, 0.1, 0.6, 1.5, 0.0627, 267, 3.04, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Red),
                new Vegetable("Lettuce", "DG",  0.05, 1112, 0.67, 0.42, 11.1, 2.17, 0.0127, 0.2, 0.2, 1.5, 0.052, 161, 3.26, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.DarkGreen),
                new Vegetable("NapaCabbage", "LG", 0.05, 1112, 0.8, 0.42, 2.9, 2.17, 0.0129, 0.1, 0.3, 1.5, 0.0299, 207, 1.5, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.LightGreen),
                new Vegetable("Pepper", "O", 0.05, 1112, 0.25, 0.42, 5, 2.17, 0.0148, 0.2, 0.8, 1.5, 0.0666, 282, 3.28, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Orange),
                new Vegetable("Spinach", "DG",  0.05, 1112, 0.67, 0.42, 0.8, 2.17, 0.0017, 0.2, 0.1, 1.5, 0.0313, 132, 8.44, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.DarkGreen),
                new Vegetable("Strawberry", "O", 0.05, 1112, 0.33, 0.42, 3.8, 2.17, 0.006, 0.2, 0.2, 1.5, 0.0631, 310, 7.16, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Orange),
                new Vegetable("Tomato", "O", 0.05, 1112, 0.5, 0.42, 9.3, 2.17, 0.0242, 0.2, 1.2, 1.5, 0.0586, 171, 4.43, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Orange),
                new Vegetable("Watermelon","R", 0.05, 1112, 0.33, 0.42, 7.3, 2.17, 0.0063, 0.3, 0.6, 1.5, 0.0632, 172, 0.7, 23866, 0.0045, 0.31, 0.00023, 0.00023, 0.33, 1.3, 0.055, KnownColors.Red)
        });

        /// <summary>
        /// Same ARGB values as Foodprint.KnownColors, kept in a separate nested class.
        /// </summary>
        public static class KnownColors
        {
            public static Color Red { get; } = Color.FromArgb(255, 249, 111, 93);
            public static Color Orange { get; } = Color.FromArgb(255, 245, 165, 100);
            public static Color LightGreen { get; } = Color.FromArgb(255, 180, 204, 117);
            public static Color DarkGreen { get; } = Color.FromArgb(255, 88, 108, 64);
        }
    }
}
