using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace FenraNo.Converter
{
    /// <summary>
    /// Converts an RGB colour encoded as UInt32 (0xRRGGBB) into an opaque brush, e.g. for
    /// <see cref="CustomControls.SiCMaterialClassIndicator.MaterialClassColorRGB"/>.
    /// </summary>
    public class SiCRgbToBrushConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            uint rgb = (uint)value;
            return new SolidColorBrush(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
