/*
 * Accepts every source type. Keys and instance descriptors are returned unchanged, and a
 * non-string value whose own converter can produce a SiIPositionKey is converted by that
 * converter. Everything else, strings included, is wrapped in a new SiCPositionKey.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FenraNo.Position
   {
   public class SiCPositionKeyConverter : TypeConverter
      {
      #region Methods
      public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
         {
         return true;
         }

      public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
         {
         if (value is SiIPositionKey || value is System.ComponentModel.Design.Serialization.InstanceDescriptor)
            return value;
         if ( ! (value is string) )
            {
            TypeConverter converter = TypeDescriptor.GetConverter (value);
            if (converter.CanConvertTo (context, typeof (SiIPositionKey)))
               return converter.ConvertTo (context, culture, value, typeof (SiIPositionKey));
            }

         return new SiCPositionKey (value);
         }
      #endregion
      }
   }
