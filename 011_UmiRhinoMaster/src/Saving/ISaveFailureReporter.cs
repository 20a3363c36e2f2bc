/*
 * Reports the exception from a failed save, along with whether the context is interactive.
 */
using System;

namespace Umi.RhinoMaster.Saving;

public interface ISaveFailureReporter {
	void ReportSaveFailure(Exception error, bool interactive);
}
