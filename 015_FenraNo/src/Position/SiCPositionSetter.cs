/*
 * Places an element by writing a read-only attached Position property. SetPosition takes a point
 * in relative or absolute units. Sentinel coordinates (NaN or an infinity standing for a position
 * type) are first replaced from the element's relative defaults, and any that are still non-finite
 * fall back to DefaultRelativeX or DefaultRelativeY. Relative values are then scaled into bounds
 * and the point is transformed. The protected SetTransformedPosition lets absolute defaults
 * override axes that were sentinels, and the static overload subtracts the hotspot and stores the
 * result, whose change callback mirrors it into XPosition, YPosition and HasPosition.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Position
   {
   public class SiCPositionSetter : SiIPositionSetter
      {
      /// <summary>
      /// The element whose attached defaults are read and whose position properties are written;
      /// the constructor rejects null.
      /// </summary>
      DependencyObject uiElement;

      public SiCPositionSetter (DependencyObject uiElement)
         {
         if (uiElement == null)
            throw new ArgumentNullException ("uiElement");
         this.uiElement = uiElement;
         }

      /// <summary>
      /// Fallback relative coordinates, used when a coordinate is still NaN or infinite. With the
      /// value 0.5 the element lands at the centre of bounds, and subclasses can override it.
      /// </summary>
      public virtual double DefaultRelativeX { get { return 0.5; } }
      public virtual double DefaultRelativeY { get { return 0.5; } }

      public virtual void SetPosition (Point point, SiEPositionUnit xPositionUnit, SiEPositionUnit yPositionUnit, Rect bounds, GeneralTransform transform)
         {
         // Relative defaults apply only to axes in relative units, and only when the coordinate is
         // a sentinel; the lookup may also change that axis's unit through the ref argument. The
         // looked-up value is written back into point, so if it is finite, the later
         // absolute-default step treats it as an ordinary value.
         if (xPositionUnit == SiEPositionUnit.Relative ||
              yPositionUnit == SiEPositionUnit.Relative)
            {
            var defaults = SiCPositionDefaults.GetPositionRelativeDefaults (uiElement);
            if (defaults != null)
               {
               if (xPositionUnit == SiEPositionUnit.Relative)
                  {
                  var posType = SiCPositionHorizontalConverter.GetPositionType (point.X);
                  if (posType != SiEPositionTypes.Value)
                     {
                     point.X = defaults.GetPositionDefault (posType, ref xPositionUnit);
                     }
                  }
               if (yPositionUnit == SiEPositionUnit.Relative)
                  {
                  var posType = SiCPositionVerticalConverter.GetPositionType (point.Y);
                  if (posType != SiEPositionTypes.Value)
                     {
                     point.Y = defaults.GetPositionDefault (posType, ref yPositionUnit);
                     }
                  }
               }
            }

         // p is the working copy that gets scaled, while point keeps the unscaled coordinates for
         // SetTransformedPosition to classify. A coordinate that is still not finite becomes
         // relative at the fallback value. Example: bounds (10, 20, 200, 100) and the relative
         // point (0.25, NaN) give p = (10 + 200 × 0.25, 20 + 100 × 0.5) = (60, 70) before the
         // transform.
         var p = point;
         if (Double.IsNaN (point.X) || Double.IsInfinity (point.X))
            {
            p.X = this.DefaultRelativeX;
            xPositionUnit = SiEPositionUnit.Relative;
            }
         if (Double.IsNaN (point.Y) || Double.IsInfinity (point.Y))
            {
            p.Y = this.DefaultRelativeY;
            yPositionUnit = SiEPositionUnit.Relative;
            }

         if (xPositionUnit == SiEPositionUnit.Relative)
            {
            // An empty bounds puts a relative coordinate at 0 instead of scaling it.
            p.X = bounds.IsEmpty ? 0.0 : bounds.X + bounds.Width * p.X;
            }
         if (yPositionUnit == SiEPositionUnit.Relative)
            {
            p.Y = bounds.IsEmpty ? 0.0 : bounds.Y + bounds.Height * p.Y;
            }
         // transform is dereferenced here, so it must not be null.
         this.SetTransformedPosition (transform.Transform (p), point);
         }

      /// <summary>
      /// XPosition, YPosition, Position and HasPosition are read-only attached properties. Only
      /// this class holds their keys, so other code can read them but not set them.
      /// </summary>
      static readonly DependencyPropertyKey XPositionPropertyKey =
          DependencyProperty.RegisterAttachedReadOnly ("XPosition",
              typeof (double), typeof (SiCPositionSetter),
              new PropertyMetadata (Double.NaN));

      public static readonly DependencyProperty XPositionProperty =
          XPositionPropertyKey.DependencyProperty;

      public static double GetXPosition (DependencyObject obj)
         {
         return (double)obj.GetValue (XPositionProperty);
         }

      static void SetXPosition (DependencyObject obj, double value)
         {
         obj.SetValue (XPositionPropertyKey, value);
         }

      static readonly DependencyPropertyKey YPositionPropertyKey =
          DependencyProperty.RegisterAttachedReadOnly ("YPosition",
              typeof (double), typeof (SiCPositionSetter),
              new PropertyMetadata (Double.NaN));

      public static readonly DependencyProperty YPositionProperty =
          YPositionPropertyKey.DependencyProperty;

      public static double GetYPosition (DependencyObject obj)
         {
         return (double)obj.GetValue (YPositionProperty);
         }

      static void SetYPosition (DependencyObject obj, double value)
         {
         obj.SetValue (YPositionPropertyKey, value);
         }

      static readonly DependencyPropertyKey PositionPropertyKey =
          DependencyProperty.RegisterAttachedReadOnly ("Position",
              typeof (Point), typeof (SiCPositionSetter),
              new PropertyMetadata (new Point (Double.NaN, Double.NaN), PositionPropertyChanged));

      public static readonly DependencyProperty PositionProperty =
          PositionPropertyKey.DependencyProperty;

      public static Point GetPosition (DependencyObject obj)
         {
         return (Point)obj.GetValue (PositionProperty);
         }

      static void SetPosition (DependencyObject obj, Point value)
         {
         obj.SetValue (PositionPropertyKey, value);
         }

      /// <summary>
      /// Keeps XPosition and YPosition equal to the new Position, and sets HasPosition to true
      /// while either coordinate is a number. The callback runs only when Position actually
      /// changes.
      /// </summary>
      static void PositionPropertyChanged (DependencyObject sender, DependencyPropertyChangedEventArgs args)
         {
         Point pos = (Point)args.NewValue;
         SetXPosition (sender, pos.X);
         SetYPosition (sender, pos.Y);
         SetHasPosition (sender, !Double.IsNaN (pos.X) || !Double.IsNaN (pos.Y));
         }

      static readonly DependencyPropertyKey HasPositionPropertyKey =
          DependencyProperty.RegisterAttachedReadOnly ("HasPosition",
              typeof (bool), typeof (SiCPositionSetter),
              new PropertyMetadata (false));

      public static readonly DependencyProperty HasPositionProperty =
          HasPositionPropertyKey.DependencyProperty;

      public static bool GetHasPosition (DependencyObject obj)
         {
         return (bool)obj.GetValue (HasPositionProperty);
         }

      static void SetHasPosition (DependencyObject obj, bool value)
         {
         obj.SetValue (HasPositionPropertyKey, value);
         }

      /// <summary>
      /// The hotspot offsets are subtracted from every stored position. Changing a hotspot shifts
      /// XPosition or YPosition by the difference at once but leaves Position as it is, so
      /// XPosition can differ from Position.X until Position changes again. Example: raising
      /// XHotspot from 0 to 5 moves XPosition from 60 to 55.
      /// </summary>
      public static readonly DependencyProperty XHotspotProperty =
         DependencyProperty.RegisterAttached ("XHotspot",
             typeof (double), typeof (SiCPositionSetter),
             new FrameworkPropertyMetadata (0.0, XHotspotPropertyChanged));

      public static double GetXHotspot (DependencyObject obj)
         {
         return (double)obj.GetValue (XHotspotProperty);
         }

      public static void SetXHotspot (DependencyObject obj, double value)
         {
         obj.SetValue (XHotspotProperty, value);
         }

      static void XHotspotPropertyChanged (DependencyObject sender, DependencyPropertyChangedEventArgs args)
         {
         var change = (double)args.NewValue - (double)args.OldValue;
         SetXPosition (sender, GetXPosition ( sender) - change);
         }

      public static readonly DependencyProperty YHotspotProperty =
          DependencyProperty.RegisterAttached ("YHotspot",
              typeof (double), typeof (SiCPositionSetter),
              new FrameworkPropertyMetadata (0.0, YHotspotPropertyChanged));

      public static double GetYHotspot (DependencyObject obj)
         {
         return (double)obj.GetValue (YHotspotProperty);
         }

      public static void SetYHotspot (DependencyObject obj, double value)
         {
         obj.SetValue (YHotspotProperty, value);
         }

      static void YHotspotPropertyChanged (DependencyObject sender, DependencyPropertyChangedEventArgs args)
         {
         var change = (double)args.NewValue - (double)args.OldValue ;
         SetYPosition (sender, GetYPosition (sender) - change);
         }

      /// <summary>
      /// Subtracts the hotspot from an already transformed point and stores the result. It can be
      /// called for any element without a setter instance.
      /// </summary>
      public static void SetTransformedPosition (DependencyObject uiElement, Point point)
         {
         point.X -= GetXHotspot (uiElement) ;
         point.Y -= GetYHotspot (uiElement);
         SetPosition (uiElement, point);
         }

      /// <summary>
      /// Axes are classified from the untransformed point, so a sentinel is still recognised after
      /// the fallback and the transform have turned it into a number. Only a finite absolute
      /// default replaces the transformed coordinate; otherwise the position computed by
      /// SetPosition remains.
      /// </summary>
      protected virtual void SetTransformedPosition (Point transformedPoint, Point originalPoint)
         {
         SiEPositionTypes xPosType = SiCPositionHorizontalConverter.GetPositionType (originalPoint.X);
         SiEPositionTypes yPosType = SiCPositionVerticalConverter.GetPositionType (originalPoint.Y);
         if (xPosType != SiEPositionTypes.Value || yPosType != SiEPositionTypes.Value)
            {
            var defaults = SiCPositionDefaults.GetPositionAbsoluteDefaults (uiElement);
            if (defaults != null)
               {
               SiEPositionUnit posUnit = SiEPositionUnit.Absolute;
               double posValue;
               if (xPosType != SiEPositionTypes.Value)
                  {
                  posValue = defaults.GetPositionDefault (xPosType, ref posUnit);
                  if (!(Double.IsNaN (posValue) || Double.IsInfinity (posValue)))
                     {
                     transformedPoint.X = posValue;
                     }
                  }
               if (yPosType != SiEPositionTypes.Value)
                  {
                  // Reset to Absolute because the x lookup may have changed the unit through ref.
                  posUnit = SiEPositionUnit.Absolute;
                  posValue = defaults.GetPositionDefault (yPosType, ref posUnit);
                  if (!(Double.IsNaN (posValue) || Double.IsInfinity (posValue)))
                     {
                     transformedPoint.Y = posValue;
                     }
                  }
               }
            }
         SetTransformedPosition (uiElement, transformedPoint);
         }
      }
   }
