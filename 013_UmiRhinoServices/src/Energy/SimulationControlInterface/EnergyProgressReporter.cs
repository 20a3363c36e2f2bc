/*
 * Feeds simulation progress into the control window's view model. Tick counts and status text go
 * through Progress<T> callbacks, which run on the synchronization context captured at
 * construction. The indeterminate flag, the maximum and the reset are written through the window's
 * dispatcher with a blocking Invoke.
 */
using System;
using System.Windows.Threading;
using Umi.RhinoServices.Progress;

namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
	internal class EnergyProgressReporter : IProgressReporterCloseable
	{
		private readonly Dispatcher dispatcher;
		private readonly SimulationControlViewModel viewModel;

		public EnergyProgressReporter(SimulationControlWindow window)
		{
			dispatcher = window.Dispatcher;
			viewModel = window.ViewModel;

			// Ticks add up: calling Advance(5) twice leaves CurrentTicks at 10 until Reset sets it
			// back to zero.
			IProgress = new Progress<int>(ticks => { viewModel.CurrentTicks += ticks; });
			Status = new Progress<string>(status => { viewModel.CurrentActivityDescription = status; });
		}

		public IProgress<int> IProgress { get; }

		public bool IsProgressIndeterminate
		{
			get => viewModel.IsProgressIndeterminate;
			set { dispatcher.Invoke(() => viewModel.IsProgressIndeterminate = value); }
		}

		public IProgress<string> Status { get; }

		public void Advance(int ticks)
		{
			IProgress.Report(ticks);
		}

		public void CloseWindow()
		{
		}

		public void Reset()
		{
			dispatcher.Invoke(() => viewModel.CurrentTicks = 0);
		}

		public void SetMaxTicks(int maxTicks)
		{
			dispatcher.Invoke(() => viewModel.MaxTicks = maxTicks);
		}
	}
}
