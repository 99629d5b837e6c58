using FenraNo.Manager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Klasse für eine bearbeitbare Textbox mit wählbarem Style-Pattern und Input-Pattern
    /// </summary>
    public class SiCTextBox : TextBox, ICommandSource
    {
        #region DependencyProperties

        /// <summary>
        ///     Registers a dependency property as backing store for the InputPattern property.
        /// </summary>
        public static readonly DependencyProperty InputPatternProperty
            = DependencyProperty.Register("InputPattern", typeof(SiEInputPatternTextBox), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(SiEInputPatternTextBox.Default));

        /// <summary>
        ///     Registers a dependency property as backing store for the StylePattern property.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty
                    = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternTextBox), typeof(SiCTextBox),
                        new FrameworkPropertyMetadata(SiEStylePatternTextBox.Default));

        /// <summary>
        ///     Registers a dependency property as backing store for the IsTextCoerced property.
        /// </summary>
        public static readonly DependencyProperty IsTextCoercedProperty
                    = DependencyProperty.Register("IsTextCoerced", typeof(bool), typeof(SiCTextBox),
                        new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Registers a dependency property as backing store for the SetFocusSwitch property.
        /// </summary>
        public static readonly DependencyProperty SetFocusSwitchProperty = DependencyProperty.Register("SetFocusSwitch"
                    , typeof(bool), typeof(SiCTextBox),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFocusSwitchPropertyChanged));

        /// <summary>
        ///     Registers a dependency property as backing store for the Watermark property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty
            = DependencyProperty.Register("Watermark", typeof(string), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        ///     Registers a dependency property as backing store for the ShowWatermark property.
        /// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty
            = DependencyProperty.Register("ShowWatermark", typeof(bool), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(false));


        /// <summary>
        ///     Registers a dependency property as backing store for the NumericalValueRangeMinimum property.
        /// </summary>
        public static readonly DependencyProperty NumericalValueRangeMinimumProperty
            = DependencyProperty.Register("NumericalValueRangeMinimum", typeof(double), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(NumericalValueRangeChanged)));

        /// <summary>
        ///     Registers a dependency property as backing store for the NumericalValueRangeMaximum property.
        /// </summary>
        public static readonly DependencyProperty NumericalValueRangeMaximumProperty
            = DependencyProperty.Register("NumericalValueRangeMaximum", typeof(double), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(NumericalValueRangeChanged)));

        /// <summary>
        ///     Registers a dependency property as backing store for the ValueOutOfRangeTooltipText property.
        /// </summary>
        public static readonly DependencyProperty ValueOutOfRangeTooltipTextProperty
            = DependencyProperty.Register("ValueOutOfRangeTooltipText", typeof(string), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        ///     Registers a dependency property as backing store for the HasClearTextButton property.
        /// </summary>
        public static readonly DependencyProperty HasClearTextButtonProperty
            = DependencyProperty.Register("HasClearTextButton", typeof(bool), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Registers a dependency property as backing store for the IsNumericalValueOutOfRange property.
        /// </summary>
        public static readonly DependencyProperty IsNumericalValueOutOfRangeProperty
                    = DependencyProperty.Register("IsNumericalValueOutOfRange", typeof(bool), typeof(SiCTextBox),
                        new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Registers a dependency property as backing store for the IsMinOrMaxSliderValueValid property.
        /// </summary>
        public static readonly DependencyProperty IsMinOrMaxSliderValueValidProperty
                             = DependencyProperty.Register("IsMinOrMaxSliderValueValid", typeof(bool), typeof(SiCTextBox),
                                 new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsMandatoryProperty
            = DependencyProperty.Register("IsMandatory", typeof(bool), typeof(SiCTextBox),
               new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command", typeof(ICommand), typeof(SiCTextBox));

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty
            = DependencyProperty.Register("CommandParameter", typeof(object), typeof(SiCTextBox));

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty
            = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(SiCTextBox));

        /// <summary>
        /// For Parameters: If a parameter is selected, it should have a blue border.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty 
            = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Unit
        /// </summary>
        public static readonly DependencyProperty UnitProperty
            = DependencyProperty.Register("Unit", typeof(string), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(null, NumericalValueRangeChanged));

        /// <summary>
        /// Error text, that is shown in a ToolTip.
        /// </summary>
        public static readonly DependencyProperty ErrorTextProperty
            = DependencyProperty.Register("ErrorText", typeof(string), typeof(SiCTextBox),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Bestimmt wenn diese Eigenschaft auf true gesetzt ist, dann bleibt das Style der Textbox im Readonly Modus gleich.
        /// </summary>
        public static readonly DependencyProperty IsPreserveStyleOnReadOnlyProperty
                    = DependencyProperty.Register("IsPreserveStyleOnReadOnly", typeof(bool), typeof(SiCTextBox),
                        new FrameworkPropertyMetadata(false));


        /// <summary>
        /// Hier können gültige InputPatterns der Textbox für den Benutzer angesetzt werden
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurueck oder setzt das Pattern mit welchem der Input validiert wird. Nur gueltiger Userinput wird zugelassen.")]
        public SiEInputPatternTextBox InputPattern
        {
            get
            {
                return (SiEInputPatternTextBox)GetValue(InputPatternProperty);
            }

            set
            {
                SetValue(InputPatternProperty, value);
            }
        }

        /// <summary>
        /// Hier kann das zu verwendende StylePattern angegeben werden
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
        public SiEStylePatternTextBox StylePattern
        {
            get
            {
                return (SiEStylePatternTextBox)GetValue(StylePatternProperty);
            }

            set
            {
                SetValue(StylePatternProperty, value);
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt ob der Text Coerced wird oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Text Coerced wird oder nicht.")]
        public bool IsTextCoerced
        {
            get
            {
                return (bool)GetValue(IsTextCoercedProperty);
            }

            set
            {
                SetValue(IsTextCoercedProperty, value);
            }
        }

        /// <summary>
        /// Wird die Variable im ViewModel True, wird die Focus ausgelöst.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
        public bool SetFocusSwitch
        {
            get
            {
                return (bool)GetValue(SetFocusSwitchProperty);
            }

            set
            {
                SetValue(SetFocusSwitchProperty, value);
            }
        }

        private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCTextBox element = sender as SiCTextBox;

            if ((element != null) && (args.NewValue != null))
            {
                if ((bool)args.NewValue == true)
                {
                    if (element.IsEnabled == true && element.Focusable == true)
                    {
                        element.SelectAll();
                        element.Focus();
                    }

                    element.Dispatcher.BeginInvoke(new Action(() => { element.SetCurrentValue(SetFocusSwitchProperty, false); }), DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Legt den Wasserzeichen-Text fest, der angezeigt werden soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll. Das Wasserzeichen wird nur angezeigt, wenn AcceptsReturn auf false sowie ShowWatermark auf True ist.")]
        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }

            set
            {
                SetValue(WatermarkProperty, value);
            }
        }

        /// <summary>
        /// Zeigt das Wasserzeichen an, falls es einenen Wert enthaelt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.")]
        public bool ShowWatermark
        {
            get
            {
                return (bool)GetValue(ShowWatermarkProperty);
            }

            set
            {
                SetValue(ShowWatermarkProperty, value);
            }
        }

        /// <summary>
        /// Wenn der InputPattern (IntOnly or FloatOnly) ein Wertebereich festlegt, wird diese Eigenschaft verwendet um den Mindestwert festzulegen. Die Konvertierung wird mit der CurrentUICulture ausgeführt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die untere Grenze des Bereichs an, den die TextBox ohne Anzeige eines Fehlers akzeptiert. Wird nur bei den InputPatterns IntOnly und FloatOnly unterstützt.")]
        public double NumericalValueRangeMinimum
        {
            get
            {
                return (double)GetValue(NumericalValueRangeMinimumProperty);
            }

            set
            {
                SetValue(NumericalValueRangeMinimumProperty, value);
            }
        }

        private static void NumericalValueRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCTextBox textbox = sender as SiCTextBox;
            if ((textbox != null) && (args.NewValue != null))
            {
                textbox.ValidateValueRange();
            }
        }

        /// <summary>
        /// Wenn der InputPattern (IntOnly or FloatOnly) ein Wertebereich festlegt, wird diese Eigenschaft verwendet um den Maximalwert festzulegen. Die Konvertierung wird mit der CurrentUICulture ausgeführt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die untere Grenze des Bereichs an, den die TextBox ohne Anzeige eines Fehlers akzeptiert. Wird nur bei den InputPatterns IntOnly und FloatOnly unterstützt.")]
        public double NumericalValueRangeMaximum
        {
            get
            {
                return (double)GetValue(NumericalValueRangeMaximumProperty);
            }

            set
            {
                SetValue(NumericalValueRangeMaximumProperty, value);
            }
        }

        /// <summary>
        /// Wenn IsNumericalValueOutOfRange true ist, wird ein Tooltip angezeigt mit diesem Text.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Wenn IsNumericalValueOutOfRange true ist, wird ein Tooltip angezeigt mit diesem Text.")]
        public string ValueOutOfRangeTooltipText
        {
            get
            {
                return (string)GetValue(ValueOutOfRangeTooltipTextProperty);
            }

            set
            {
                SetValue(ValueOutOfRangeTooltipTextProperty, value);
            }
        }

        /// <summary>
        /// Wenn HasClearTextButtonProperty true ist, wird eine Clear Button angezeigt mit diesem search Text
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Wenn HasClearTextButtonProperty true ist, wird eine Clear Button angezeigt mit diesem search Text")]
        public bool HasClearTextButton
        {
            get
            {
                return (bool)GetValue(HasClearTextButtonProperty);
            }

            set
            {
                SetValue(HasClearTextButtonProperty, value);
            }
        }

        /// <summary>
        /// Gibt an, ob der Zahlenwert in der TextBox innerhalb des durch NumericalValueMinimum
        /// und NumericalValueMaximum angegebenen Bereichs liegt oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob der Zahlenwert in der TextBox innerhalb des durch NumericalValueMinimum und NumericalValueMaximum angegebenen Bereichs liegt oder nicht.")]
        public bool IsNumericalValueOutOfRange
        {
            get
            {
                return (bool)GetValue(IsNumericalValueOutOfRangeProperty);
            }

            set
            {
                SetValue(IsNumericalValueOutOfRangeProperty, value);
            }
        }

        /// <summary>
        /// Gibt an, ob der Wert fuer einen Slider, welcher nur Min und Max Werte unterstuetzt, gueltig ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob der Wert fuer einen Slider, welcher nur Min und Max Werte unterstuetzt, gueltig ist.")]
        public bool IsMinOrMaxSliderValueValid
        {
            get
            {
                return (bool)GetValue(IsMinOrMaxSliderValueValidProperty);
            }

            set
            {
                SetValue(IsMinOrMaxSliderValueValidProperty, value);
            }
        }

        /// <summary>
        /// Bestimmt der Wert in dieser TextBox ein Pflichtfeld ist, d.h. nicht leer bleiben darf
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Pflichtfeld")]
        public bool IsMandatory
        {
            get
            {
                return (bool)GetValue(IsMandatoryProperty);
            }

            set
            {
                SetValue(IsMandatoryProperty, value);
            }
        }

        /// <summary>
        /// Command, das ausgeführt wird, wenn die Eingabe durch Return bestätigt
        /// oder der Text über ClearText geleert wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein Command welches ausgeführt wird, wenn die Eingabe in der SiCTextBox durch Enter oder Return bestätigt wird.")]
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Parameter für die Ausführung des verwendeten Commands
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Parameter der bei der Property Command mit übergeben werden soll.")]
        public object CommandParameter
        {
            get
            {
                return (object)GetValue(CommandParameterProperty);
            }

            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Das Target, auf dem ein RoutedCommand ausgeführt wird
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das Target auf dem das ICommand in der Property Command ausgeführt werden soll.")]
        public System.Windows.IInputElement CommandTarget
        {
            get
            {
                return (System.Windows.IInputElement)GetValue(CommandTargetProperty);
            }

            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        /// <summary>
        /// For Parameters: If a parameter is selected, it should have a blue border.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Nur für Fluent: Für Parameters, wenn ein Paramter selektiert wird, dann soll das TextBox einen blauen Border haben.")]
        public bool IsHighlighted
        {
            get
            {
                return (bool)this.GetValue(IsHighlightedProperty);
            }

            set
            {
                this.SetValue(IsHighlightedProperty, value);
            }
        }

        /// <summary>
        /// For TextBoxes with a Unit.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Das Unit für TextBoxes mit einem Unit.")]
        public string Unit
        {
            get
            {
                return (string)this.GetValue(UnitProperty);
            }

            set
            {
                this.SetValue(UnitProperty, value);
            }
        }

        /// <summary>
        /// Error text, that is shown in a ToolTip.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der ErrorText für diese TextBox. Wird in einem ToolTip angezeigt.")]
        public string ErrorText
        {
            get
            {
                return (string)this.GetValue(ErrorTextProperty);
            }

            set
            {
                this.SetValue(ErrorTextProperty, value);
            }
        }

        /// <summary>
        /// Bestimmt wenn diese Eigenschaft auf true gesetzt ist, dann bleibt das Style der Textbox im Readonly Modus gleich.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Legt fest, ob der Style der Textbox im Readonly Modus gleich bleiben soll.")]
        public bool IsPreserveStyleOnReadOnly
        {
            get
            {
                return (bool)this.GetValue(IsPreserveStyleOnReadOnlyProperty);
            }

            set
            {
                this.SetValue(IsPreserveStyleOnReadOnlyProperty, value);
            }
        }
        #endregion

        #region Static Commands

        /// <summary>
        /// Command, das den Text der TextBox leert
        /// </summary>
        public static RoutedCommand ClearText { get; private set; }

        #endregion

        /// <summary>
        /// Ctor for static functions
        /// </summary>
        static SiCTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCTextBox), new FrameworkPropertyMetadata(typeof(SiCTextBox)));

            ClearText = new RoutedCommand("ClearText", typeof(SiCTextBox));
            CommandManager.RegisterClassCommandBinding(typeof(SiCTextBox), new CommandBinding(ClearText, OnClearTextCommand, OnCanClearTextCommand));
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public SiCTextBox()
        {
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(CheckPastedInput));
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void RaiseCommand()
        {
            if (Command != null)
            {
                SetCurrentValue(TextProperty, Text.Trim());
                RoutedCommand command = Command as RoutedCommand;
                if ((command != null) && (command.CanExecute(CommandParameter, CommandTarget)))
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                else if (Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }
            }
        }

        private void CheckPastedInput(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                String pastedText = e.DataObject.GetData(typeof(string)).ToString();
                for (int i = 0; i < pastedText.Length; i++)
                {
                    char currentChar = pastedText[i];
                    if (!ValidateInputText(currentChar.ToString()))
                    {
                        e.CancelCommand();
                        break;
                    }
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Watch for changes of FontSize property, if font size is changed
            // TextFormattingMode must be updated
            DependencyPropertyDescriptor.FromProperty(FontSizeProperty, typeof(SiCTextBox)).AddValueChanged(this, SiCTextBox_FontsizeChanged);

            UpdateTextFormattingMode();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.OnLoaded;
            this.Unloaded -= this.OnUnloaded;

            DependencyPropertyDescriptor.FromProperty(FontSizeProperty, typeof(SiCTextBox)).RemoveValueChanged(this, SiCTextBox_FontsizeChanged);
        }

        private void SiCTextBox_FontsizeChanged(object sender, EventArgs e)
        {
            UpdateTextFormattingMode();
        }

        private void UpdateTextFormattingMode()
        {
            if (this.FontSize < 10)
            {
                TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            }
        }

        /// <summary>
        /// Kernfunktion für die Validierung des Texteingebns
        /// </summary>
        /// <param name="inputText">Der zu validierende Text</param>
        /// <returns>Ob der Eingabetext Pattern konform ist oder nicht</returns>
        protected virtual bool ValidateInputText(string inputText)
        {
            switch (InputPattern)
            {
                case SiEInputPatternTextBox.IntOnly:
                    {
                        return ValidateIntOnlyInputText(inputText);
                    }
                case SiEInputPatternTextBox.FloatOnly:
                    {
                        return ValidateFloatOnlyInputText(inputText);
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        /// <summary>
        /// Validiert den gegebenen String mit dem SiEInputPatternTextBox_FloatOnlyPattern mit dem
        /// vom Benutzer gegebenen Patter und gibt True zurück wenn die Validierung erfolgreich ist,
        /// ansonsten false.
        /// </summary>
        /// <param name="inputText">Der zu validierende Text</param>
        /// <returns>Ob der Eingabetext Pattern konform ist oder nicht</returns>
        protected virtual bool ValidateFloatOnlyInputText(string inputText)
        {
            Regex regex = new Regex("[^0-9-]+");

            return !regex.IsMatch(inputText);
        }

        /// <summary>
        /// Validiert den gegebenen String mit dem SiEInputPatternTextBox_IntOnly mit dem
        /// vom Benutzer gegebenen Patter und gibt True zurück wenn die Validierung erfolgreich ist,
        /// ansonsten false.
        /// </summary>
        /// <param name="inputText">Der zu validierende Text</param>
        /// <returns>Ob der Eingabetext Pattern konform ist oder nicht</returns>
        protected virtual bool ValidateIntOnlyInputText(string inputText)
        {
            int temp;

            return int.TryParse(inputText, out temp);
        }

        /// <summary>
        /// Laeuft den Input pattern durch und schaut ob die Eingabedaten sich mit
        /// dem Pattern vertraegt. Wenn nicht, wird das Ereignis abgebrochen
        /// </summary>
        /// <param name="e">Das Eventargument in welchen die Benutzereingabe
        /// gespeichert ist und wo das Handled flag gesetzt werden kann.
        /// </param>
        protected virtual void HandleTextInput(TextCompositionEventArgs e)
        {
            if (InputPattern == SiEInputPatternTextBox.FloatOnly && (e.Text.Equals(".") || e.Text.Equals(",")))
            {
                if (Text.Contains(".") || Text.Contains(","))
                {
                    e.Handled = true;
                }
                else
                {
                    return;
                }
            }

            if ((InputPattern == SiEInputPatternTextBox.FloatOnly || InputPattern == SiEInputPatternTextBox.IntOnly) && e.Text.Equals("-"))
            {
                if (Text.Contains("-"))
                {
                    e.Handled = true;
                }
                else
                {
                    return;
                }
            }

            if (!ValidateInputText(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The code that runs when a clear is requested
        /// </summary>
        /// <param name="sender">Sender presented as SiCTextBox</param>
        /// <param name="e">The event</param>
        private static void OnClearTextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SiCTextBox textBox = sender as SiCTextBox;
            if (textBox != null)
            {
                textBox.Clear();
                textBox.RaiseCommand();
            }
        }

        /// <summary>
        /// Bestimmt, ob der Text geleert werden kann
        /// </summary>
        /// <param name="sender">Sender presented as SiCTextBox</param>
        /// <param name="e">The event</param>
        private static void OnCanClearTextCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            bool result = false;
            SiCTextBox textBox = sender as SiCTextBox;
            if (textBox != null)
            {
                result = !string.IsNullOrEmpty(textBox.Text);
            }

            e.CanExecute = result;
        }

        /// <summary>
        /// Überschreibt das Standardverhalten der TextBox um den Ändert Status
        /// homogen an die anderen Applikationskomponenten weitergeben und verarbeiten zu können
        /// </summary>
        /// <param name="e">Der aktuelle Status</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            ValidateValueRange();

            if (IsTextCoerced == true)
            {
                var binding = this.GetBindingExpression(TextProperty);
                binding?.UpdateSource();
            }
        }

        private void ValidateValueRange()
        {
            if (InputPattern == SiEInputPatternTextBox.FloatOnly || InputPattern == SiEInputPatternTextBox.IntOnly)
            {
                if (NumericalValueRangeMinimum != NumericalValueRangeMaximum && !double.IsNaN(NumericalValueRangeMinimum) && !double.IsNaN(NumericalValueRangeMaximum))
                {
                    double result;
                    string val = Text;

                    if (!string.IsNullOrEmpty(Unit))
                    {
                        int idx = val.IndexOf(Unit);
                        if (idx >= 0)
                        {
                            val = val.Remove(idx);
                            val = val.Trim();
                        }
                    }

                    Regex regex = new Regex("[.,]");

                    val = regex.Replace(val, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                    bool success = double.TryParse(val, out result);
                    if (success)
                    {
                        SetCurrentValue(IsNumericalValueOutOfRangeProperty, !(result <= NumericalValueRangeMaximum) || !(result >= NumericalValueRangeMinimum) || !IsMinOrMaxSliderValueValid);

                        if (IsNumericalValueOutOfRange)
                        {
                            if (result > NumericalValueRangeMaximum)
                            {
                                ValueOutOfRangeTooltipText = SiCLanguageManager.TranslateString("IDS_TooltipValueTooHigh");
                            }
                            else if (result < NumericalValueRangeMinimum)
                            {
                                ValueOutOfRangeTooltipText = SiCLanguageManager.TranslateString("IDS_TooltipValueTooLow");
                            }
                            else
                            {
                                ValueOutOfRangeTooltipText = null;
                            }
                        }
                        var textBinding = GetBindingExpression(TextBox.TextProperty);
                        if (textBinding != null)
                        {
                            Validation.ClearInvalid(textBinding);
                        }
                    }
                    else
                    {
                        SetCurrentValue(IsNumericalValueOutOfRangeProperty, true);
                    }
                }
            }
        }

        /// <summary>
        /// Bei PreviewKeyUp prüft die Textbox, ob es sich um ein Return handelt. In dem Fall wird das Command ausgeführt
        /// </summary>
        /// <param name="e">Die Event-Args</param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            bool shootSelect = false;
            if (!AcceptsReturn)
            {
                shootSelect = ((e.Key == Key.Return) || (e.Key == Key.Return));
            }
            else
            {
                shootSelect = ((e.Key == Key.Return) || (e.Key == Key.Return)) && ((Keyboard.Modifiers.HasFlag(ModifierKeys.Control)));
            }

            if (shootSelect)
            {
                RaiseCommand();
            }
        }

        /// <summary>
        /// Abfangen des Events für die Eingabe und überprüfung damit der Pattern auf keinen Fall verletzt
        /// wird.
        /// </summary>
        /// <param name="e">Das Event welches ausgööst wurde</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            HandleTextInput(e);
        }

        /// <summary>
        /// Abfangen des OnPreviewKeyDown Events, um ein Sonderverhalten von Space im IntOnly und FloatOnly Modus zu verhindern
        /// </summary>
        /// <param name="e">Das Tastaturevent.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            switch (InputPattern)
            {
                case SiEInputPatternTextBox.IntOnly:
                case SiEInputPatternTextBox.FloatOnly:
                    if (e != null && e.Key == Key.Space)
                    {
                        e.Handled = true;
                    }

                    break;

                default:
                    break;
            }
        }
    }
}
