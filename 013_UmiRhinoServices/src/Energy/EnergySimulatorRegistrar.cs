/*
 * Keeps the known energy simulators in a private observable collection behind a shared instance.
 * Only a read-only wrapper is exposed; it reflects every later registration and passes on the
 * collection's change notifications.
 */
using System.Collections.ObjectModel;

namespace Umi.RhinoServices.Energy
{
    /// <summary>
    /// Allows <see cref="EnergySimulator"/> services to register themselves for use in UMI.
    /// </summary>
    public class EnergySimulatorRegistrar
    {
        public const string DefaultSimulatorName = "UMI Shoeboxer (default)";

        internal static EnergySimulatorRegistrar Instance { get; } = new EnergySimulatorRegistrar();

        private readonly ObservableCollection<EnergySimulator> knownSimulators = new ObservableCollection<EnergySimulator>();

        internal EnergySimulatorRegistrar()
        {
            KnownSimulators = new ReadOnlyObservableCollection<EnergySimulator>(knownSimulators);
        }

        internal ReadOnlyObservableCollection<EnergySimulator> KnownSimulators { get; }

        internal void RegisterSimulator(EnergySimulator simulator)
        {
            // No duplicate check is made, so registering the same simulator twice lists it twice.
            knownSimulators.Add(simulator);
        }
    }
}
