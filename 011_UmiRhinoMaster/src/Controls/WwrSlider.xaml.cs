/*
 * Slider that maps a bound DisplaySetting<double> onto a nullable Value and back. OnSettingChanged
 * writes Value and IsDefaultShowing with applyingSetting raised, so the Value callback does not
 * rebuild Setting from what the control itself just set. A Value change from elsewhere becomes a
 * new ConsistentConcrete setting, or a NoSelection setting when the value is null. The inner
 * Slider's drag events maintain inDrag: outside a drag, every value change updates the binding
 * source at once, and during a drag the source is updated once, when the drag completes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Umi.RhinoMaster.Controls;

public partial class WwrSlider : UserControl {
	public static readonly DependencyProperty DefaultTextBrushProperty =
		DependencyProperty.Register(nameof(DefaultTextBrush),
			typeof(Brush),
			typeof(WwrSlider),
			new FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.Black)));

	private static readonly DependencyPropertyKey IsDefaultShowingPropertyKey =
		DependencyProperty.RegisterReadOnly(nameof(IsDefaultShowing), typeof(bool), typeof(WwrSlider), new FrameworkPropertyMetadata(false));

	public static readonly DependencyProperty IsDefaultShowingProperty =
		IsDefaultShowingPropertyKey.DependencyProperty;

	/// <summary>
	/// Starts as a NoSelection setting and binds two-way by default, so settings rebuilt from Value
	/// reach the source.
	/// </summary>
	public static readonly DependencyProperty SettingProperty =
		DependencyProperty.Register(nameof(Setting), typeof(DisplaySetting<double>), typeof(WwrSlider),
			new FrameworkPropertyMetadata(new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.NoSelection },
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSettingChanged));

	public static readonly DependencyProperty SliderWidthProperty =
		DependencyProperty.Register(nameof(SliderWidth), typeof(double), typeof(WwrSlider),
			new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

	public static readonly DependencyProperty TextWidthProperty =
		DependencyProperty.Register(nameof(TextWidth), typeof(double), typeof(WwrSlider),
			new FrameworkPropertyMetadata(40d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

	public static readonly DependencyProperty TickFrequencyProperty =
		DependencyProperty.Register(nameof(TickFrequency), typeof(double), typeof(WwrSlider), new FrameworkPropertyMetadata(0.1));

	/// <summary>
	/// Nullable so that a NoSelection setting can show as no value, and two-way so slider changes
	/// reach the outer binding.
	/// </summary>
	public static readonly DependencyProperty ValueProperty =
		DependencyProperty.Register(nameof(Value), typeof(double?), typeof(WwrSlider),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSliderValueChanged));

	/// <summary>
	/// True between DragStarted and DragCompleted; while it is set, Slider_ValueChanged does not
	/// push values.
	/// </summary>
	private bool inDrag;

	/// <summary>
	/// True while the bound setting is being mapped onto the slider.
	/// </summary>
	private bool applyingSetting;

	public WwrSlider() {
		this.InitializeComponent();
	}

	public Brush DefaultTextBrush {
		get => (Brush)this.GetValue(DefaultTextBrushProperty);
		set => this.SetValue(DefaultTextBrushProperty, value);
	}

	public bool IsDefaultShowing {
		get => (bool)this.GetValue(IsDefaultShowingProperty);
		private set => this.SetValue(IsDefaultShowingPropertyKey, value);
	}

	public DisplaySetting<double> Setting {
		get => (DisplaySetting<double>)this.GetValue(SettingProperty);
		set => this.SetValue(SettingProperty, value);
	}

	public double? Value {
		get => (double?)this.GetValue(ValueProperty);
		set => this.SetValue(ValueProperty, value);
	}

	public double SliderWidth {
		get => (double)this.GetValue(SliderWidthProperty);
		set => this.SetValue(SliderWidthProperty, value);
	}

	public double TextWidth {
		get => (double)this.GetValue(TextWidthProperty);
		set => this.SetValue(TextWidthProperty, value);
	}

	public double TickFrequency {
		get => (double)this.GetValue(TickFrequencyProperty);
		set => this.SetValue(TickFrequencyProperty, value);
	}

	private static void OnSettingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		((WwrSlider)o).OnSettingChanged((DisplaySetting<double>)e.NewValue);
	}

	private static void OnSliderValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		((WwrSlider)o).OnSliderValueChanged((double?)e.NewValue);
	}

	protected void OnSettingChanged(DisplaySetting<double> newSetting) {
		this.applyingSetting = true;
		switch (newSetting.Case) {
			// For example, CurrentValue 0.4 puts the slider at 0.4 and clears the default
			// indicator.
			case DisplaySetting<double>.SettingCase.ConsistentConcrete:
				this.Value = newSetting.CurrentValue;
				this.IsDefaultShowing = false;
				break;

			// The slider shows the default value, and IsDefaultShowing marks that the value is the
			// default.
			case DisplaySetting<double>.SettingCase.AllDefault:
				this.Value = newSetting.DefaultValue;
				this.IsDefaultShowing = true;
				break;

			// NoSelection and any other case clear Value and leave IsDefaultShowing as it was.
			default:
				this.Value = null;
				break;
		}
		this.applyingSetting = false;
	}

	protected void OnSliderValueChanged(double? newValue) {
		if (this.applyingSetting) {
			return;
		}
		// A non-null value, including one equal to the default, becomes ConsistentConcrete. For
		// example, 0.4 yields CurrentValue 0.4, and null yields NoSelection.
		if (newValue != null) {
			this.Setting = new DisplaySetting<double> {
				Case = DisplaySetting<double>.SettingCase.ConsistentConcrete,
				CurrentValue = newValue
			};
		}
		else {
			this.Setting = new DisplaySetting<double> { Case = DisplaySetting<double>.SettingCase.NoSelection };
		}
	}

	/// <summary>
	/// inDrag is cleared first, and the drag's final value is then pushed to the source in a single
	/// update.
	/// </summary>
	private void Slider_DragCompleted(object sender, RoutedEventArgs e) {
		this.inDrag = false;
		((Slider)sender).GetBindingExpression(RangeBase.ValueProperty)?.UpdateSource();
	}

	private void Slider_DragStarted(object sender, RoutedEventArgs e) {
		this.inDrag = true;
	}

	/// <summary>
	/// Keyboard and click changes update the source at once, while drag changes wait for
	/// DragCompleted.
	/// </summary>
	private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
		if (!this.inDrag) {
			((Slider)sender).GetBindingExpression(RangeBase.ValueProperty)?.UpdateSource();
		}
	}
}
