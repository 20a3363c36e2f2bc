/*
 * Text box that edits a numeric setting by mirroring a bound DisplaySetting<double> into its Text
 * and turning typed text back into a new setting. OnSettingChanged writes Text with isSettingText
 * raised, so the OnTextChanged call it triggers returns early instead of overwriting Setting. When
 * the user types, OnTextChanged builds a fresh setting, which flows out through the two-way
 * Setting binding. DefaultText and IsDefaultTextShown are read-only outputs that are recomputed on
 * every Setting change.
 */
using System.Windows;
using System.Windows.Controls;

namespace Umi.RhinoMaster.Controls;

public partial class SettingBox : UserControl {
	private static readonly DependencyPropertyKey DefaultTextPropertyKey =
		DependencyProperty.RegisterReadOnly(nameof(DefaultText), typeof(string), typeof(SettingBox), new FrameworkPropertyMetadata(string.Empty));

	private static readonly DependencyPropertyKey IsDefaultTextShownPropertyKey =
		DependencyProperty.RegisterReadOnly(nameof(IsDefaultTextShown), typeof(bool), typeof(SettingBox), new FrameworkPropertyMetadata(false));

	public static readonly DependencyProperty DefaultTextProperty =
		DefaultTextPropertyKey.DependencyProperty;

	public static readonly DependencyProperty MinValueProperty =
		DependencyProperty.Register("MinValue", typeof(double?), typeof(SettingBox), new FrameworkPropertyMetadata((double?)null));

	/// <summary>
	/// Starts as a NoSelection setting and binds two-way by default, so settings built from typed
	/// text reach the source without extra binding options.
	/// </summary>
	public static readonly DependencyProperty SettingProperty =
	DependencyProperty.Register(nameof(Setting),
		typeof(DisplaySetting<double>),
		typeof(SettingBox),
		new FrameworkPropertyMetadata(new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.NoSelection },
			FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
			OnSettingChanged));

	/// <summary>
	/// Every change to Text goes through OnTextChanged, whether it comes from the UI or from
	/// OnSettingChanged.
	/// </summary>
	private static readonly DependencyProperty TextProperty =
		DependencyProperty.Register(nameof(Text), typeof(string), typeof(SettingBox), new FrameworkPropertyMetadata(string.Empty, OnTextChanged));

	public static readonly DependencyProperty IsDefaultTextShownProperty =
		IsDefaultTextShownPropertyKey.DependencyProperty;

	public static readonly DependencyProperty DefaultTextBrushProperty =
		DependencyProperty.Register(nameof(DefaultTextBrush),
			typeof(System.Windows.Media.Brush),
			typeof(SettingBox),
			new FrameworkPropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black)));

	/// <summary>
	/// True only while OnSettingChanged assigns Text, so the control's own formatted text is not
	/// parsed back into Setting.
	/// </summary>
	private bool isSettingText;

	public SettingBox() {
		this.InitializeComponent();
	}

	public string DefaultText {
		get => (string)this.GetValue(DefaultTextProperty);
		private set => this.SetValue(DefaultTextPropertyKey, value);
	}

	public System.Windows.Media.Brush DefaultTextBrush {
		get => (System.Windows.Media.Brush)this.GetValue(DefaultTextBrushProperty);
		set => this.SetValue(DefaultTextBrushProperty, value);
	}

	public bool IsDefaultTextShown {
		get => (bool)this.GetValue(IsDefaultTextShownProperty);
		private set => this.SetValue(IsDefaultTextShownPropertyKey, value);
	}

	public DisplaySetting<double> Setting {
		get => (DisplaySetting<double>)this.GetValue(SettingProperty);
		set => this.SetValue(SettingProperty, value);
	}

	public string Text {
		get => (string)this.GetValue(TextProperty);
		set => this.SetValue(TextProperty, value);
	}

	private static void OnSettingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		((SettingBox)o).OnSettingChanged((DisplaySetting<double>)e.NewValue);
	}

	private static void OnTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		((SettingBox)o).OnTextChanged((string)e.NewValue);
	}

	/// <summary>
	/// Setting Text here re-enters OnTextChanged, which leaves Setting alone while isSettingText
	/// is set.
	/// </summary>
	protected void OnSettingChanged(DisplaySetting<double> newSetting) {
		// Recomputed for every case, so DefaultText stays current even when the box shows a
		// concrete value.
		this.DefaultText = newSetting.DefaultValue.ToString() ?? "";

		this.isSettingText = true;
		// Only ConsistentConcrete shows a number; for example, CurrentValue 2.5 shows "2.5".
		// AllDefault, NoSelection and any other case empty the box.
		this.Text = newSetting.Case switch {
			DisplaySetting<double>.SettingCase.ConsistentConcrete
				=> newSetting.CurrentValue.ToString() ?? "",

			DisplaySetting<double>.SettingCase.AllDefault
			or DisplaySetting<double>.SettingCase.NoSelection
				=> string.Empty,

			_ => string.Empty
		};
		this.isSettingText = false;

		// Both AllDefault and NoSelection leave Text empty, and this flag is what tells them
		// apart.
		this.IsDefaultTextShown = newSetting.Case == DisplaySetting<double>.SettingCase.AllDefault;
	}

	protected void OnTextChanged(string newText) {
		if (this.isSettingText) {
			return;
		}

		// Clearing the box turns the setting into AllDefault, with no current value.
		if (string.IsNullOrEmpty(newText)) {
			this.Setting = new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.AllDefault };
			return;
		}

		// Text that does not parse, such as "abc", is discarded: rerunning OnSettingChanged with
		// the unchanged Setting rewrites Text from it.
		if (!double.TryParse(newText, out var value)) {
			this.OnSettingChanged(this.Setting);
			return;
		}

		// For example, "3.5" yields ConsistentConcrete with CurrentValue 3.5.
		this.Setting = new DisplaySetting<double> {
			Case = DisplaySetting<double>.SettingCase.ConsistentConcrete,
			CurrentValue = value
		};
	}

	/// <summary>
	/// Pushes the inner TextBox's text to its binding source when focus leaves. The sender must be
	/// a TextBox whose Text is bound.
	/// </summary>
	private void OnTextBoxLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e) {
		((TextBox)sender).GetBindingExpression(TextBox.TextProperty)!.UpdateSource();
	}
}
