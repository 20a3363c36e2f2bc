/*
 * Holds the three settings the service container is built from: a preview colour, a
 * recent-projects file name and a workspace root, all fixed at construction and read-only
 * afterwards.
 */
using System.Drawing;
using System.IO;

namespace Umi.RhinoMaster.Services
{
  public class ServiceConfiguration
  {
    public ServiceConfiguration(Color previewColor, string recentProjectsFilename, string workspaceRoot)
    {
      PreviewColor = previewColor;
      RecentProjectsFilename = recentProjectsFilename;
      WorkspaceRoot = workspaceRoot;
    }
  
    /// <summary>
    /// Defines the default configuration for all services.
    /// </summary>
    public static ServiceConfiguration CreateDefault()
    {
      // The default uses a fixed preview colour and file name, and takes the root from the system
      // temp directory.
      return new ServiceConfiguration(
        Color.FromArgb(0, 169, 157),
        "umi-recent-projects.txt",
        Path.GetTempPath());
    }

    public Color PreviewColor { get; }
    public string RecentProjectsFilename { get; }
    public string WorkspaceRoot { get; }
  }
}
