/*
 * Returns an existing or a new bundle path, paired with a Rhino command Result.
 */
using Rhino.Commands;

namespace Umi.RhinoMaster.ProjectControl;

public interface IBundlePathGetter {
	(string path, Result result) GetExistingBundlePath(bool interactive);
	(string path, Result result) GetNewBundlePath(bool interactive);
}
