/*
 * Multi-binding converter that joins the bound values into one string, with the converter
 * parameter placed between them.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class SiCStringConcatinationMultiConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var sb = new StringBuilder();
            var index = 0;
            // A null value adds no text, but its separator is still written. For {"a", null, 3}
            // and parameter "-", the result is "a--3".
            foreach (var i in values)
            {
                if (i is string)
                {
                    sb.Append((string)i);
                }
                else if (i != null)
                {
                    var str = i.ToString();
                    if (str != null)
                    {
                        sb.Append(str);
                    }
                }
                // The separator goes only between values, never after the last one. A null
                // parameter adds nothing.
                if (++index < values.Length)
                {
                    sb.Append(parameter);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The conversion is one-way; the joined string is not split back into values.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
