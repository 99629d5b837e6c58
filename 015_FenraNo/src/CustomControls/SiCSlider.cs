using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Gibt einen Slider zurück mit Default-Button auf der rechten Seite. 
	/// </summary>
	[TemplatePart(Name = TemplatePartNameTrack, Type = typeof(Track))]
	[TemplatePart(Name = TemplatePartNameDefault, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = TemplatePartNameLeftText, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = TemplatePartNameRightText, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = TemplatePartNameTickTextPanel, Type = typeof(Canvas))]
	[TemplatePart(Name = TemplatePartNameThumb, Type = typeof(Thumb))]
	public class SiCSlider : Slider
	{
		private const double OpacityDimmerDistance = 25;
		private const string TemplatePartNameTrack = "PART_Track";
		private const string TemplatePartNameDefault = "PART_Default";
		private const string TemplatePartNameLeftText = "PART_LeftText";
		private const string TemplatePartNameRightText = "PART_RightText";
		private const string TemplatePartNameTickTextPanel = "PART_TickTextPanel";
		private const string TemplatePartNameThumb = "PART_Thumb";

		private Track _sliderTrack;
		private FrameworkElement _defaultElement;
		private FrameworkElement _leftTextElement;
		private FrameworkElement _rightTextElement;
		private Canvas _tickTextCanvas;
		private Thumb _sliderThumb;
		private bool _isMouseEntered;

		public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit",
																							 typeof(string),
																							 typeof(SiCSlider),
																							 new FrameworkPropertyMetadata(string.Empty));

		public static readonly DependencyProperty MinimumTextProperty = DependencyProperty.Register("MinimumText",
																						  typeof(string),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(string.Empty,
																																 null,
																																 MinimumTextPropertyCoerceValue));

		public static readonly DependencyProperty MaximumTextProperty = DependencyProperty.Register("MaximumText",
																						  typeof(string),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(string.Empty,
																														 null,
																														 MaximumTextPropertyCoerceValue));

		public static readonly DependencyProperty IsQualitativeProperty = DependencyProperty.Register("IsQualitative",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ThumbValueProperty = DependencyProperty.Register("ThumbValue",
																						  typeof(string),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(string.Empty));

		public static readonly DependencyProperty HasDefaultProperty = DependencyProperty.Register("HasDefault",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty HasUnitInTextProperty = DependencyProperty.Register("HasUnitInText",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register("DefaultValue",
																						  typeof(double),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(5D, DefaultValuePropertyChanged));

		public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision",
																						  typeof(double),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(0D));

		public static readonly DependencyProperty CurrentSliderStateProperty = DependencyProperty.Register("CurrentSliderState",
																						  typeof(SiESliderState),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(SiESliderState.Unknown));

		public static readonly DependencyProperty ComputedLeftOpacityProperty = DependencyProperty.Register("ComputedLeftOpacity",
																						  typeof(double),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(1.0,
																														null,
																														ComputedLeftOpacityCoerceValue));

		public static readonly DependencyProperty ComputedRightOpacityProperty = DependencyProperty.Register("ComputedRightOpacity",
																						  typeof(double),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(1.0,
																														null,
																														ComputedRightOpacityCoerceValue));

		public static readonly DependencyProperty SetFocusSwitchProperty = DependencyProperty.Register("SetFocusSwitch",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false,
																														FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
																														new PropertyChangedCallback(SetFocusSwitchPropertyChanged)));

		public static readonly DependencyProperty ShowMinimumProperty = DependencyProperty.Register("ShowMinimum",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ShowMaximumProperty = DependencyProperty.Register("ShowMaximum",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ShowValueProperty = DependencyProperty.Register("ShowValue",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty DrawStartEndTickProperty = DependencyProperty.Register("DrawStartEndTick",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty DrawOnlyTextTicksProperty = DependencyProperty.Register("DrawOnlyTextTicks",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ShowTickTextProperty = DependencyProperty.Register("ShowTickText",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty TickTextFormatProperty = DependencyProperty.Register("TickTextFormat",
																						  typeof(string),
																						  typeof(SiCSlider));

		public static readonly DependencyProperty TickTextConverterProperty = DependencyProperty.Register("TickTextConverter",
																						  typeof(IValueConverter),
																						  typeof(SiCSlider));

		public static readonly DependencyProperty TextTicksProperty = DependencyProperty.Register("TextTicks",
																						  typeof(DoubleCollection),
																						  typeof(SiCSlider));

		public static readonly DependencyProperty IsTouchCapableProperty = DependencyProperty.Register("IsTouchCapable",
																						   typeof(bool),
																						   typeof(SiCSlider),
																						   new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ValuesHorizontalModeProperty = DependencyProperty.Register("ValuesHorizontalMode",
																						  typeof(bool),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty SliderRightFillProperty = DependencyProperty.Register("SliderRightFill",
																						   typeof(Brush),
																						   typeof(SiCSlider),
																						   new FrameworkPropertyMetadata(Brushes.Transparent));

		public static readonly DependencyProperty ThumbSizeProperty = DependencyProperty.Register("ThumbSize",
																						   typeof(double),
																						   typeof(SiCSlider),
																						   new FrameworkPropertyMetadata(0D));

		public static readonly DependencyProperty ThumbMarginProperty = DependencyProperty.Register("ThumbMargin",
																						  typeof(Thickness),
																						  typeof(SiCSlider),
																						  new FrameworkPropertyMetadata(new Thickness(0D, 0, 0, 0)));

		/// <summary>
		/// Gibt zurück oder setzt die entsprechende Einheit, die angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die entsprechende Einheit, die angezeigt werden soll.")]
		public string Unit { get => (string)GetValue(UnitProperty); set => SetValue(UnitProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt die String-Repräsentation für Minimum.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die String-Repräsentation für Minimum.")]
		public string MinimumText { get => (string)GetValue(MinimumTextProperty); set => SetValue(MinimumTextProperty, value); }

		private static object MinimumTextPropertyCoerceValue(DependencyObject sender, object baseValue)
		{
			return MaxOrMinTextValue(sender, baseValue, false);
		}

		/// <summary>
		/// Gibt zurück oder setzt die String-Repräsentation für Maximum.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die String-Repräsentation für Maximum.")]
		public string MaximumText { get => (string)GetValue(MaximumTextProperty); set => SetValue(MaximumTextProperty, value); }

		private static object MaximumTextPropertyCoerceValue(DependencyObject sender, object baseValue)
		{
			return MaxOrMinTextValue(sender, baseValue, true);
		}

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt, ob der Slider qualitativ oder quantitativ ist.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Slider qualitativ oder quantitativ ist.")]
		public bool IsQualitative { get => (bool)GetValue(IsQualitativeProperty); set => SetValue(IsQualitativeProperty, value); }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("MyDescription")]
		public string ThumbValue { get => (string)GetValue(ThumbValueProperty); set => SetValue(ThumbValueProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt, ob ein Default-Button angezeigt wird oder nicht.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob ein Default-Button angezeigt wird oder nicht.")]
		public bool HasDefault { get => (bool)GetValue(HasDefaultProperty); set => SetValue(HasDefaultProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt, ob ein Unit neben dem Text angezeigt wird oder nicht.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob ein Unit neben dem Text angezeigt wird oder nicht.")]
		public bool HasUnitInText { get => (bool)GetValue(HasUnitInTextProperty); set => SetValue(HasUnitInTextProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt den Default-Wert.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt den Default-Wert.")]
		public double DefaultValue { get => (double)GetValue(DefaultValueProperty); set => SetValue(DefaultValueProperty, value); }

		private static void DefaultValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var control = sender as SiCSlider;

			if (control != null)
				control.InvalidateDefaultPosition();
		}

		/// <summary>
		/// Gibt zurück oder setzt die Anzahl der Nachkommastellen, die für Max- und MinValue angezeigt werden sollen.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die Anzahl der Nachkommastellen, die für Max- und MinValue angezeigt werden sollen.")]
		public double Precision { get => (double)GetValue(PrecisionProperty); set => SetValue(PrecisionProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt, ob der Default Wert der vorherige Wert ist oder nicht.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Default Wert der vorherige Wert ist oder nicht.")]
		public SiESliderState CurrentSliderState { get => (SiESliderState)GetValue(CurrentSliderStateProperty); set => SetValue(CurrentSliderStateProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Minimalwert in der Regel anzeigt.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Minimalwert in der Regel anzeigt.")]
		public double ComputedLeftOpacity
		{
			get => (double)GetValue(ComputedLeftOpacityProperty);

			private set => SetValue(ComputedLeftOpacityProperty, value);
		}

		private static object ComputedLeftOpacityCoerceValue(DependencyObject sender, object baseValue)
		{
			double value = (double)baseValue;

			var slider = sender as SiCSlider;

			if (slider != null)
				if (!slider._isMouseEntered && !slider.ShowValue)
					value = 1;

			return value;
		}

		/// <summary>
		/// Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Maximalwert in der Regel anzeigt.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt (private) die Sichtbarkeit des Textes, der den Maximalwert in der Regel anzeigt.")]
		public double ComputedRightOpacity
		{
			get => (double)GetValue(ComputedRightOpacityProperty);

			private set => SetValue(ComputedRightOpacityProperty, value);
		}

		private static object ComputedRightOpacityCoerceValue(DependencyObject sender, object baseValue)
		{
			double value = (double)baseValue;

			var slider = sender as SiCSlider;

			if (slider != null)
				if (!slider._isMouseEntered && !slider.ShowValue)
					value = 1;

			return value;
		}

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
		public bool SetFocusSwitch { get => (bool)GetValue(SetFocusSwitchProperty); set => SetValue(SetFocusSwitchProperty, value); }

		private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var element = sender as SiCSlider;

			if (element != null)
			{
				if (args.NewValue != null && (bool)args.NewValue)
				{
					if (element.IsEnabled && element.Focusable)
						element.Focus();

					element.Dispatcher.BeginInvoke(new Action(() => { element.SetCurrentValue(SetFocusSwitchProperty, false); }), System.Windows.Threading.DispatcherPriority.Send);
				}
			}
		}

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob der Minimum-Wert am Slider angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Minimum-Wert am Slider angezeigt werden soll.")]
		public bool ShowMinimum { get => (bool)GetValue(ShowMinimumProperty); set => SetValue(ShowMinimumProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob der Maximum-Wert am Slider angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Maximum-Wert am Slider angezeigt werden soll.")]
		public bool ShowMaximum { get => (bool)GetValue(ShowMaximumProperty); set => SetValue(ShowMaximumProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob der Maximum-Wert am Slider angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Maximum-Wert am Slider angezeigt werden soll.")]
		public bool ShowValue { get => (bool)GetValue(ShowValueProperty); set => SetValue(ShowValueProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob der Anfangs- und der Endpunkt in der Tickbar gezeichnet werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description(" Gibt zurück oder setzt einen Wert, der festlegt ob der Anfangs- und der Endpunkt in der Tickbar gezeichnet werden soll.")]
		public bool DrawStartEndTick { get => (bool)GetValue(DrawStartEndTickProperty); set => SetValue(DrawStartEndTickProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den TextTicks gezeichnet werden sollen.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ticks nur an den TextTicks gezeichnet werden sollen.")]
		public bool DrawOnlyTextTicks { get => (bool)GetValue(DrawOnlyTextTicksProperty); set => SetValue(DrawOnlyTextTicksProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt ob an den einzelnen Ticks ein entsprechender Text angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob an den einzelnen Ticks ein entsprechender Text angezeigt werden soll.")]
		public bool ShowTickText { get => (bool)GetValue(ShowTickTextProperty); set => SetValue(ShowTickTextProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Converter, der aus einem Slider-Wert einen formatierten Text erstellen soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Converter, der aus einem Slider-Wert einen formatierten Text erstellen soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.")]
		public string TickTextFormat { get => (string)GetValue(TickTextFormatProperty); set => SetValue(TickTextFormatProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Converter, mit dem aus einem Slider-Wert ein formatierter Text erstellt werden soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Converter, mit dem aus einem Slider-Wert ein formatierter Text erstellt werden soll. Dies dient letztlich zur formatierten Darstellung der Werte an den einzelnen Ticks. Wird somit nur verwendet wenn ShowTickText auf True gesetzt ist.")]
		public IValueConverter TickTextConverter { get => (IValueConverter)GetValue(TickTextConverterProperty); set => SetValue(TickTextConverterProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt ein Liste mit double-Werten als an denen ein Text angezeigt werden soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt ein Liste mit double-Werten als an denen ein Text angezeigt werden soll.")]
		public DoubleCollection TextTicks { get => (DoubleCollection)GetValue(TextTicksProperty); set => SetValue(TextTicksProperty, value); }

		/// <summary>
		/// Gibt zurück oder setzt einen Wert, der festlegt, ob der SiCSlider visuell touch-fähig ist.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der SiCSlider visuell touch-fähig ist.")]
		public bool IsTouchCapable { get => (bool)GetValue(IsTouchCapableProperty); set => SetValue(IsTouchCapableProperty, value); }

		/// <summary>
		/// Gibt an, ob die Zahlenwerte des Sliders auf selber Höhe links und rechts neben diesem dargestellt werden.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt an, ob die Zahlenwerte des Sliders auf selber Höhe links und rechts neben diesem dargestellt werden.")]
		public bool ValuesHorizontalMode { get => (bool)GetValue(ValuesHorizontalModeProperty); set => SetValue(ValuesHorizontalModeProperty, value); }

		/// <summary>
		/// Die Farbe, die der rechte Teil des Slider-Balkens haben soll.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Die Farbe, die der rechte Teil des Slider-Balkens haben soll.")]
		public Brush SliderRightFill { get => (Brush)GetValue(SliderRightFillProperty); set => SetValue(SliderRightFillProperty, value); }

		/// <summary>
		/// Die Größe des Slider Thumbs
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Die Größe des Slider Thumbs")]
		public double ThumbSize { get => (double)GetValue(ThumbSizeProperty); set => SetValue(ThumbSizeProperty, value); }

		/// <summary>
		/// Der Margin des Slider Thumbs
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Der Margin des Slider Thumbs")]
		public Thickness ThumbMargin { get => (Thickness)GetValue(ThumbMarginProperty); set => SetValue(ThumbMarginProperty, value); }

		public SiCSlider()
		{
			Loaded += OnSiCSliderLoaded;
			Unloaded += OnSiCSliderUnloaded;
		}

		static SiCSlider()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSlider), new FrameworkPropertyMetadata(typeof(SiCSlider)));
		}

		/// <summary>
		/// Erstelle ein peripher Textelement abhängig vom Wert und füge es in den bereitgestellten Canvas ein. 
		/// Basierend auf dem Wert wird der Wert am Slider mittig an diesen Wert platziert.
		/// (Im Regelfall wird der Wert am Slider nur an den tickValues gezeichnet.)
		/// </summary>
		/// <param name="value">Wert, für den ein TextBlock eingefügt werden soll</param>
		/// <param name="parent">Element, in das der entsprechende TextBlock eingefügt werden soll.</param>
		private void AddTickTextBlock(double value, Canvas parent)
		{
			double totalValue = Math.Abs(base.Minimum - base.Maximum);
			if (Minimum < 0 && Maximum > 0)
				totalValue = Math.Abs(base.Minimum) + Math.Abs(base.Maximum);

			string text = value.ToString() + " " + Unit.ToString();
			if (!string.IsNullOrWhiteSpace(TickTextFormat))
				text = string.Format(TickTextFormat, value);
			if (TickTextConverter != null)
				text = (string)TickTextConverter.Convert(value, null, Unit, null);

			double relativeValue = value / totalValue;
			if (Minimum > 0 && Maximum > 0)
				relativeValue = (Math.Abs(value - Minimum)) / totalValue;
			else if (Minimum < 0 && Maximum < 0)
				relativeValue = (Math.Abs(value - Minimum)) / totalValue;
			else if (Minimum < 0 && Maximum > 0)
			{
				if (value >= 0)
					relativeValue = (value + Math.Abs(Minimum)) / totalValue;
				else
					relativeValue = (Math.Abs(value - Minimum)) / totalValue;
			}

			double x = relativeValue * parent.ActualWidth;
			SiCTextBlock textBlock = new SiCTextBlock();
			textBlock.Text = text;
			textBlock.Tag = relativeValue;
			textBlock.SetValue(Canvas.LeftProperty, x);
			textBlock.SizeChanged += new SizeChangedEventHandler(TickTextBlock_SizeChanged);
			parent.Children.Add(textBlock);
		}

		private void InvalidateTickText()
		{
			if (TextTicks != null && TextTicks.Count > 0 && ShowTickText && (_tickTextCanvas != null) && (_tickTextCanvas.ActualWidth != 0) && (!double.IsNaN(_tickTextCanvas.ActualWidth)) && !double.IsInfinity(_tickTextCanvas.ActualWidth))
			{
				_tickTextCanvas.Children.Clear();

				if (DrawStartEndTick)
				{
					AddTickTextBlock(Minimum, _tickTextCanvas);
					AddTickTextBlock(Maximum, _tickTextCanvas);
				}

				foreach (double tickValue in TextTicks)
				{
					AddTickTextBlock(tickValue, _tickTextCanvas);
				}
			}
		}

		private void InvalidateTickTextPosition()
		{
			if (TextTicks != null && TextTicks.Count > 0 && ShowTickText && (_tickTextCanvas != null) && (_tickTextCanvas.ActualWidth != 0) && (!double.IsNaN(_tickTextCanvas.ActualWidth)) && !double.IsInfinity(_tickTextCanvas.ActualWidth))
			{
				foreach (var child in _tickTextCanvas.Children)
				{
					var textBlock = child as SiCTextBlock;

					if (textBlock != null)
					{
						double trackWidth = _sliderTrack.ActualWidth;
						double width = Convert.ToDouble(textBlock.Tag) * trackWidth;
						double x = width;

						if (textBlock.ActualWidth != 0 && !double.IsNaN(textBlock.ActualWidth) && !double.IsInfinity(textBlock.ActualWidth))
						{
							var farthestPoint = width + (textBlock.ActualWidth);
							x = (width - (textBlock.ActualWidth / 2)); //x-Offset = auf die halbe Breite vom TextBlock
							if (x < 0) //Sorgt dafür, wenn der Anfang vom Text am Slider außerhalb von diesem liegt, dass dieser komplett am Slider angezeigt wird.
								x = 0;
							else if (farthestPoint > trackWidth) //Sorgt dafür, dass wenn das Elemente rechts außerhalb liegt, das Ende von diesem an das rechte Ende vom Slider gesetzt wird.
								x = trackWidth - textBlock.ActualWidth;

							textBlock.SetValue(Canvas.LeftProperty, x);
						}
					}
				}
			}
		}

		private void InvalidateDefaultPosition()
		{
			if (_defaultElement != null && !double.IsNaN(_defaultElement.ActualWidth) && !double.IsInfinity(_defaultElement.ActualWidth))
			{
				double defaultOffset = GetDefaultOffset();

				defaultOffset -= _defaultElement.ActualWidth / 2;

				Thickness margin = _defaultElement.Margin;
				margin.Left = defaultOffset;
				_defaultElement.Margin = margin;
			}
		}

		private void InvalidateTextOpacity()
		{
			InvalidateFrameworkElementOpacity(ComputedLeftOpacityProperty, _leftTextElement);
			InvalidateFrameworkElementOpacity(ComputedRightOpacityProperty, _rightTextElement);
		}

		private void InvalidateFrameworkElementOpacity(DependencyProperty currentProperty, FrameworkElement element)
		{
			double opacity = 1;

			if (_sliderTrack != null)
			{
				Rect thumbVisualRectangle = _sliderTrack.Thumb.TransformToVisual(this).TransformBounds(new Rect(0, 0, _sliderTrack.Thumb.ActualWidth, _sliderTrack.Thumb.ActualHeight));

				if (element != null)
				{
					Rect elementVisualRectangle = element.TransformToVisual(this).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));

					if (Rect.Intersect(thumbVisualRectangle, elementVisualRectangle).IsEmpty)
					{
						double distance = 0;

						if (base.Orientation == Orientation.Horizontal)
						{
							if (elementVisualRectangle.X < thumbVisualRectangle.X)
							{
								distance = Math.Abs(elementVisualRectangle.TopRight.X - thumbVisualRectangle.TopLeft.X);
							}
							else
							{
								distance = Math.Abs(elementVisualRectangle.TopLeft.X - thumbVisualRectangle.TopRight.X);
							}
						}
						else
						{
							if (elementVisualRectangle.Y < thumbVisualRectangle.Y)
							{
								distance = Math.Abs(elementVisualRectangle.BottomLeft.Y - thumbVisualRectangle.TopLeft.Y);
							}
							else
							{
								distance = Math.Abs(elementVisualRectangle.TopLeft.Y - thumbVisualRectangle.BottomLeft.Y);
							}
						}

						if (distance < OpacityDimmerDistance)
							opacity = distance / OpacityDimmerDistance;
					}
					else
					{
						opacity = 0;
					}
				}
			}

			SetCurrentValue(currentProperty, opacity);
		}

		private double GetDefaultOffset()
		{
			double offset = 0;

			if (!double.IsInfinity(ActualWidth) && !double.IsNaN(ActualWidth))
			{
				double totalValue = Maximum - Minimum;

				if (totalValue != 0)
					offset = (ActualWidth / totalValue) * (DefaultValue - Minimum);
			}

			return offset;
		}

		private void SetCurrentSliderState(SiESliderState currentState)
		{
			if (currentState != CurrentSliderState)
			{
				bool cancelChange = true;

				switch (currentState)
				{
					case SiESliderState.Started:
						{
							switch (CurrentSliderState)
							{
								case SiESliderState.Unknown:
								case SiESliderState.Completed:
									cancelChange = false;
									break;
							}
						}
						break;
					case SiESliderState.ValueChanged:
						{
							switch (CurrentSliderState)
							{
								case SiESliderState.Unknown:
								case SiESliderState.Started:
									cancelChange = false;
									break;
							}
						}
						break;
					case SiESliderState.Completed:
						{
							switch (CurrentSliderState)
							{
								case SiESliderState.Unknown:
								case SiESliderState.Started:
								case SiESliderState.ValueChanged:
									if (Mouse.LeftButton == MouseButtonState.Released &&
										!Keyboard.IsKeyDown(Key.Up) &&
										!Keyboard.IsKeyDown(Key.Down) &&
										!Keyboard.IsKeyDown(Key.Left) &&
										!Keyboard.IsKeyDown(Key.Right))
										cancelChange = false;
									break;
							}
						}
						break;
					case SiESliderState.Unknown:
						cancelChange = false;
						break;
					default:
						cancelChange = false;
						break;
				}

				if (!cancelChange)
					SetCurrentValue(CurrentSliderStateProperty, currentState);
			}
		}

		private static string MaxOrMinTextValue(DependencyObject sender, object baseValue, bool maxOrMinRange)
		{
			string value = baseValue as string;

			var slider = sender as SiCSlider;

			if ((slider != null) && !slider.IsQualitative)
			{
				var item = maxOrMinRange ? slider.Maximum : slider.Minimum;

				if (slider.HasUnitInText)
				{
					value = string.Format("{0:F" + slider.Precision + "}{1}", item, slider.Unit);
				}
				else
					value = string.Format("{0:F" + slider.Precision + "}", item);
			}

			return value;
		}

		#region Overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_defaultElement = GetTemplateChild(TemplatePartNameDefault) as FrameworkElement;
			if (_defaultElement != null)
			{
				InvalidateDefaultPosition();
			}

			_leftTextElement = GetTemplateChild(TemplatePartNameLeftText) as FrameworkElement;
			_rightTextElement = GetTemplateChild(TemplatePartNameRightText) as FrameworkElement;
			_sliderTrack = GetTemplateChild(TemplatePartNameTrack) as Track;
			_sliderThumb = GetTemplateChild(TemplatePartNameThumb) as Thumb;

			_tickTextCanvas = GetTemplateChild(TemplatePartNameTickTextPanel) as Canvas;
			if (_tickTextCanvas != null)
				_tickTextCanvas.SizeChanged += _tickTextCanvas_SizeChanged;
			InvalidateTickText();

			if (ShowValue)
				ThumbValue = (string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:F" + Precision + "}{1}", Value, Unit));
		}

		private void _tickTextCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			InvalidateTickText();
		}

		protected override void OnValueChanged(double oldValue, double newValue)
		{
			base.OnValueChanged(oldValue, newValue);

			SetCurrentSliderState(SiESliderState.ValueChanged);

			ThumbValue = (string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:F" + Precision + "}{1}", newValue, Unit));

			InvalidateTextOpacity();
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			_isMouseEntered = true;
			InvalidateTextOpacity();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			_isMouseEntered = false;
			InvalidateTextOpacity();
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			SetCurrentSliderState(SiESliderState.Started);
			base.OnPreviewMouseLeftButtonDown(e);
			_sliderThumb.CaptureMouse();
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (_sliderThumb.IsMouseCaptured)
				_sliderThumb.ReleaseMouseCapture();

			base.OnPreviewMouseLeftButtonUp(e);
			SetCurrentSliderState(SiESliderState.Completed);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			if (((e.Key == Key.Left || e.Key == Key.Right)
				&& Orientation == Orientation.Vertical)
				|| ((e.Key == Key.Up || e.Key == Key.Down)
				&& Orientation == Orientation.Horizontal))
			{
				e.Handled = true;
			}

			if (((e.Key == Key.Left || e.Key == Key.Right)
				&& Orientation == Orientation.Horizontal)
				|| ((e.Key == Key.Up || e.Key == Key.Down)
				&& Orientation == Orientation.Vertical))
			{
				SetCurrentSliderState(SiESliderState.Started);
			}
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);

			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				SetCurrentSliderState(SiESliderState.Completed);
			}
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonDown(e);

			if (HasDefault)
				SetCurrentValue(ValueProperty, DefaultValue);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			InvalidateTickTextPosition();
			InvalidateTextOpacity();//Wird dadurch ausgeführt, da nur damit erkannt wird, ob das Objekt aus den SliderBereich oder an den Ticks liegt. Dies kann nur die Opacity bestimmen, nachdem das Rendering vollzogen wird und man somit dessen TransfromToVisual ausführen kann.
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == TicksProperty ||
				e.Property == TextTicksProperty ||
				e.Property == ShowTickTextProperty ||
				e.Property == TickTextConverterProperty ||
				e.Property == TickTextFormatProperty ||
				e.Property == UnitProperty ||
				e.Property == DrawStartEndTickProperty ||
				e.Property == DrawOnlyTextTicksProperty)
			{
				InvalidateTickText();
			}

			if (e.Property == MinimumProperty ||
				e.Property == UnitProperty ||
				e.Property == HasUnitInTextProperty ||
				e.Property == PrecisionProperty ||
				e.Property == IsQualitativeProperty)
			{
				CoerceValue(MinimumTextProperty);
			}

			if (e.Property == MaximumProperty ||
				e.Property == UnitProperty ||
				e.Property == HasUnitInTextProperty ||
				e.Property == PrecisionProperty ||
				e.Property == IsQualitativeProperty)
			{
				CoerceValue(MaximumTextProperty);
			}
		}
		#endregion

		private void OnSiCSliderUnloaded(object sender, RoutedEventArgs e)
		{
			if (_defaultElement != null)
				_defaultElement.Loaded -= DefaultElement_Loaded;

			SizeChanged -= SiCSlider_SizeChanged;
		}

		private void OnSiCSliderLoaded(object sender, RoutedEventArgs e)
		{
			if (_defaultElement != null)
				_defaultElement.Loaded += DefaultElement_Loaded;

			SizeChanged += SiCSlider_SizeChanged;
			InvalidateDefaultPosition();
		}

		private void SiCSlider_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			InvalidateDefaultPosition();
		}

		private void DefaultElement_Loaded(object sender, RoutedEventArgs e)
		{
			InvalidateDefaultPosition();
		}

		private void TickTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			//Wiederholt es solange, bis die InvalidateTickTextPosition übernimmt. Wird verwendet, da die ActualWidth vom TextBlock nur dann korrekt ist, wenn das Layout vollendet wird. Normalerweise ordert dann ein OnRender an, welches den Platz vom Text im Slider bestimmt. Wird das nicht aufgerufen, sorgt nur der SizeChanged (welcher Initial 2x bei einem Text aufgerufen wird) dafür, dass dieser angezeigt wird.
			//Das erste mal wo es beimeinem TextBlock aufgerufen wird ist es noch nicht ganz sichtbar und somit ist dessen ActualWidth noch kein korrekter Wert (im Verhältniss zur Lebenszeit). Wird er hier nicht ausgeschlossen, somit wird das Layout nicht richtig berücksichtigt und jegliche Ausrichtung raus gehauen. Wird er hier bereits ausschlossen, wird das Problem nur einmalig behoben und die Texte können sich nach wie vor positionieren. Somit wird die Position beim Sliden nicht mehr ordnungsgemäß berechnet, wenn einmalig der Wert außerhalb des Sliders außerhalb von diesem war.
			(sender as SiCTextBlock).SizeChanged -= TickTextBlock_SizeChanged;
			InvalidateTickTextPosition();
		}
	}
}
