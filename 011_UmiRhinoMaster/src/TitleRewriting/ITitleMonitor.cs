using System;

namespace Umi.RhinoMaster.TitleRewriting;

/// <summary>
/// A service which monitors Rhino's internal window title.
/// </summary>
public interface ITitleMonitor {
	/// <summary>
	/// Event fired after Rhino sets a new document title.
	/// </summary>
	/// <remarks>
	/// The sender will be a string, representing the title that was set.
	/// </remarks>
	event EventHandler? TitleChanged;

	/// <summary>
	/// Attach and Detach start and stop monitoring the title.
	/// </summary>
	void Attach();

	void Detach();
}
