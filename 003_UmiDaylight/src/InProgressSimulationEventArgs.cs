/*
 * Event arguments carrying a running simulation's Task, fixed at construction.
 */
using System;
using System.Threading.Tasks;

namespace Umi.Daylight
{
	public class InProgressSimulationEventArgs : EventArgs
	{
		public InProgressSimulationEventArgs(Task simulation)
		{
			Simulation = simulation;
		}

		public Task Simulation { get; }
	}
}
