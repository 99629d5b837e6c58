using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using FenraNo.Commands;

namespace FenraNo.CustomControls
{
	/// <summary>
	///     Klasse, die die Basisfunktionalität der Control-Items von <see cref="SiCMultiButtonListBox" />stellt.<br />
	///     Sollte von einem Control-Item des <see cref="SiCMultiButtonListBox" /> abgeleitet werden,
	///     falls kein spezielles Control-Item vonnöten ist.
	/// </summary>
	/// <seealso cref="DependencyObject" />
	public class SiCMultiButtonListBoxItemBase : DependencyObject
	{
		#region Fields

		/// <summary>
		///     Identifiziert die <see cref="MainButtonClickedCommand" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty MainButtonClickedCommandProperty =
				DependencyProperty.Register("MainButtonClickedCommand", typeof(ICommand), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(null));

		/// <summary>
		///     Identifiziert die <see cref="MainButtonDoubleClickedCommand" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty MainButtonDoubleClickedCommandProperty =
				DependencyProperty.Register("MainButtonDoubleClickedCommand", typeof(ICommand), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(null));

		/// <summary>
		///     Identifiziert die <see cref="SubsidiaryButton1ClickedCommand" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SubsidiaryButton1ClickedCommandProperty =
				DependencyProperty.Register("SubsidiaryButton1ClickedCommand", typeof(ICommand), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(null));

		/// <summary>
		///     Identifiziert die <see cref="SubsidiaryButton2ClickedCommand" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SubsidiaryButton2ClickedCommandProperty =
				DependencyProperty.Register("SubsidiaryButton2ClickedCommand", typeof(ICommand), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(null));

