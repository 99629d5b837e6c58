/*
 * Applies one arithmetic operation, fixed at construction, between a bound value and a number or
 * Thickness given as the converter parameter, and is used directly as a markup extension in
 * bindings. Convert combines Thickness values side by side and passes numeric values to Sum,
 * Subtract, Multiply and Divide, which widen the left operand to double. ConvertBack applies the
 * inverse operation with the same parameter. The multi-value Convert folds the bound values left
 * to right, with each later value serving as the parameter. Input it cannot handle yields
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
    public class SiCUniversalMathConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        #region Properties
        /// <summary>
        /// Set only by the constructor, so an instance keeps one operation; a value outside the
        /// four handled cases falls to the default branches, giving UnsetValue for numbers and the
        /// unchanged Thickness for Thickness values.
        /// </summary>
        public SiEMathOperator CurrentMathOperator { get; private set; }
        #endregion

        #region Konstruktoren
        public SiCUniversalMathConverterExtension(SiEMathOperator currentMathOperator)
            : base()
        {
            CurrentMathOperator = currentMathOperator;
        }
        #endregion

        #region Privat Methods
        /// <summary>
        /// Accepts the seven listed integral and double types directly; any other non-null value
        /// counts as a number when its ToString text parses as a double under the current culture,
        /// so numeric strings, float and decimal also qualify, while null never does.
        /// </summary>
        private bool IsNumber(object value)
        {
            bool isNumber = false;

            if (value != null)
            {
                if (value is short || value is int || value is long || value is double || value is ushort || value is uint || value is ulong)
                {
                    isNumber = true;
                }
                else
                {
                    double number;
                    if (double.TryParse(value.ToString(), out number))
                    {
                        isNumber = true;
                    }
                }
            }

            return isNumber;
        }

        /// <summary>
        /// Each branch unboxes to the exact runtime type and adds a double, so a matched branch
        /// always produces a boxed double; for example an int 5 plus 2.0 returns 7.0, not the int
        /// 7. Other numeric values go through their text and double.Parse, and a value that is not
        /// a number leaves UnsetValue.
        /// </summary>
        private object Sum(object leftOperand, double rightOperand)
        {
            object result = DependencyProperty.UnsetValue;

            // Unboxing needs the exact type, which is why each type has its own branch; casting a
            // boxed int straight to long would throw.
            if (leftOperand is short)
            {
                result = (short)leftOperand + rightOperand;
            }
            else if (leftOperand is int)
            {
                result = (int)leftOperand + rightOperand;
            }
            else if (leftOperand is long)
            {
                result = (long)leftOperand + rightOperand;
            }
            else if (leftOperand is ushort)
            {
                result = (ushort)leftOperand + rightOperand;
            }
            else if (leftOperand is uint)
            {
                result = (uint)leftOperand + rightOperand;
            }
            else if (leftOperand is ulong)
            {
                result = (ulong)leftOperand + rightOperand;
            }
            else if (leftOperand is double)
            {
                result = (double)leftOperand + rightOperand;
            }
            else if (IsNumber(leftOperand))
            {
                result = double.Parse(leftOperand.ToString()) + rightOperand;
            }

            return result;
        }

        /// <summary>
        /// Same type dispatch as Sum, with subtraction; the result is a boxed double, for example a
        /// long 10 minus 2.5 gives 7.5.
        /// </summary>
        private object Subtract(object leftOperand, double rightOperand)
        {
            object result = DependencyProperty.UnsetValue;

            if (leftOperand is short)
            {
                result = (short)leftOperand - rightOperand;
            }
            else if (leftOperand is int)
            {
                result = (int)leftOperand - rightOperand;
            }
            else if (leftOperand is long)
            {
                result = (long)leftOperand - rightOperand;
            }
            else if (leftOperand is ushort)
            {
                result = (ushort)leftOperand - rightOperand;
            }
            else if (leftOperand is uint)
            {
                result = (uint)leftOperand - rightOperand;
            }
            else if (leftOperand is ulong)
            {
                result = (ulong)leftOperand - rightOperand;
            }
            else if (leftOperand is double)
            {
                result = (double)leftOperand - rightOperand;
            }
            else if (IsNumber(leftOperand))
            {
                result = double.Parse(leftOperand.ToString()) - rightOperand;
            }

            return result;
        }

        /// <summary>
        /// Same type dispatch as Sum, with multiplication; for example a ushort 4 times 1.5 gives
        /// the double 6.0.
        /// </summary>
        private object Multiply(object leftOperand, double rightOperand)
        {
            object result = DependencyProperty.UnsetValue;

            if (leftOperand is short)
            {
                result = (short)leftOperand * rightOperand;
            }
            else if (leftOperand is int)
            {
                result = (int)leftOperand * rightOperand;
            }
            else if (leftOperand is long)
            {
                result = (long)leftOperand * rightOperand;
            }
            else if (leftOperand is ushort)
            {
                result = (ushort)leftOperand * rightOperand;
            }
            else if (leftOperand is uint)
            {
                result = (uint)leftOperand * rightOperand;
            }
            else if (leftOperand is ulong)
            {
                result = (ulong)leftOperand * rightOperand;
            }
            else if (leftOperand is double)
            {
                result = (double)leftOperand * rightOperand;
            }
            else if (IsNumber(leftOperand))
            {
                result = double.Parse(leftOperand.ToString()) * rightOperand;
            }

            return result;
        }

        /// <summary>
        /// Same type dispatch as Sum; the division is done in double, so an int 7 divided by 2
        /// gives 3.5 instead of integer division's 3.
        /// </summary>
        private object Divide(object leftOperand, double rightOperand)
        {
            object result = DependencyProperty.UnsetValue;

            if (leftOperand is short)
            {
                result = (short)leftOperand / rightOperand;
            }
            else if (leftOperand is int)
            {
                result = (int)leftOperand / rightOperand;
            }
            else if (leftOperand is long)
            {
                result = (long)leftOperand / rightOperand;
            }
            else if (leftOperand is ushort)
            {
                result = (ushort)leftOperand / rightOperand;
            }
            else if (leftOperand is uint)
            {
                result = (uint)leftOperand / rightOperand;
            }
            else if (leftOperand is ulong)
            {
                result = (ulong)leftOperand / rightOperand;
            }
            else if (leftOperand is double)
            {
                result = (double)leftOperand / rightOperand;
            }
            else if (IsNumber(leftOperand))
            {
                result = double.Parse(leftOperand.ToString()) / rightOperand;
            }

            return result;
        }
        #endregion

        #region Implementation of MarkupExtension

        /// <summary>
        /// Returns this instance, so the extension itself becomes the converter the binding uses.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;
            // Holds the normalized numeric text of the parameter; it stays null when no parameter
            // is given, and IsNumber(null) is false, so numeric values then yield UnsetValue.
            string parameterString = null;

            if (parameter != null)
            {
                // Every dot or comma becomes the current culture's decimal separator, so "1.5" and
                // "1,5" both read as one and a half under any culture; a parameter with group
                // separators such as "1,000.5" ends up with two decimal marks and does not parse.
                System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(@"[.,]");
                parameterString = regEx.Replace(parameter.ToString(), CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            // Thickness values are combined side by side with a Thickness parsed from the
            // parameter's raw text, not from parameterString.
            if (value is Thickness)
            {
                string thicknessString = parameter.ToString();

                ThicknessConverter converter = new ThicknessConverter();

                // ConvertFromInvariantString accepts one, two or four numbers, so "2" means 2 on
                // every side and "1,2,3,4" sets left, top, right and bottom in that order; because
                // it is invariant, the comma here is a list separator.
                Thickness parameterThickness = (Thickness)converter.ConvertFromInvariantString(thicknessString.ToString());
                // Thickness is a struct, so the sides are changed on a local copy and the bound
                // source value itself is not modified.
                Thickness leftOperand = (Thickness)value;

                // Example: a Thickness of 10 on every side with parameter "2" gives 12 for
                // Addition, 8 for Subtraction, 5 for Division and 20 for Multiplication.
                switch (CurrentMathOperator)
                {
                    case SiEMathOperator.Addition:
                        leftOperand.Bottom = leftOperand.Bottom + parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left + parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right + parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top + parameterThickness.Top;
                        break;
                    case SiEMathOperator.Subtraction:
                        leftOperand.Bottom = leftOperand.Bottom - parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left - parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right - parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top - parameterThickness.Top;
                        break;
                    case SiEMathOperator.Division:
                        leftOperand.Bottom = leftOperand.Bottom / parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left / parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right / parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top / parameterThickness.Top;
                        break;
                    case SiEMathOperator.Multiplication:
                        leftOperand.Bottom = leftOperand.Bottom * parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left * parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right * parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top * parameterThickness.Top;
                        break;
                    default:
                        break;
                }

                convertedValue = leftOperand;
            }
            else if (IsNumber(value) && IsNumber(parameterString))
            {
                // Parsed with NumberStyles.Number and the current culture, matching the separator
                // replacement above; the left operand keeps its raw value and is dispatched by
                // runtime type in the helper methods.
                double rightOperand = Double.Parse(parameterString.ToString(), NumberStyles.Number, CultureInfo.CurrentCulture as IFormatProvider);

                switch (CurrentMathOperator)
                {
                    case SiEMathOperator.Addition:
                        convertedValue = Sum(value, rightOperand);
                        break;
                    case SiEMathOperator.Subtraction:
                        convertedValue = Subtract(value, rightOperand);
                        break;
                    case SiEMathOperator.Division:
                        convertedValue = Divide(value, rightOperand);
                        break;
                    case SiEMathOperator.Multiplication:
                        convertedValue = Multiply(value, rightOperand);
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Undoes Convert with the same operator and parameter: addition becomes subtraction,
        /// division becomes multiplication and so on. For example, a Thickness of 12 with parameter
        /// "2" under Addition returns 10 on every side.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = DependencyProperty.UnsetValue;

            if (value is Thickness)
            {
                ThicknessConverter converter = new ThicknessConverter();

                Thickness parameterThickness = (Thickness)converter.ConvertFromInvariantString(parameter.ToString());
                Thickness leftOperand = (Thickness)value;

                switch (CurrentMathOperator)
                {
                    case SiEMathOperator.Addition:
                        leftOperand.Bottom = leftOperand.Bottom - parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left - parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right - parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top - parameterThickness.Top;
                        break;
                    case SiEMathOperator.Subtraction:
                        leftOperand.Bottom = leftOperand.Bottom + parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left + parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right + parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top + parameterThickness.Top;
                        break;
                    case SiEMathOperator.Division:
                        leftOperand.Bottom = leftOperand.Bottom * parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left * parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right * parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top * parameterThickness.Top;
                        break;
                    case SiEMathOperator.Multiplication:
                        leftOperand.Bottom = leftOperand.Bottom / parameterThickness.Bottom;
                        leftOperand.Left = leftOperand.Left / parameterThickness.Left;
                        leftOperand.Right = leftOperand.Right / parameterThickness.Right;
                        leftOperand.Top = leftOperand.Top / parameterThickness.Top;
                        break;
                    default:
                        break;
                }

                convertedValue = leftOperand;
            }
            else if (IsNumber(value) && IsNumber(parameter))
            {
                // Here IsNumber is applied to the raw parameter before its dots and commas are
                // replaced, and the parameter is then normalized inline with the same pattern as
                // in Convert.
                double rightOperand = Double.Parse(System.Text.RegularExpressions.Regex.Replace(parameter.ToString(), @"[.,]", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Number, CultureInfo.CurrentCulture as IFormatProvider);

                // Example: a value 20.0 with parameter "4" under Multiplication returns 5.0, the
                // input that Convert would have turned into 20.
                switch (CurrentMathOperator)
                {
                    case SiEMathOperator.Addition:
                        convertedValue = Subtract(value, rightOperand);
                        break;
                    case SiEMathOperator.Subtraction:
                        convertedValue = Sum(value, rightOperand);
                        break;
                    case SiEMathOperator.Division:
                        convertedValue = Multiply(value, rightOperand);
                        break;
                    case SiEMathOperator.Multiplication:
                        convertedValue = Divide(value, rightOperand);
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }
        #endregion

        /// <summary>
        /// Folds the values left to right: values[0] is the running result and each later value is
        /// passed to the single-value Convert as its parameter, so under Multiplication the values
        /// 10, 2 and 3 give 10*2 = 20.0 and then 20.0*3 = 60.0. Once a step returns UnsetValue, its
        /// text no longer parses as a number, so every later step also returns UnsetValue.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                convertedValue = Convert(convertedValue, targetType, values[i], culture);
            }
            return convertedValue;
        }

        /// <summary>
        /// Multi-bindings are supported only in the forward direction.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
