/*
 * Asks the user for the path of a .umi bundle, either an existing one to open or a new one to
 * save, and returns the path together with a Rhino command result. Interactive mode uses a Windows
 * file dialog filtered to .umi files. Otherwise the path is read as a literal string at the Rhino
 * command prompt, so no extension filter or existence check applies there.
 */
using Microsoft.Win32;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace Umi.RhinoMaster.ProjectControl
{
    public class BundlePathGetter : IBundlePathGetter
    {
        public (string path, Result result) GetExistingBundlePath(bool interactive)
        {
            if (interactive)
            {
                var dlg = new OpenFileDialog
                {
                    Title = "Choose UMI bundle location",
                    Filter = "UMI bundles (*.umi)|*.umi",
                };
                var result = dlg.ShowDialog();

                // ShowDialog returns a nullable bool, and both false and null count as the user
                // backing out, which is reported as Cancel with an empty path.
                if (!result.GetValueOrDefault())
                    return (string.Empty, Result.Cancel);

                return (dlg.FileName, Result.Success);
            }
            else
            {
                using (var get = new GetString())
                {
                    get.SetCommandPrompt("UMI bundle location");
                    get.AcceptNothing(false);
                    // Empty input is refused, and GetLiteralString takes the whole typed line, so
                    // a path containing spaces is kept intact.
                    get.GetLiteralString();
                    var result = get.CommandResult();
                    if (result != Result.Success)
                        return (string.Empty, result);

                    return (get.StringResult(), result);
                }
            }
        }

        public (string path, Result result) GetNewBundlePath(bool interactive)
        {
            if (interactive)
            {
                var dlg = new SaveFileDialog
                {
                    Title = "Choose UMI bundle location",
                    Filter = "UMI bundles (*.umi)|*.umi",
                };
                var result = dlg.ShowDialog();

                if (!result.GetValueOrDefault())
                    return (string.Empty, Result.Cancel);

                return (dlg.FileName, Result.Success);
            }
            else
            {
                using (var get = new GetString())
                {
                    get.SetCommandPrompt("UMI bundle location");
                    get.AcceptNothing(false);
                    get.GetLiteralString();
                    var result = get.CommandResult();
                    if (result != Result.Success)
                        return (string.Empty, result);

                    return (get.StringResult(), result);
                }
            }
        }
    }
}
