using System.IO;
using System.Linq;
using System.Windows.Input;
using Rhino;
using Umi.RhinoMaster.RecentProjects;

namespace Umi.RhinoMaster.ViewModels
{
    /// <summary>
    /// The start screen: the recent projects, most recent first, and new or open project.
    /// </summary>
    public class SplashScreenViewModel
    {
        private readonly IRecentProjectsService recentProjects;

        public SplashScreenViewModel(IRecentProjectsService recentProjects)
        {
            this.recentProjects = recentProjects;
            RecentProjects = recentProjects.CurrentlyKnownProjects.ToArray();
            NewProjectCommand = new RelayCommand(() => RhinoApp.RunScript("_UmiNewProject", true));
            OpenProjectCommand = new RelayCommand(() => RhinoApp.RunScript("_UmiOpenProject", true));
            OpenRecentProjectCommand = new RelayCommand(p => OpenRecentProject((RecentProjectEntry)p));
        }

        public RecentProjectEntry[] RecentProjects { get; }
        public ICommand NewProjectCommand { get; }
        public ICommand OpenProjectCommand { get; }
        public ICommand OpenRecentProjectCommand { get; }

        /// <summary>
        /// Opens the bundle by script; a bundle that no longer exists is dropped from the list.
        /// </summary>
        private void OpenRecentProject(RecentProjectEntry entry)
        {
            if (File.Exists(entry.Path))
            {
                RhinoApp.RunScript($"-_UmiOpenProject \"{entry.Path}\"", true);
                return;
            }
            RhinoApp.WriteLine($"UMI: The project file {entry.Path} no longer exists and was removed from the recent projects.");
            recentProjects.RemoveRecentProject(System.Array.IndexOf(RecentProjects, entry));
        }
    }
}
