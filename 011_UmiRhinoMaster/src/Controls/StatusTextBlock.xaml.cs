/*
 * Displays one of three input strings as the read-only CurrentText, chosen by Status. Any change
 * to DefaultText, ErrorText or NormalText reruns the selection with the current Status. A Status
 * change reruns it with the new value. CurrentText therefore follows the latest inputs without
 * callers refreshing it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Umi.RhinoMaster.Controls;

public partial class StatusTextBlock : UserControl {
	/// <summary>
	/// Registered as an attached read-only property, but it is read and written only through this
	/// control's CurrentText wrapper.
	/// </summary>
	private static readonly DependencyPropertyKey CurrentTextPropertyKey =
		DependencyProperty.RegisterAttachedReadOnly(nameof(CurrentText), typeof(string), typeof(StatusTextBlock), new FrameworkPropertyMetadata(null));

	public static readonly DependencyProperty CurrentTextProperty =
		CurrentTextPropertyKey.DependencyProperty;

	public static readonly DependencyProperty DefaultTextProperty =
		DependencyProperty.Register(nameof(DefaultText), typeof(string), typeof(StatusTextBlock),
			new FrameworkPropertyMetadata(null, OnAnyInputTextChanged));

	public static readonly DependencyProperty ErrorTextProperty =
		DependencyProperty.Register(nameof(ErrorText), typeof(string), typeof(StatusTextBlock),
			new FrameworkPropertyMetadata(null, OnAnyInputTextChanged));

	public static readonly DependencyProperty NormalTextProperty =
		DependencyProperty.Register(nameof(NormalText), typeof(string), typeof(StatusTextBlock),
			new FrameworkPropertyMetadata(null, OnAnyInputTextChanged));

	/// <summary>
	/// Defaults to Error, so until Status is set, CurrentText shows ErrorText.
	/// </summary>
	public static readonly DependencyProperty StatusProperty =
		DependencyProperty.Register(nameof(Status), typeof(TextMode), typeof(StatusTextBlock),
			new FrameworkPropertyMetadata(TextMode.Error, OnStatusChanged));

	public StatusTextBlock() {
		this.InitializeComponent();
	}

	public string CurrentText {
		get => (string)this.GetValue(CurrentTextProperty);
		private set => this.SetValue(CurrentTextPropertyKey, value);
	}

	public string DefaultText {
		get => (string)this.GetValue(DefaultTextProperty);
		set => this.SetValue(DefaultTextProperty, value);
	}

	public string ErrorText {
		get => (string)this.GetValue(ErrorTextProperty);
		set => this.SetValue(ErrorTextProperty, value);
	}

	public string NormalText {
		get => (string)this.GetValue(NormalTextProperty);
		set => this.SetValue(NormalTextProperty, value);
	}

	public TextMode Status {
		get => (TextMode)this.GetValue(StatusProperty);
		set => this.SetValue(StatusProperty, value);
	}

	protected void OnStatusChanged(TextMode newStatus) {
		// DefaultValue picks DefaultText and Error picks ErrorText. Normal, ReadOnly and any other
		// value fall through to NormalText.
		this.CurrentText = newStatus switch {
			TextMode.DefaultValue => this.DefaultText,
			TextMode.Error => this.ErrorText,

			_ => this.NormalText
		};
	}

	/// <summary>
	/// Shared callback for the three text inputs. For example, editing ErrorText while Status is
	/// Error updates CurrentText immediately.
	/// </summary>
	private static void OnAnyInputTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		var element = (StatusTextBlock)o;
		element.OnStatusChanged(element.Status);
	}

	private static void OnStatusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
		((StatusTextBlock)o).OnStatusChanged((TextMode)e.NewValue);
	}
}
