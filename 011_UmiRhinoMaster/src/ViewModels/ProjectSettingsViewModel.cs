using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Rhino;
using Umi.RhinoMaster.Services;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Weather;

namespace Umi.RhinoMaster.ViewModels
{
    /// <summary>
    /// Behind the Site Info tab: the open project, its weather file and template library.
    /// </summary>
    public class ProjectSettingsViewModel : INotifyPropertyChanged
    {
        private int isConnectedToServices;

        public static ProjectSettingsViewModel Instance { get; } = new ProjectSettingsViewModel();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsProjectOpen => UmiContext.Current != null;
        public string ProjectName => UmiContext.Current?.ProjectName;
        public string WeatherFileName => UmiContext.Current?.WeatherFileName;
        public string TemplateLibraryName => Path.GetFileName(UmiContext.Current?.TemplateLibraryPath ?? "");

        public ICommand ImportWeatherFileCommand { get; } = new RelayCommand(() => RhinoApp.RunScript("_UmiImportWeatherFile", true));
        public ICommand ImportTemplateLibraryCommand { get; } = new RelayCommand(() => RhinoApp.RunScript("_UmiImportTemplateLibrary", true));

        public void ConnectToServices(ServiceContainer container)
        {
            if (Interlocked.Exchange(ref isConnectedToServices, 1) == 1)
                return;

            container.EventSource.ProjectOpened += (s, e) => Refresh();
            container.EventSource.ProjectClosed += (s, e) => Refresh();
            container.EventSource.TemplateLibraryChanged += (s, e) => Refresh();
            WeatherFileSwitchNotifier.Instance.WeatherFileSwitched += (s, e) => Refresh();
        }

        private void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
