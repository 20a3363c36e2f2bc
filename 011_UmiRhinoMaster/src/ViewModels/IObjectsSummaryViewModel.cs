/*
 * View model contract that exposes an observable collection of summary entry groups.
 */
using Rhino.Geometry;

using System.Collections.ObjectModel;

namespace Umi.RhinoMaster.ViewModels;

public interface IObjectsSummaryViewModel {
	ObservableCollection<ObjectsSummaryEntryViewModel> Groups { get; }
}
