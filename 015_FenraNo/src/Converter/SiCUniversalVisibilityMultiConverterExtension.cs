/*
 * Combines several bound bool or Visibility values into one Visibility or bool using a logical
 * operator fixed at construction, and is used directly as a markup extension in multi-bindings.
 * Convert picks a comparator delegate and an invert flag for the mode and passes them to
 * GetBoolToVisibility, which folds the values left to right. The VisibilityToBool modes run the
 * same fold and report whether the outcome is Visible. The ANDOR mode uses a three-input
 * comparator and its own overload. Values that are neither bool nor Visibility count as false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
    public class SiCUniversalVisibilityMultiConverterExtension : MarkupExtension, IMultiValueConverter
    {
        #region Properties
        public VisibilityMultiConverterMode CurrentVisibilityMultiConverterMode { get; private set; }
        #endregion

        #region Konstruktoren
        public SiCUniversalVisibilityMultiConverterExtension(VisibilityMultiConverterMode currentVisibilityMultiConverterMode)
            : base()
        {
            CurrentVisibilityMultiConverterMode = currentVisibilityMultiConverterMode;
        }
        #endregion

        #region Privat Methods
        /// <summary>
        /// Each value reads as true when it is the bool true or Visibility.Visible, and as false
        /// otherwise, including null, Hidden and Collapsed. The first value seeds the result and
        /// each later one is combined with it, so XOR over true, true, true gives false and then
        /// true, which is Visible. A single value passes through without the comparator, and an
        /// empty array gives false.
        /// </summary>
        private Visibility GetBoolToVisibility(object[] values, Func<bool, bool, bool> comparator, object parameter, bool invertResult)
        {
            Visibility visibility = Visibility.Collapsed;

            // A null values array or a null comparator skips all of this and returns Collapsed,
            // whatever the parameter says.
            if (values != null && comparator != null)
            {
                bool result = false;
                if (values.Length > 0)
                {
                    if (values[0] is bool)
                    {
                        result = (bool)values[0];
                    }
                    else if (values[0] is Visibility && (Visibility)values[0] == Visibility.Visible)
                    {
                        result = true;
                    }
                }

                // Values from index 1 onward are read with the same true/false rule as the first
                // one.
                for (int i = 1; i < values.Length; i++)
                {
                    bool comparatorValue = false;
                    if (values[i] is bool)
                    {
                        comparatorValue = (bool)values[i];
                    }
                    else if (values[i] is Visibility && (Visibility)values[i] == Visibility.Visible)
                    {
                        comparatorValue = true;
                    }

                    result = comparator(result, comparatorValue);
                }

                // Inversion is applied once to the folded result, so NAND of true and true is
                // false and gives Collapsed, or Hidden if the parameter asks for it.
                if (invertResult)
                {
                    result = !result;
                }

                // As in the single-value converter, the parameter matters only for a false result:
                // it chooses Hidden when its text is hidden in any letter case, and Collapsed
                // otherwise.
                if (result)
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
            }

            return visibility;
        }

        /// <summary>
        /// Three-input variant: the comparator is applied only when exactly three values are
        /// present; with any other count the result is just the first value read as a bool. With
        /// ANDORComparator, true, false, true gives Visible, while true, false, false gives
        /// Collapsed unless the parameter asks for Hidden.
        /// </summary>
        private Visibility GetBoolToVisibility(object[] values, Func<bool, bool, bool, bool> comparator, object parameter, bool invertResult)
        {
            Visibility visibility = Visibility.Collapsed;

            if (values != null && comparator != null)
            {
                bool result = false;
                if (values.Length > 0)
                {
                    if (values[0] is bool)
                    {
                        result = (bool)values[0];
                    }
                    else if (values[0] is Visibility && (Visibility)values[0] == Visibility.Visible)
                    {
                        result = true;
                    }
                }

                if (values.Length == 3)
                {
                    bool comparatorValue2 = false;
                    if (values[1] is bool)
                    {
                        comparatorValue2 = (bool)values[1];
                    }
                    else if (values[1] is Visibility && (Visibility)values[1] == Visibility.Visible)
                    {
                        comparatorValue2 = true;
                    }

                    bool comparatorValue3 = false;
                    if (values[2] is bool)
                    {
                        comparatorValue3 = (bool)values[2];
                    }
                    else if (values[2] is Visibility && (Visibility)values[2] == Visibility.Visible)
                    {
                        comparatorValue3 = true;
                    }

                    // Example with ANDORComparator: true, Hidden, Visible gives true && (false ||
                    // true), so the result is Visible.
                    result = comparator(result, comparatorValue2, comparatorValue3);
                }

                if (result)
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
            }

            return visibility;
        }

        /// <summary>
        /// Runs the same fold and maps only Visible to true, so the parameter cannot change the
        /// outcome: Hidden and Collapsed both become false.
        /// </summary>
        private bool GetVisibilityToBool(object[] values, Func<bool, bool, bool> comparator, object parameter, bool invertResult)
        {
            bool result = false;

            var visibility = GetBoolToVisibility(values, comparator, parameter, invertResult);

            if (visibility == Visibility.Visible)
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region Implementation of MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The comparators are instance fields set at construction; XOR folded over many values is
        /// true when an odd number of them are true.
        /// </summary>
        private Func<bool, bool, bool> ORComparator = (left, right) => left || right;
        private Func<bool, bool, bool> XORComparator = (left, right) => left ^ right;
        private Func<bool, bool, bool> ANDComparator = (left, right) => left && right;
        /// <summary>
        /// Used only by the ANDOR mode, through the three-input overload.
        /// </summary>
        private Func<bool, bool, bool, bool> ANDORComparator = (left, middle, right) => left && (middle || right);
        #endregion

        #region Implementation of IMultiValueConverter

        /// <summary>
        /// A null values array gives UnsetValue, and a mode outside the switch also leaves
        /// UnsetValue. Each N-prefixed mode reuses the base comparator with the invert flag set, so
        /// NOR is inverted OR, XNOR is inverted XOR and NAND is inverted AND.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            if (values != null)
            {
                switch (CurrentVisibilityMultiConverterMode)
                {
                    case VisibilityMultiConverterMode.BoolToVisibilityANDOR:
                        convertedValue = GetBoolToVisibility(values, ANDORComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityOR:
                        convertedValue = GetBoolToVisibility(values, ORComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityNOR:
                        convertedValue = GetBoolToVisibility(values, ORComparator, parameter, true);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityXOR:
                        convertedValue = GetBoolToVisibility(values, XORComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityXNOR:
                        convertedValue = GetBoolToVisibility(values, XORComparator, parameter, true);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityAND:
                        convertedValue = GetBoolToVisibility(values, ANDComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.BoolToVisibilityNAND:
                        convertedValue = GetBoolToVisibility(values, ANDComparator, parameter, true);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolOR:
                        convertedValue = GetVisibilityToBool(values, ORComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolNOR:
                        convertedValue = GetVisibilityToBool(values, ORComparator, parameter, true);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolXOR:
                        convertedValue = GetVisibilityToBool(values, XORComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolXNOR:
                        convertedValue = GetVisibilityToBool(values, XORComparator, parameter, true);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolAND:
                        convertedValue = GetVisibilityToBool(values, ANDComparator, parameter, false);
                        break;
                    case VisibilityMultiConverterMode.VisibilityToBoolNAND:
                        convertedValue = GetVisibilityToBool(values, ANDComparator, parameter, true);
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }


        /// <summary>
        /// The reverse direction always throws NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
