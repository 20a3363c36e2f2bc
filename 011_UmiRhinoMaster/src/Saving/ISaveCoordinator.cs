/*
 * Contract with an idle event handler, a SavePending call taking a commandOnly flag, and
 * SetPendingSave.
 */
using Rhino.Commands;

using System;

namespace Umi.RhinoMaster.Saving;

internal interface ISaveCoordinator {
	void OnIdle(object sender, EventArgs e);

	void SavePending(bool commandOnly);

	void SetPendingSave(PreparedSave save);
}
