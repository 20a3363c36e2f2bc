/*
 * Exposes the open project's name, weather file, template library and settings for binding,
 * reading them all from UmiContext.Current on every get, so nothing is cached here.
 * ConnectToServices hooks the project, template library and weather file events once, and each of
 * them raises a blanket PropertyChanged so every binding re-reads. With no project open, getters
 * return defaults and setters do nothing.
 */
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Rhino;
using Umi.RhinoServices;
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
        /// <summary>
        /// Set from 0 to 1 by the first ConnectToServices call; it is an int so that
        /// Interlocked.Exchange can test and set it in one step.
        /// </summary>
        private int isConnectedToServices;

        /// <summary>
        /// One shared instance, and it does not connect itself: until ConnectToServices is called,
        /// no event refreshes the view.
        /// </summary>
        public static ProjectSettingsViewModel Instance { get; } = new ProjectSettingsViewModel();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsProjectOpen => UmiContext.Current != null;
        public string ProjectName => UmiContext.Current?.ProjectName;
        public string WeatherFileName => UmiContext.Current?.WeatherFileName;
        /// <summary>
        /// With no project open the path falls back to an empty string, so the name is empty rather
        /// than null.
        /// </summary>
        public string TemplateLibraryName => Path.GetFileName(UmiContext.Current?.TemplateLibraryPath ?? "");

        // The open project's settings: a change goes into them and marks the document modified, so the project saves it.
        public bool GenerateHourlyEnergyResults { get => Get(s => s.GenerateHourlyEnergyResults); set => Set(s => s.GenerateHourlyEnergyResults = value); }
        public bool ThermalComfortEnabled { get => Get(s => s.ThermalComfortEnabled); set => Set(s => s.ThermalComfortEnabled = value); }
        public double ThermalComfortBuildingArea { get => Get(s => s.ThermalComfortBuildingArea); set => Set(s => s.ThermalComfortBuildingArea = value); }
        public double ThermalComfortTemperatureThreshold { get => Get(s => s.ThermalComfortTemperatureThreshold); set => Set(s => s.ThermalComfortTemperatureThreshold = value); }
        public double ShoeboxRatio { get => Get(s => s.ShoeboxRatio); set => Set(s => s.ShoeboxRatio = value); }
        public bool PreliminaryDaylightingAnalysis { get => Get(s => s.PreliminaryDaylightingAnalysis); set => Set(s => s.PreliminaryDaylightingAnalysis = value); }
        public double ElectricityCarbon { get => Get(s => s.ElectricityCarbon); set => Set(s => s.ElectricityCarbon = value); }
        public double ElectricityDollars { get => Get(s => s.ElectricityDollars); set => Set(s => s.ElectricityDollars = value); }
        public double GasCarbon { get => Get(s => s.GasCarbon); set => Set(s => s.GasCarbon = value); }
        public double GasDollars { get => Get(s => s.GasDollars); set => Set(s => s.GasDollars = value); }
        public double OilCarbon { get => Get(s => s.OilCarbon); set => Set(s => s.OilCarbon = value); }
        public double OilDollars { get => Get(s => s.OilDollars); set => Set(s => s.OilDollars = value); }
        public double WaterCarbon { get => Get(s => s.WaterCarbon); set => Set(s => s.WaterCarbon = value); }
        public double WaterCost { get => Get(s => s.WaterCost); set => Set(s => s.WaterCost = value); }

        /// <summary>
        /// These only start Rhino commands; whatever the commands change reaches the view only
        /// through the events hooked in ConnectToServices.
        /// </summary>
        public ICommand ImportWeatherFileCommand { get; } = new RelayCommand(() => RhinoApp.RunScript("_UmiImportWeatherFile", true));
        public ICommand ImportTemplateLibraryCommand { get; } = new RelayCommand(() => RhinoApp.RunScript("_UmiImportTemplateLibrary", true));

        public void ConnectToServices(ServiceContainer container)
        {
            // A second call returns at once, so no handler is attached twice and one change never
            // raises duplicate refreshes.
            if (Interlocked.Exchange(ref isConnectedToServices, 1) == 1)
                return;

            container.EventSource.ProjectOpened += (s, e) => Refresh();
            container.EventSource.ProjectClosed += (s, e) => Refresh();
            container.EventSource.TemplateLibraryChanged += (s, e) => Refresh();
            WeatherFileSwitchNotifier.Instance.WeatherFileSwitched += (s, e) => Refresh();
        }

        /// <summary>
        /// Without a project, default gives false or 0 for every setting.
        /// </summary>
        private static T Get<T>(Func<ProjectSettings, T> get) => UmiContext.Current is UmiContext context ? get(context.ProjectSettings) : default;

        private static void Set(Action<ProjectSettings> set)
        {
            // With no project open the value is dropped and the document is not marked modified.
            if (UmiContext.Current is not UmiContext context)
                return;
            set(context.ProjectSettings);
            RhinoDoc.ActiveDoc.Modified = true;
        }

        /// <summary>
        /// A null property name tells bindings that every property may have changed, so one call
        /// covers them all.
        /// </summary>
        private void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
