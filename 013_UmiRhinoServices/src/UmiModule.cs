using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.ModulePanels;
using Umi.RhinoServices.ModuleProjectSettings;
using Umi.RhinoServices.Summarization;
using Umi.RhinoServices.UmiEvents;
using Umi.Core;

namespace Umi.RhinoServices;

/// <summary>
/// A UmiModule is a Rhino plug-in that integrates tightly with UMI. It provides a user
/// interface, reacts to events related to opening and closing an UMI model, and can extend
/// the process of running external applications.
/// </summary>
/// <remarks>
/// To create an UMI module, inherit this class and add the <see cref="System.ComponentModel.DescriptionAttribute"/> attribute
/// to the class to provide a description. Rhino looks for this attribute to recognize
/// your class as a plug-in. Examine the UMI module samples
/// for examples demonstrating what this class can do.
/// </remarks>
public abstract class UmiModule : PlugIn, ISummaryProvider
{
    /// <summary>
    /// Provides the <see cref="System.Windows.Controls.UserControl"/> that serves as the "home" for
    /// the module. The tab interface is created automatically from this control.
    /// </summary>
    protected abstract UserControl ModuleControl
    {
        // Read once during OnLoad; the same control instance is then registered.
        get;
    }

    /// <summary>
    /// Provides the tool tip for the tab that represents the module.
    /// </summary>
    protected abstract string TabHeaderToolTip
    {
        // Read once during OnLoad.
        get;
    }

    /// <summary>
    /// Provides any energy simulators this module would like to add to the list
    /// of energy simulators available in UMI.
    /// </summary>
    public virtual IEnumerable<EnergySimulator> EnergySimulators => Enumerable.Empty<EnergySimulator>();

    /// <summary>
    /// Provides any project settings handlers this module would like to add to the set of active handlers.
    /// </summary>
    public virtual IEnumerable<IModuleProjectSettingsHandler> ProjectSettingsHandlers => Enumerable.Empty<IModuleProjectSettingsHandler>();

    /// <summary>
    /// The load time for UMI modules is after document startup so the user interface can be created.
    /// </summary>
    public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

    /// <summary>
    /// Returns additional module-specific properties for a building.
    /// </summary>
    public virtual IEnumerable<FeatureProperty> FeatureProperties(IEnumerable<IUmiBuilding> featureComponents, UmiContext context) => Enumerable.Empty<FeatureProperty>();

    /// <summary>
    /// Returns additional module-specific properties for the project. These properties
    /// are exposed in the properties panel under the "Project" tree.
    /// </summary>
    public virtual object ProjectData(UmiContext context) => null;

    /// <summary>
    /// Returns the false color value of a building.
    /// </summary>
    protected virtual System.Drawing.Color? Falsecolor(IUmiBuilding building) => building is null ? null : Falsecolor(building.Id);

    /// <summary>
    /// Returns the false color value of an object.
    /// </summary>
    [Obsolete("Use Falsecolor(IUmiBuilding) instead")]
    protected virtual System.Drawing.Color? Falsecolor(Guid objectId) => null;

    /// <summary>
    /// Occurs after an energy simulation has completed successfully. Please don't override
    /// this method unless it is strictly necessary.
    /// </summary>
    protected virtual void OnEnergySimulationCompleted(UmiContext context, IReadOnlyCollection<EnergySimulationResults> results)
    {
    }

    /// <summary>
    /// Occurs when the plug-in is loaded. By default, creates a tab in the home tab control
    /// that represents this module. Add additional functionality to this method when you need
    /// to perform additional housekeeping when the plug-in loads.
    /// </summary>
    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
        // generate the image source for the module icon
        ImageSource tabHeaderImage = null;
        // The icon is optional; without one the tab image stays null.
        if (TabHeaderIcon is not null)
        {
            tabHeaderImage = CreateImageSource(TabHeaderIcon.Item1, TabHeaderIcon.Item2);
        }

        // register any summary providers
        SummaryProviderRegistrar.Instance.RegisterProvider(this);

        // register any energy simulators
        foreach (EnergySimulator energySimulator in EnergySimulators)
        {
            // Simulators are read once at load; ones added later are never registered.
            EnergySimulatorRegistrar.Instance.RegisterSimulator(energySimulator);
        }

