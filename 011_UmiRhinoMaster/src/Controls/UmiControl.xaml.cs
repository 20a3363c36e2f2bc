/*
 * Main panel. The constructor attaches view models to the project and building settings sections
 * and records the panel in a static Instance, so SetActiveTab can switch tabs from other code.
 * Mouse handlers forward to plug-in help or run Rhino commands as scripts.
 */
namespace Umi.RhinoMaster.Controls;

using Rhino;

using System.Runtime.InteropServices;

using System.Windows.Input;

using ViewModels;

[Guid("B0D306F3-A41C-49E6-BC1D-E87F5D04FC83")]
public partial class UmiControl {
	/// <summary>
	/// The most recently constructed panel, or null until one is built.
	/// </summary>
	private static UmiControl Instance { get; set; }

	public UmiControl() {
		this.InitializeComponent();
		this.projectSettingsControl.DataContext = ProjectSettingsViewModel.Instance;
		this.stackBuildingSettings.DataContext = new BuildingSettingsViewModel();
		Instance = this;
	}

	private void BuildingHelpIcon_MouseDown(object sender, MouseButtonEventArgs e) {
		MasterPlugIn.OpenBuildingSettingsHelp();
	}

	private void OpenProjectLink_MouseDown(object sender, MouseButtonEventArgs e) {
		// The true argument echoes the command to Rhino's command line.
		RhinoApp.RunScript("_UmiOpenProject", true);
	}

	private void SettingsBoxLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e) {
		((System.Windows.Controls.TextBox)sender).GetBindingExpression(System.Windows.Controls.TextBox.TextProperty)!.UpdateSource();
	}

	private void StartProjectLink_MouseDown(object sender, MouseButtonEventArgs e) {
		RhinoApp.RunScript("_UmiNewProject", true);
	}

	internal static void SetActiveTab(Tab tab) {
		if (Instance != null) {
			// The cast relies on Tab's member order matching the order of the tab pages: SiteInfo
			// 0, BuildingSettings 1, Simulate 2.
			Instance.tabControl.SelectedIndex = (int)tab;
		}
	}

	private void ProjectHelpIcon_MouseDown(object sender, MouseButtonEventArgs e) {
		MasterPlugIn.OpenProjectSettingsHelp();
	}

	private void TextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
		((BuildingSettingsViewModel)((System.Windows.Controls.TextBox)sender).DataContext).LaunchMultinamePromptIfAppropriate();
	}

	internal enum Tab {
		SiteInfo,
		BuildingSettings,
		Simulate
	}
}
