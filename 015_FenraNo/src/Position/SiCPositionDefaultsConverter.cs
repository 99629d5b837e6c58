/*
 * Turns text into a SiCPositionDefaults. Existing defaults objects and instance descriptors are
 * returned unchanged, and other non-string values go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FenraNo.Position
   {
   public class SiCPositionDefaultsConverter : TypeConverter
      {
      #region Methods
      public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
         {
         if (sourceType == typeof (string))
            return true;
         return base.CanConvertFrom (context, sourceType);
         }

      public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
         {
         if (value is SiIPositionDefaults || value is System.ComponentModel.Design.Serialization.InstanceDescriptor)
            return value;
         if (value is string)
            return FromString ((string)value);
         return base.ConvertFrom (context, culture, value);
         }

      static SiCPositionDefaults FromString (string str)
         {
         var defaults = new SiCPositionDefaults ();

         // Each key is parsed case-insensitively as a SiEPositionTypes name, so Enum.Parse throws
         // on an unknown key. Values for Left, HorizontalAuto and Right are parsed with the
         // horizontal converter, and values for every other type, Value included, with the
         // vertical one, always in invariant culture. A repeated key overwrites the earlier value.
         foreach (var pair in new FenraNo.Text.SiCPairTokenizer (str, ',', '='))
            {
            double value;
            var type = (SiEPositionTypes)Enum.Parse (typeof (SiEPositionTypes), pair.Key, true);
            switch (type)
               {
               case SiEPositionTypes.Left:
               case SiEPositionTypes.HorizontalAuto:
               case SiEPositionTypes.Right:
                  value = (double)SiCPositionHorizontalConverter.Converter.ConvertFromString (null, CultureInfo.InvariantCulture, pair.Value);
                  break;
               default:
                  value = (double)SiCPositionVerticalConverter.Converter.ConvertFromString (null, CultureInfo.InvariantCulture, pair.Value);
                  break;
               }
            defaults.SetValue (type, value);
            }
         return defaults;
         }
      #endregion
      }
   }