        // register any module project settings handlers
        foreach (IModuleProjectSettingsHandler handler in ProjectSettingsHandlers)
        {
            // Handlers are read once at load; ones added later are never registered.
            ProjectSettingsHandlerRegistrar.Instance.Register(handler);
        }

        // create the module panel
        var panelDefinition = new ModulePanelDefinition(
            tabHeaderImage,
            TabHeaderToolTip,
            ModuleControl,
            Falsecolor,
            OnModuleTabSelectionChanged);

        // register the module panel
        ModulePanelRegistrar.Instance.Register(panelDefinition);

        // wire up all the other events
        UmiEventSource.Instance.EnergySimulationsCompleted += (s, e) => RunSafe(() => this.OnEnergySimulationCompleted(e.Context, e.Results));
        // Each handler runs inside RunSafe so that a failing module does not stop the host; the
        // handlers stay subscribed for the life of the process.
        UmiEventSource.Instance.ProjectClosed += (s, e) => RunSafe(() => this.OnProjectClosed());
        UmiEventSource.Instance.ProjectOpened += (s, e) => RunSafe(() => this.OnProjectOpened(e));
        UmiEventSource.Instance.ProjectSaving += (s, e) => RunSafe(() => this.OnProjectSaving(e));

        // The registrations above happen before the base load, whatever it returns.
        return base.OnLoad(ref errorMessage);
    }

    /// <summary>
    /// Occurs when the user selects the tab that represents this module in the UMI user interface.
    /// </summary>
    protected virtual void OnModuleTabSelectionChanged(bool isSelected)
    {
        // Forwards to the obsolete hook so that modules overriding it still get the call.
        this.OnSimulationTabSelectionChange(isSelected);
    }

    /// <summary>
    /// Occurs when the currently-loaded UMI project is closed.
    /// </summary>
    protected virtual void OnProjectClosed()
    {
    }

    /// <summary>
    /// Occurs when an UMI project has been opened (from disk or via File -> New).
    /// </summary>
    protected virtual void OnProjectOpened(UmiContext context)
    {
    }

    /// <summary>
    /// Occurs when the UMI project is saves to disk.
    /// </summary>
    protected virtual void OnProjectSaving(UmiContext context)
    {
    }

    /// <summary>
    /// Occurs when the user selects the tab that represents this module in the UMI user interface.
    /// </summary>
    [Obsolete("This method has been renamed to OnModuleTabSelectionChanged - use that instead")]
    protected virtual void OnSimulationTabSelectionChange(bool isSelected)
    {
    }

    /// <summary>
    /// Indicates the icon for the tab that represents the module. You may override this to provide alternative
    /// Item1 = icon image
    /// Item2 = image type
    /// </summary>
    protected virtual Tuple<System.Drawing.Bitmap, System.Drawing.Imaging.ImageFormat> TabHeaderIcon => null;

    /// <summary>
    /// Encodes the bitmap in the given format and decodes it for WPF.
    /// </summary>
    ImageSource CreateImageSource(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
    {
        if (image is null)
        {
            throw new ArgumentNullException("image", $"UMI internal error: The module {this.Name} tried to set a module icon, but it was null.");
        }

        if (format is null)
        {
            throw new ArgumentNullException("format", $"UMI internal error: The module {this.Name} tried to set a module icon, but specified no format for it.");
        }

        // Rewound so the decoder reads from the start of the stream.
        var stream = new MemoryStream();
        image.Save(stream, format);
        stream.Position = 0;

        var imageSource = new System.Windows.Media.Imaging.BitmapImage();
        imageSource.BeginInit();
        // The stream is not disposed here.
        imageSource.StreamSource = stream;
        imageSource.EndInit();

        return imageSource;
    }

    /// <summary>
    /// Calls the specified code without crashing Rhino if an exception is thrown (instead, logging an error).
    /// </summary>
    void RunSafe(Action a)
    {
        try
        {
            a();
        }
        catch (Exception e)
        {
            // The message blames project loading for every event, including saving and simulation
            // completion.
            RhinoApp.WriteLine($"UMI internal error: A module of type '{this.GetType().Name}' threw an exception while loading the project ({e.Message}). Please report this to the module's author.");
        }
    }

    string ISummaryProvider.Name => this.Name;
}
