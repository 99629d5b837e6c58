using FenraNo;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using System.Globalization;

namespace FenraNo.Markup
   {
   #region SiCColorOpacityModificationConverterExtension
   /// <summary>
   /// Converter that adjusts the opasity of a specified color.
   /// </summary>
   public class SiCColorOpacityModificationConverterExtension
        : MarkupExtension, IValueConverter
      {
      #region IMarkupExtension Members
      public SiCColorOpacityModificationConverterExtension ()
         : base ()
         { }

      /// <summary>
      /// Converts a color such that the opacity is set to the specified opacity factor in the parameter
      /// </summary>
      public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
         {
         object retVal = DependencyProperty.UnsetValue;
         double opacityFactor;
         if (value is Color && double.TryParse (parameter as string, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out opacityFactor))
            {
            Color color = (Color)value;
            retVal = Color.FromArgb ((byte)(Math.Max (0.0, Math.Min (1.0, opacityFactor)) * 255), color.R, color.G, color.B);
            }
         return retVal;
         }

      public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
         {
         return DependencyProperty.UnsetValue;
         }

      /// <summary>
      /// This converter can be used as a markup extension.
      /// </summary>
      public override object ProvideValue (IServiceProvider serviceProvider)
         {
         return this;
         }
      #endregion
      }
   #endregion
   }
