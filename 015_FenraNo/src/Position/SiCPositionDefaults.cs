/*
 * Holds one default number per position type and hands it to SiCPositionSetter through two
 * attached properties: one is consulted for relative coordinates and the other for absolute ones.
 * Unset properties keep sentinel values, and the setter does not use non-finite defaults as
 * coordinates. SiCPositionDefaultsConverter builds instances from text through the internal
 * SetValue.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Position
   {
   public class SiCPositionDefaults : SiCBindableObject, SiIPositionDefaults
      {
      #region Properties
      /// <summary>
      /// Left, HorizontalAuto and Right use the horizontal converter, and Top, VerticalAuto and
      /// Bottom use the vertical one, so values written as text are parsed by the converter for
      /// their own axis.
      /// </summary>
      [TypeConverter (typeof (SiCPositionHorizontalConverter))]
      public double Left
         {
         get { return (double)GetValue (LeftProperty); }
         set { SetValue (LeftProperty, value); }
         }
      public static readonly DependencyProperty LeftProperty =
          DependencyProperty.Register ("Left", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (double.NegativeInfinity));

      [TypeConverter (typeof (SiCPositionHorizontalConverter))]
      public double HorizontalAuto
         {
         get { return (double)GetValue (HorizontalAutoProperty); }
         set { SetValue (HorizontalAutoProperty, value); }
         }
      public static readonly DependencyProperty HorizontalAutoProperty =
          DependencyProperty.Register ("HorizontalAuto", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (Double.NaN));

      [TypeConverter (typeof (SiCPositionHorizontalConverter))]
      public double Right
         {
         get { return (double)GetValue (RightProperty); }
         set { SetValue (RightProperty, value); }
         }
      public static readonly DependencyProperty RightProperty =
          DependencyProperty.Register ("Right", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (double.PositiveInfinity));

      [TypeConverter (typeof (SiCPositionVerticalConverter))]
      public double Top
         {
         get { return (double)GetValue (TopProperty); }
         set { SetValue (TopProperty, value); }
         }
      /// <summary>
      /// Top starts at negative infinity, VerticalAuto at NaN and Bottom at positive infinity.
      /// SiCPositionVerticalConverter.GetPositionType reports exactly these values as Top,
      /// VerticalAuto and Bottom, so an unset default reads back as the sentinel of its own type.
      /// </summary>
      public static readonly DependencyProperty TopProperty =
          DependencyProperty.Register ("Top", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (Double.NegativeInfinity));

      [TypeConverter (typeof (SiCPositionVerticalConverter))]
      public double VerticalAuto
         {
         get { return (double)GetValue (VerticalAutoProperty); }
         set { SetValue (VerticalAutoProperty, value); }
         }
      public static readonly DependencyProperty VerticalAutoProperty =
          DependencyProperty.Register ("VerticalAuto", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (Double.NaN));

      [TypeConverter (typeof (SiCPositionVerticalConverter))]
      public double Bottom
         {
         get { return (double)GetValue (BottomProperty); }
         set { SetValue (BottomProperty, value); }
         }
      public static readonly DependencyProperty BottomProperty =
          DependencyProperty.Register ("Bottom", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (double.PositiveInfinity));

      /// <summary>
      /// DefaultValue is returned for SiEPositionTypes.Value and for any type the switches below do
      /// not list. Its initial value, 0.0, is the only finite one among these properties.
      /// </summary>
      public double DefaultValue
         {
         get { return (double)GetValue (DefaultValueProperty); }
         set { SetValue (DefaultValueProperty, value); }
         }
      public static readonly DependencyProperty DefaultValueProperty =
          DependencyProperty.Register ("DefaultValue", typeof (double), typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (0.0));
      #endregion

      #region Attached Properties
      /// <summary>
      /// Consulted by SiCPositionSetter.SetPosition for coordinates in relative units. The default
      /// is null, which leaves sentinel coordinates to the setter's own fallback.
      /// </summary>
      public static readonly DependencyProperty PositionRelativeDefaultsProperty =
          DependencyProperty.RegisterAttached ("PositionRelativeDefaults",
                typeof (SiIPositionDefaults),
                typeof (SiCPositionDefaults),
                new FrameworkPropertyMetadata (null));

      public static SiIPositionDefaults GetPositionRelativeDefaults (DependencyObject obj)
         {
         return (SiIPositionDefaults)obj.GetValue (PositionRelativeDefaultsProperty);
         }

      public static void SetPositionRelativeDefaults (DependencyObject obj, SiIPositionDefaults value)
         {
         obj.SetValue (PositionRelativeDefaultsProperty, value);
         }


      /// <summary>
      /// Consulted after the transform for axes whose incoming coordinate was a sentinel. Only
      /// finite values taken from it are applied.
      /// </summary>
      public static readonly DependencyProperty PositionAbsoluteDefaultsProperty =
          DependencyProperty.RegisterAttached ("PositionAbsoluteDefaults",
              typeof (SiIPositionDefaults),
              typeof (SiCPositionDefaults),
              new FrameworkPropertyMetadata (null));

      public static SiIPositionDefaults GetPositionAbsoluteDefaults (DependencyObject obj)
         {
         return (SiIPositionDefaults)obj.GetValue (PositionAbsoluteDefaultsProperty);
         }

      public static void SetPositionAbsoluteDefaults (DependencyObject obj, SiIPositionDefaults value)
         {
         obj.SetValue (PositionAbsoluteDefaultsProperty, value);
         }
      #endregion


      #region SiIPositionDefaults Members
      /// <summary>
      /// Maps a position type to the matching property. positionUnit is passed by reference as the
      /// interface requires, but this implementation never changes it, so the caller's unit stays
      /// in force.
      /// </summary>
      public double GetPositionDefault (SiEPositionTypes type, ref SiEPositionUnit positionUnit)
         {
         switch (type)
            {
            case SiEPositionTypes.Left:
               return Left;
            case SiEPositionTypes.HorizontalAuto:
               return HorizontalAuto;
            case SiEPositionTypes.Right:
               return Right;
            case SiEPositionTypes.Top:
               return Top;
            case SiEPositionTypes.VerticalAuto:
               return VerticalAuto;
            case SiEPositionTypes.Bottom:
               return Bottom;
            default:
               return DefaultValue;
            }
         }
      #endregion

      #region MarkupExtensions
      /// <summary>
      /// Uses the same mapping as GetPositionDefault, but writes instead of reads.
      /// SiCPositionDefaultsConverter calls it while parsing, and a key of Value or of any unlisted
      /// type sets DefaultValue.
      /// </summary>
      internal void SetValue (SiEPositionTypes type, double value)
         {
         switch (type)
            {
            case SiEPositionTypes.Left:
               this.Left = value;
               break;
            case SiEPositionTypes.HorizontalAuto:
               this.HorizontalAuto = value;
               break;
            case SiEPositionTypes.Right:
               this.Right = value;
               break;
            case SiEPositionTypes.Top:
               this.Top = value;
               break;
            case SiEPositionTypes.VerticalAuto:
               this.VerticalAuto = value;
               break;
            case SiEPositionTypes.Bottom:
               this.Bottom = value;
               break;
            default:
               this.DefaultValue = value;
               break;
            }
         }
      #endregion
      }
   }
