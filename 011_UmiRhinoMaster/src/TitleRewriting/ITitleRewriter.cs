/*
 * Single-method contract that rewrites the title for a new file name.
 */
namespace Umi.RhinoMaster.TitleRewriting;

public interface ITitleRewriter {
	void RewriteTitle(string newFilename);
}
