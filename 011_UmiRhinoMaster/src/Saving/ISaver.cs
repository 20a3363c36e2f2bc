/*
 * Executes a PreparedSave, returning a SaveResult and optionally notifying event handlers.
 */
namespace Umi.RhinoMaster.Saving;

internal interface ISaver {
	SaveResult Execute(PreparedSave save, bool notifyEventHandlers);
}