		/// <summary>
		///     Identifiziert die <see cref="IsMandatory" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsMandatoryProperty =
				DependencyProperty.Register("IsMandatory", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		///     Identifiziert die <see cref="IsOnlyMainButtonDisabled" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsOnlyMainButtonDisabledProperty =
				DependencyProperty.Register("IsOnlyMainButtonDisabled", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsMainGeometryIconVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsMainGeometryIconVisibleProperty =
				DependencyProperty.Register("IsMainGeometryIconVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsMainImageIconVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsMainImageIconVisibleProperty =
				DependencyProperty.Register("IsMainImageIconVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsSubsidiaryTextVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSubsidiaryTextVisibleProperty =
				DependencyProperty.Register("IsSubsidiaryTextVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsSubsidiaryButton1HitTestVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSubsidiaryButton1HitTestVisibleProperty =
				DependencyProperty.Register("IsSubsidiaryButton1HitTestVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifiziert die <see cref="IsSubsidiaryButton2HitTestVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSubsidiaryButton2HitTestVisibleProperty =
				DependencyProperty.Register("IsSubsidiaryButton2HitTestVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifiziert die <see cref="IsSubsidiaryButton1VisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSubsidiaryButton1VisibleProperty =
				DependencyProperty.Register("IsSubsidiaryButton1Visible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsSubsidiaryButton2VisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsSubsidiaryButton2VisibleProperty =
				DependencyProperty.Register("IsSubsidiaryButton2Visible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="IsLongTextHandlingEnabledProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsLongTextHandlingEnabledProperty =
				DependencyProperty.Register("IsLongTextHandlingEnabled", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifiziert die <see cref="IsProgressBarVisibleProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty IsProgressBarVisibleProperty =
				DependencyProperty.Register("IsProgressBarVisible", typeof(bool), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifiziert die <see cref="MainTextProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty MainTextProperty =
				DependencyProperty.Register("MainText", typeof(string), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="SubsidiaryTextProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SubsidiaryTextProperty =
				DependencyProperty.Register("SubsidiaryText", typeof(string), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="MainGeometryIconProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty MainGeometryIconProperty =
				DependencyProperty.Register("MainGeometryIcon", typeof(Geometry), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="MainImageIconProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty MainImageIconProperty =
				DependencyProperty.Register("MainImageIcon", typeof(ImageSource), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="SubsidiaryIcon1Property" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SubsidiaryIcon1Property =
				DependencyProperty.Register("SubsidiaryIcon1", typeof(Geometry), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="SubsidiaryIcon2Property" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty SubsidiaryIcon2Property =
				DependencyProperty.Register("SubsidiaryIcon2", typeof(Geometry), typeof(SiCMultiButtonListBoxItemBase));

		/// <summary>
		/// Identifiziert die <see cref="ProgressBarValueProperty" />-Abhängigkeitseigenschaft.
		/// </summary>
		public static readonly DependencyProperty ProgressBarValueProperty =
				DependencyProperty.Register("ProgressBarValue", typeof(double), typeof(SiCMultiButtonListBoxItemBase),
											new FrameworkPropertyMetadata(0.0d));
		#endregion

		#region Properties

		/// <summary>
		///     Ruft ein Command ab oder legt dieses fest, das feuert, sobald die MainButton geklickt wird.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt ein Command, das gefeuert wird, sobald der MainButton geklickt wird.")]
		public ICommand MainButtonClickedCommand
		{
			get => (ICommand)GetValue(MainButtonClickedCommandProperty);
			set => SetValue(MainButtonClickedCommandProperty, value);
		}

		/// <summary>
		///     Ruft ein Command ab oder legt dieses fest, das feuert, sobald die MainButton doppelt geklickt wird.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt ein Command, das gefeuert wird, sobald der MainButton geklickt wird.")]
		public ICommand MainButtonDoubleClickedCommand
		{
			get => (ICommand)GetValue(MainButtonDoubleClickedCommandProperty);
			set => SetValue(MainButtonDoubleClickedCommandProperty, value);
		}

		/// <summary>
		///     Ruft ein Command ab oder legt dieses fest, das feuert, sobald die SubsidiaryButton1 geklickt wird.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt ein Command, das gefeuert wird, sobald der SubsidiaryButton1 geklickt wird.")]
		public ICommand SubsidiaryButton1ClickedCommand
		{
			get => (ICommand)GetValue(SubsidiaryButton1ClickedCommandProperty);
			set => SetValue(SubsidiaryButton1ClickedCommandProperty, value);
		}

		/// <summary>
		///     Ruft ein Command ab oder legt dieses fest, das feuert, sobald die SubsidiaryButton2 geklickt wird.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt ein Command, das gefeuert wird, sobald der SubsidiaryButton2 geklickt wird.")]
		public ICommand SubsidiaryButton2ClickedCommand
		{
			get => (ICommand)GetValue(SubsidiaryButton2ClickedCommandProperty);
			set => SetValue(SubsidiaryButton2ClickedCommandProperty, value);
		}

		/// <summary>
		///     Ruft ab oder legt fest, ob es sich um ein Pflicht-Item handelt.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob es sich um ein Pflicht-Item handelt.")]
		public bool IsMandatory
		{
			get => (bool)GetValue(IsMandatoryProperty);
			set => SetValue(IsMandatoryProperty, value);
		}

		/// <summary>
		///     Ruft ab oder legt fest, ob nur der MainButton disabled ist.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob der MainButton disabled ist, die SubsidiaryButtons aber weiterhin enabled sind. Der Disabled-State des MainButtons wird dabei nur simuliert.")]
		public bool IsOnlyMainButtonDisabled
		{
			get => (bool)GetValue(IsOnlyMainButtonDisabledProperty);
			set => SetValue(IsOnlyMainButtonDisabledProperty, value);
		}

		/// <summary>
		///     Ruft die Sichtbarkeit des MainGeometryIcon ab oder legt die fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Sichtbarkeit des MainGeometryIcon")]
		public bool IsMainGeometryIconVisible
		{
			get => (bool)GetValue(IsMainGeometryIconVisibleProperty);
			set => SetValue(IsMainGeometryIconVisibleProperty, value);
		}

		/// <summary>
		///     Ruft die Sichtbarkeit des MainImageIcon ab oder legt die fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Sichtbarkeit des MainImageIcon")]
		public bool IsMainImageIconVisible
		{
			get => (bool)GetValue(IsMainImageIconVisibleProperty);
			set => SetValue(IsMainImageIconVisibleProperty, value);
		}

		/// <summary>
		///     Ruft die Sichtbarkeit des SubsidiaryText ab oder legt die fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Sichtbarkeit des SubsidiaryText")]
		public bool IsSubsidiaryTextVisible
		{
			get => (bool)GetValue(IsSubsidiaryTextVisibleProperty);
			set => SetValue(IsSubsidiaryTextVisibleProperty, value);
		}

		/// <summary>
		///     Ruft IsHitTestVisible des SubsidiaryButton1 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt IsHitTestVisible für SubsidiaryButton1")]
		public bool IsSubsidiaryButton1HitTestVisible
		{
			get => (bool)GetValue(IsSubsidiaryButton1HitTestVisibleProperty);
			set => SetValue(IsSubsidiaryButton1HitTestVisibleProperty, value);
		}

		/// <summary>
		///     Ruft IsHitTestVisible des SubsidiaryButton2 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt IsHitTestVisible für SubsidiaryButton2")]
		public bool IsSubsidiaryButton2HitTestVisible
		{
			get => (bool)GetValue(IsSubsidiaryButton2HitTestVisibleProperty);
			set => SetValue(IsSubsidiaryButton2HitTestVisibleProperty, value);
		}

		/// <summary>
		///     Ruft die Visibility des SubsidiaryButton1 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Sichtbarkeit des SubsidiaryButton1")]
		public bool IsSubsidiaryButton1Visible
		{
			get => (bool)GetValue(IsSubsidiaryButton1VisibleProperty);
			set => SetValue(IsSubsidiaryButton1VisibleProperty, value);
		}

		/// <summary>
		///     Ruft die Visibility des SubsidiaryButton2 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Sichtbarkeit des SubsidiaryButton2")]
		public bool IsSubsidiaryButton2Visible
		{
			get => (bool)GetValue(IsSubsidiaryButton2VisibleProperty);
			set => SetValue(IsSubsidiaryButton2VisibleProperty, value);
		}

		/// <summary>
		///     Ruft ab oder legt fest, ob zu lange Texte gesondert behandelt werden sollen.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob zu lange Texte gesondert behandelt werden sollen.")]
		public bool IsLongTextHandlingEnabled
		{
			get => (bool)GetValue(IsLongTextHandlingEnabledProperty);
			set => SetValue(IsLongTextHandlingEnabledProperty, value);
		}

		/// <summary>
		///     Ruft die Visibility der ProgressBar ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt an, ob die ProgressBar sichtbar sein soll.")]
		public bool IsProgressBarVisible
		{
			get => (bool)GetValue(IsProgressBarVisibleProperty);
			set => SetValue(IsProgressBarVisibleProperty, value);
		}

		/// <summary>
		///     Ruft den Text zum Anzeigen auf dem MainButton ab oder legt diesen fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt den MainText.")]
		public string MainText
		{
			get => (string)GetValue(MainTextProperty);
			set => SetValue(MainTextProperty, value);
		}

		/// <summary>
		///     Ruft den Text zum Anzeigen auf dem SubsidiaryText ab oder legt diesen fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt den SubsidiaryText.")]
		public string SubsidiaryText
		{
			get => (string)GetValue(SubsidiaryTextProperty);
			set => SetValue(SubsidiaryTextProperty, value);
		}

		/// <summary>
		///     Ruft das MainGeometryIcon ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt das MainGeometryIcon.")]
		public Geometry MainGeometryIcon
		{
			get => (Geometry)GetValue(MainGeometryIconProperty);
			set => SetValue(MainGeometryIconProperty, value);
		}

		/// <summary>
		///     Ruft das MainImageIcon ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt das MainImageIcon.")]
		public ImageSource MainImageIcon
		{
			get => (ImageSource)GetValue(MainImageIconProperty);
			set => SetValue(MainImageIconProperty, value);
		}

		/// <summary>
		///     Ruft das SubsidiaryIcon1 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt das SubsidiaryIcon1.")]
		public Geometry SubsidiaryIcon1
		{
			get => (Geometry)GetValue(SubsidiaryIcon1Property);
			set => SetValue(SubsidiaryIcon1Property, value);
		}

		/// <summary>
		///     Ruft das SubsidiaryIcon2 ab oder legt dieses fest.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt das SubsidiaryIcon2.")]
		public Geometry SubsidiaryIcon2
		{
			get => (Geometry)GetValue(SubsidiaryIcon2Property);
			set => SetValue(SubsidiaryIcon2Property, value);
		}

		/// <summary>
		///     Der aktuelle Füllwert der ProgressBar
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Der aktuelle Füllwert der ProgressBar.")]
		public double ProgressBarValue
		{
			get => (double)GetValue(ProgressBarValueProperty);
			set => SetValue(ProgressBarValueProperty, value);
		}

		#endregion

		#region Methods

		/// <summary>
		///     Initialisiert <see cref="SiCMultiButtonListBoxItemBase" />.
		/// </summary>
		public SiCMultiButtonListBoxItemBase()
		{
			MainButtonClickedCommand = new SiCRelayCommand(obj => onMainButtonClicked(obj), obj => onCanMainButtonClicked(obj));
			MainButtonDoubleClickedCommand = new SiCRelayCommand(obj => onMainButtonDoubleClicked(obj), obj => onCanMainButtonDoubleClicked(obj));
			SubsidiaryButton1ClickedCommand = new SiCRelayCommand(obj => onSubsidiaryButton1Clicked(obj), obj => onCanSubsidiaryButton1Clicked(obj));
			SubsidiaryButton2ClickedCommand = new SiCRelayCommand(obj => onSubsidiaryButton2Clicked(obj), obj => onCanSubsidiaryButton2Clicked(obj));
		}

		/// <summary>
		///     Wird aufgerufen, wenn der MainButton geklickt wurde.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		protected virtual void onMainButtonClicked(object obj)
		{
			// Absichtlich freigelassen.
		}

		/// <summary>
		///     Gibt an, ob das Ausführen des Commands <seealso cref="MainButtonClickedCommand" /> zulässig ist.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		/// <returns>
		///     <c>true</c> falls das Ausführen des Commands <seealso cref="MainButtonClickedCommand" /> zulässig ist;
		///     andernfalls <c>false</c>.
		/// </returns>
		protected virtual bool onCanMainButtonClicked(object obj)
		{
			return true;
		}

		/// <summary>
		///     Wird aufgerufen, sobald der MainButton doppelt geklickt wurde.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		protected virtual void onMainButtonDoubleClicked(object obj)
		{
			// Absichtlich freigelassen.
		}

		/// <summary>
		///     Gibt an, ob das Ausführen des Commands <seealso cref="MainButtonDoubleClickedCommand" /> zulässig ist.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		/// <returns>
		///     <c>true</c> falls das Ausführen des Commands <seealso cref="MainButtonDoubleClickedCommand" /> zulässig ist;
		///     andernfalls <c>false</c>.
		/// </returns>
		protected virtual bool onCanMainButtonDoubleClicked(object obj)
		{
			return true;
		}

		/// <summary>
		///     Wird aufgerufen, wenn der SubsidiaryButton1 geklickt wurde.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		protected virtual void onSubsidiaryButton1Clicked(object obj)
		{
			// Absichtlich freigelassen.
		}

		/// <summary>
		///     Gibt an, ob das Ausführen des Commands <seealso cref="SubsidiaryButton1ClickedCommand" /> zulässig ist.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		/// <returns>
		///     <c>true</c> falls das Ausführen des Commands <seealso cref="SubsidiaryButton1ClickedCommand" /> zulässig ist;
		///     andernfalls <c>false</c>.
		/// </returns>
		protected virtual bool onCanSubsidiaryButton1Clicked(object obj)
		{
			return true;
		}

		/// <summary>
		///     Wird aufgerufen, wenn der SubsidiaryButton2 geklickt wurde.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		protected virtual void onSubsidiaryButton2Clicked(object obj)
		{
			// Absichtlich freigelassen.
		}

		/// <summary>
		///     Gibt an, ob das Ausführen des Commands <seealso cref="SubsidiaryButton2ClickedCommand" /> zulässig ist.
		/// </summary>
		/// <param name="obj">Das Argument, welches von dem SiCRelayCommand verwendet wird.</param>
		/// <returns>
		///     <c>true</c> falls das Ausführen des Commands <seealso cref="SubsidiaryButton2ClickedCommand" /> zulässig ist;
		///     andernfalls <c>false</c>.
		/// </returns>
		protected virtual bool onCanSubsidiaryButton2Clicked(object obj)
		{
			return true;
		}

		#endregion
	}
}
