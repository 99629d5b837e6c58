/*
 * Converts between bool and Visibility in one of four modes fixed at construction, two of them
 * inverted, and is used directly as a markup extension. Convert and ConvertBack share three
 * helpers. True maps to Visible, and false maps to Collapsed, or to Hidden when the parameter text
 * is hidden in any letter case. Only Visible maps back to true. ConvertBack swaps the roles, so
 * each mode goes back through the opposite helper, and a value of the wrong type for the mode
 * yields DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
    public class SiCUniversalVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        #region Properties
        /// <summary>
        /// Fixed after construction; a value outside the four handled modes makes both directions
        /// return UnsetValue.
        /// </summary>
        public VisibilityConverterMode CurrentVisibilityConverterMode { get; private set; }
        #endregion

        #region Konstruktoren
        public SiCUniversalVisibilityConverterExtension(VisibilityConverterMode currentVisibilityConverterMode)
            : base()
        {
            CurrentVisibilityConverterMode = currentVisibilityConverterMode;
        }
        #endregion

        #region Privat Methods
        /// <summary>
        /// A parameter other than hidden or collapsed, compared case-insensitively, leaves the
        /// default Collapsed; for example false with "Hidden" gives Hidden, false with "xyz" gives
        /// Collapsed, and true ignores the parameter.
        /// </summary>
        private Visibility GetBoolToVisibility(bool value, object parameter)
        {
            Visibility visibility = Visibility.Collapsed;

            if (value)
            {
                visibility = Visibility.Visible;
            }
            else if (parameter != null)
            {
                if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
                {
                    visibility = Visibility.Hidden;
                }
                else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
                {
                    visibility = Visibility.Collapsed;
                }
            }

            return visibility;
        }

        /// <summary>
        /// Mirror of GetBoolToVisibility: false gives Visible, and true gives Collapsed, or Hidden
        /// when the parameter names it.
        /// </summary>
        private Visibility GetBoolToVisibilityInverter(bool value, object parameter)
        {
            Visibility visibility = Visibility.Collapsed;

            if (!value)
            {
                visibility = Visibility.Visible;
            }
            else if (parameter != null)
            {
                if (Enum.GetName(typeof(Visibility), Visibility.Hidden).ToLower() == parameter.ToString().ToLower())
                {
                    visibility = Visibility.Hidden;
                }
                else if (Enum.GetName(typeof(Visibility), Visibility.Collapsed).ToLower() == parameter.ToString().ToLower())
                {
                    visibility = Visibility.Collapsed;
                }
            }

            return visibility;
        }

        /// <summary>
        /// Hidden and Collapsed both map to false, so the difference between them is lost on the
        /// way back.
        /// </summary>
        private bool GetVisibilityToBool(Visibility value)
        {
            bool boolean = false;

            if (value == Visibility.Visible)
            {
                boolean = true;
            }

            return boolean;
        }
        #endregion

        #region Implementation of MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion

        #region Implementation of IValueConverter

        /// <summary>
        /// The type check in each mode means that, for example, a bool bound in VisibilityToBool
        /// mode yields UnsetValue instead of throwing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            switch (CurrentVisibilityConverterMode)
            {
                case VisibilityConverterMode.BoolToVisibility:
                    if (value is bool)
                    {
                        convertedValue = GetBoolToVisibility((bool)value, parameter);
                    }
                    break;
                case VisibilityConverterMode.VisibilityToBool:
                    if (value is Visibility)
                    {
                        convertedValue = GetVisibilityToBool((Visibility)value);
                    }
                    break;
                case VisibilityConverterMode.BoolToVisibilityInverter:
                    if (value is bool)
                    {
                        convertedValue = GetBoolToVisibilityInverter((bool)value, parameter);
                    }
                    break;
                case VisibilityConverterMode.VisibilityToBoolInverter:
                    if (value is Visibility)
                    {
                        // The inverted mode reuses the plain helper and negates it, so Visible
                        // gives false and Hidden or Collapsed give true.
                        convertedValue = !GetVisibilityToBool((Visibility)value);
                    }
                    break;
                default:
                    break;
            }

            return convertedValue;
        }

        /// <summary>
        /// Each mode runs its Convert path in reverse; in VisibilityToBool mode the parameter
        /// chooses Hidden or Collapsed for false, and in VisibilityToBoolInverter mode it chooses
        /// for true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            switch (CurrentVisibilityConverterMode)
            {
                case VisibilityConverterMode.BoolToVisibility:
                    if (value is Visibility)
                    {
                        convertedValue = GetVisibilityToBool((Visibility)value);
                    }
                    break;
                case VisibilityConverterMode.VisibilityToBool:
                    if (value is bool)
                    {
                        convertedValue = GetBoolToVisibility((bool)value, parameter);
                    }
                    break;
                case VisibilityConverterMode.BoolToVisibilityInverter:
                    if (value is Visibility)
                    {
                        convertedValue = !GetVisibilityToBool((Visibility)value);
                    }
                    break;
                case VisibilityConverterMode.VisibilityToBoolInverter:
                    if (value is bool)
                    {
                        convertedValue = GetBoolToVisibilityInverter((bool)value, parameter);
                    }
                    break;
                default:
                    break;
            }

            return convertedValue;
        }
        #endregion
    }
}
