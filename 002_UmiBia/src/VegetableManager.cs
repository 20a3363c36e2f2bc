/*
 * A shared holder of the active Foodprint. Replacing it notifies listeners, and its crops can be
 * looked up by name to get their colour.
 */
using System.Linq;
using Umi.RhinoServices.Context;
using System.ComponentModel;
using System.Drawing;

namespace Umi.Bia
{
    public class VegetableManager : INotifyPropertyChanged
    {
        private Foodprint foodprint;

        public static VegetableManager Instance { get; } = new VegetableManager();
        /// <summary>
        /// The event is raised with a null property name, which by convention means all properties
        /// changed.
        /// </summary>
        public Foodprint Foodprint { get => foodprint; set { foodprint = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null)); } }
        /// <summary>
        /// Throws NullReferenceException until Foodprint has been set.
        /// </summary>
        public Vegetable[] KnownVegetables => foodprint.Vegetables;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color? VegetableColor(string vegetableName)
        {
            // Returns the first crop with exactly that Name, or null if none matches.
            return KnownVegetables.FirstOrDefault(v => v.Name == vegetableName)?.Color;
        }
    }
}
