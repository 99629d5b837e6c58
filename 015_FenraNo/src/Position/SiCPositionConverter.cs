/*
 * Converts anchor X and Y coordinates between text, the SiEPositionTypes enum and double, encoding
 * the two edge positions as negative and positive infinity and the automatic position as NaN. Each
 * subclass passes a five-entry table holding the uppercase keywords for both edges, then the enum
 * values for the negative edge, auto and the positive edge. Input the table does not cover, such
 * as plain numbers, goes to LengthConverter. The horizontal subclass supplies LEFT/RIGHT with the
 * horizontal enum values and exposes a shared instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace FenraNo.Position
{
    /// <summary>
    /// Signals on which position unit a coordinate bases   
    /// </summary>
    public enum SiEPositionUnit
    {
        Relative,
        Absolute
    }

    /// <summary>
    /// Signals which type of coordinate we use for position 
    /// </summary>
    public enum SiEPositionTypes
    {
        None,
        Value,
        Left,
        Top,
        HorizontalAuto,
        VerticalAuto,
        Right,
        Bottom
    }
    /* Converter for <see cref="SiCPositionAnchor"/> properties X & Y */
    public abstract class SiCPositionConverter : LengthConverter
    {
        /// <summary>
        /// Index layout used below: [0] keyword for negative infinity, [1] keyword for positive
        /// infinity, [2] enum for negative infinity, [3] enum for NaN, [4] enum for positive
        /// infinity.
        /// </summary>
        private object[] defines;

        protected SiCPositionConverter(object[] defines)
        {
            this.defines = defines;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext typeDescriptorContext, Type sourceType)
        {
            if (sourceType == typeof(SiEPositionTypes))
            {
                return true;
            }
            return base.CanConvertFrom(typeDescriptorContext, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object source)
        {
            if (source is string)
            {

                // Upper-casing makes the keyword match case-insensitive, e.g. "left" becomes
                // "LEFT" and yields negative infinity with the horizontal table; a string matching
                // neither keyword goes to the base converter.
                string value = ((string)source).ToUpperInvariant();
                if (value == (string)defines[0])
                {
                    return Double.NegativeInfinity;
                }
                else if (value == (string)defines[1])
                {
                    return Double.PositiveInfinity;
                }
            }
            else if (source is SiEPositionTypes)
            {
                // Enum input ignores the table, so both axes share the sentinels: Left and Top
                // give negative infinity, either Auto gives NaN, and Value or None give 0.0.
                switch ((SiEPositionTypes)source)
                {
                    case SiEPositionTypes.Left:
                    case SiEPositionTypes.Top:
                        {
                            return Double.NegativeInfinity;
                        }
                    case SiEPositionTypes.HorizontalAuto:
                    case SiEPositionTypes.VerticalAuto:
                        {
                            return Double.NaN;
                        }
                    case SiEPositionTypes.Right:
                    case SiEPositionTypes.Bottom:
                        {
                            return Double.PositiveInfinity;
                        }
                    default:
                        {
                            return 0.0;
                        }
                }
            }
            return base.ConvertFrom(typeDescriptorContext, cultureInfo, source);
        }

        public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
        {
            if (destinationType == typeof(SiEPositionTypes))
            {
                return true;
            }
            return base.CanConvertTo(typeDescriptorContext, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object value, Type destinationType)
        {
            if (value != null && value is double)
            {
                double coordinate = (double)value;

                // Only the two infinities have keywords; NaN and finite numbers fall through to
                // the base string conversion.
                if (destinationType == typeof(string))
                {
                    if (Double.IsNegativeInfinity(coordinate))
                    {
                        return defines[0];
                    }
                    else if (Double.IsPositiveInfinity(coordinate))
                    {
                        return defines[1];
                    }
                }
                else if (destinationType == typeof(SiEPositionTypes))
                {
                    // Answers from the table, so the horizontal converter returns Left, Right or
                    // HorizontalAuto, while any finite number reports Value.
                    if (Double.IsNegativeInfinity(coordinate))
                    {
                        return defines[2];
                    }
                    else if (Double.IsPositiveInfinity(coordinate))
                    {
                        return defines[4];
                    }
                    else if (Double.IsNaN(coordinate))
                    {
                        return defines[3];
                    }
                    else return SiEPositionTypes.Value;

                }
            }
            return base.ConvertTo(typeDescriptorContext, cultureInfo, value, destinationType);
        }
    }

    public class SiCPositionHorizontalConverter : SiCPositionConverter
    {
        public SiCPositionHorizontalConverter()
            : base(horizontalDefines)
        {
        }

        /// <summary>
        /// Same mapping as ConvertTo with SiEPositionTypes for the horizontal table, without
        /// needing an instance, e.g. NaN gives HorizontalAuto and 12.5 gives Value.
        /// </summary>
        public static SiEPositionTypes GetPositionType(double value)
        {
            if (Double.IsNegativeInfinity(value))
                return SiEPositionTypes.Left;
            else if (Double.IsPositiveInfinity(value))
                return SiEPositionTypes.Right;
            else if (Double.IsNaN(value))
                return SiEPositionTypes.HorizontalAuto;
            else
                return SiEPositionTypes.Value;
        }

        /// <summary>
        /// Creates one converter on first access and returns that same instance afterwards.
        /// </summary>
        public static SiCPositionHorizontalConverter Converter
        {
            get
            {
                if (converter == null)
                {
                    converter = new SiCPositionHorizontalConverter();
                }
                return converter;
            }
        }
        private static SiCPositionHorizontalConverter converter;

        private static readonly object[] horizontalDefines = { "LEFT", "RIGHT", SiEPositionTypes.Left, SiEPositionTypes.HorizontalAuto, SiEPositionTypes.Right };
    }
}
