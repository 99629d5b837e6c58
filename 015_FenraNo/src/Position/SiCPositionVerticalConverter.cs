/*
 * GetPositionType reads negative infinity as Top, positive infinity as Bottom, NaN as
 * VerticalAuto, and any finite number as a plain Value. Converter is a shared instance created on
 * first access and reused afterwards.
 */
using System;

namespace FenraNo.Position
   {
   public class SiCPositionVerticalConverter : SiCPositionConverter
      {
      private static SiCPositionVerticalConverter converter;
      public SiCPositionVerticalConverter () : base (verticalDefines)
         {
         }

      public static SiEPositionTypes GetPositionType (double value)
         {
         if (Double.IsNegativeInfinity (value))
            return SiEPositionTypes.Top;
         if (Double.IsPositiveInfinity (value))
            return SiEPositionTypes.Bottom;
         if (Double.IsNaN (value))
            return SiEPositionTypes.VerticalAuto;
         return SiEPositionTypes.Value;
         }

      /// <summary>
      /// verticalDefines is static, so it is initialised before any constructor passes it to the
      /// base, even though it is declared after the constructor.
      /// </summary>
      static readonly object[] verticalDefines = new object[] {
         "TOP",
         "BOTTOM",
         SiEPositionTypes.Top,
         SiEPositionTypes.VerticalAuto,
         SiEPositionTypes.Bottom
      };

      public static SiCPositionVerticalConverter Converter
         {
         get
            {
            if (converter == null)
               {
               converter = new SiCPositionVerticalConverter ();
               }
            return converter;
            }
         }
      }
   }
