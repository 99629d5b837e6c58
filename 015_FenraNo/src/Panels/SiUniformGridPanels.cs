/*
 * Two WPF panels that place children by their order in Children. SiCItemsGrid gives each newly
 * added child a Grid.Row and Grid.Column computed from its index, filling across columns first
 * when FillDirection is Horizontal and down rows first when it is Vertical. SiCUniformStackPanel
 * lets children that fit within an even share of the stack length keep their desired size, and
 * shrinks the rest so they split what is left equally. Its arrange pass then lays the children end
 * to end at their measured lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace FenraNo.Panels
   {
   /// <summary>
   /// A cell index is written only for an axis that has definitions, so in a grid with no
   /// RowDefinitions every child keeps its default Grid.Row.
   /// </summary>
   public class SiCItemsGrid : Grid
      {
      // Using a DependencyProperty as the backing store for FillDirection.  This enables animation, styling, binding, etc...
      public static readonly DependencyProperty FillDirectionProperty =
         DependencyProperty.Register ("FillDirection", typeof (Orientation), typeof (SiCItemsGrid), new FrameworkPropertyMetadata (Orientation.Horizontal));
      [Browsable (true)]
      [Category ("Evvovik")]
      [Description ("Gibt an, in welche Richtung das Grid befüllt wird.")]
      public Orientation FillDirection
         {
         get { return (Orientation)GetValue (FillDirectionProperty); }
         set { SetValue (FillDirectionProperty, value); }
         }

      /// <summary>
      /// In Horizontal fill the row is the index divided by the column count, so index 7 with 3
      /// columns gives row 2. In Vertical fill the index wraps at the row count, so index 7 with 3
      /// rows gives row 1. Math.Max keeps the division valid when there are rows but no columns,
      /// and each child then gets its own row.
      /// </summary>
      int CalculateGridRow (UIElement child)
         {
         int row = 0;
         if (this.RowDefinitions.Count > 0)
            {
            if (FillDirection == Orientation.Horizontal)
               row = this.Children.IndexOf (child) / Math.Max (1, this.ColumnDefinitions.Count);
            else
               row = this.Children.IndexOf (child) % this.RowDefinitions.Count;
            }
         return row;
         }

      /// <summary>
      /// Mirrors CalculateGridRow. Horizontal fill wraps at the column count (index 7 with 3
      /// columns gives column 1), and Vertical fill divides by the row count (index 7 with 3 rows
      /// gives column 2).
      /// </summary>
      int CalculateGridColumn (UIElement child)
         {
         int column = 0;
         if (this.ColumnDefinitions.Count > 0)
            {
            if (FillDirection == Orientation.Horizontal)
               column = this.Children.IndexOf (child) % this.ColumnDefinitions.Count;
            else
               column = this.Children.IndexOf (child) / Math.Max (1, this.RowDefinitions.Count);
            }
         return column;
         }

      /// <summary>
      /// Only the child being added gets a cell, computed from its index at that moment. Removing a
      /// child, or changing FillDirection or the definitions, leaves the cells of existing children
      /// as they were.
      /// </summary>
      protected override void OnVisualChildrenChanged (DependencyObject visualAdded, DependencyObject visualRemoved)
         {
         base.OnVisualChildrenChanged (visualAdded, visualRemoved);

         UIElement child = visualAdded as UIElement;
         if (child != null)
            {
            if (this.RowDefinitions.Count > 0)
               child.SetValue (Grid.RowProperty, CalculateGridRow (child));
            if (this.ColumnDefinitions.Count > 0)
               child.SetValue (Grid.ColumnProperty, CalculateGridColumn (child));
            }
         }
      }

   /// <summary>
   /// A StackPanel child Items
   /// </summary>
   public class SiCUniformStackPanel : StackPanel
      {
      public SiCUniformStackPanel ()
         {

         }

      /// <summary>
      /// Every child is measured once at the full available size, which fills the DesiredSize
      /// values that the partition loop reads. Only the children that do not fit an even share are
      /// then measured again, at that share.
      /// </summary>
      protected override Size MeasureOverride (Size availableSize)
         {
         int n = this.Children.Count;

         var childList = this.Children.Cast<UIElement> ().ToList ();
         bool horiz = this.Orientation == Orientation.Horizontal;

         if (n == 0)
            return new Size (0, 0);

         foreach (UIElement child in childList)
            child.Measure (availableSize);

         IEnumerable<UIElement> big = childList;
         IEnumerable<UIElement> small = Enumerable.Empty<UIElement> ();
         Size smallestAllowedSize;

         int numSmall = 0;
         // Each pass divides the space left over by the small children among the big ones, and
         // small is rebuilt from all children every time. Example, horizontal with width 300 and
         // desired widths 50, 120 and 200: a share of 100 makes {50} small; a share of (300-50)/2
         // = 125 makes {50, 120} small; a share of (300-170)/1 = 130 keeps the same two, so the
         // loop stops with 200 as the only big child. The loop also stops when no big children are
         // left, which keeps the divisor above zero.
         do
            {
            numSmall = small.Count ();
            if (horiz)
               {
               double actualWidth = small.Select (child => child.DesiredSize.Width).Sum ();
               double smallestWidth = (availableSize.Width - actualWidth) / big.Count ();
               smallestAllowedSize = new Size (smallestWidth, availableSize.Height);
               }
            else
               {
               double actualHeight = small.Select (child => child.DesiredSize.Height).Sum ();
               double smallestHeight = (availableSize.Height - actualHeight) / big.Count ();
               smallestAllowedSize = new Size (availableSize.Width, smallestHeight);
               }

            if (horiz)
               small = childList.Where (child => child.DesiredSize.Width <= smallestAllowedSize.Width).ToList ();
            else
               small = childList.Where (child => child.DesiredSize.Height <= smallestAllowedSize.Height).ToList ();

            big = childList.Except (small).ToList ();
            }
         while (small.Count () > numSmall && big.Any ());

         // Big children are constrained to the last computed share, while small children keep
         // their full-size measurement. When the available length is infinite, the share is
         // infinite, so every child counts as small and none is measured again.
         foreach (UIElement child in big)
            child.Measure (smallestAllowedSize);



         Size desiredPanelSize = new Size ();

         // The requested size is the sum of the desired lengths along the stack, and the largest
         // desired thickness across it, capped at the available thickness.
         if (horiz)
            {
            desiredPanelSize.Width =
                childList.Select (child => child.DesiredSize.Width).Sum ();
            desiredPanelSize.Height =
                Math.Min (childList.Select (child => child.DesiredSize.Height).Max (), availableSize.Height);
            }
         else
            {
            desiredPanelSize.Width =
               Math.Min (childList.Select (child => child.DesiredSize.Width).Max (), availableSize.Width);
            desiredPanelSize.Height =
               childList.Select (child => child.DesiredSize.Height).Sum ();
            }

         return desiredPanelSize;
         }
      /// <summary>
      /// Every child gets its DesiredSize length, and all children share one thickness: the largest
      /// desired thickness, capped at the final size. Only the stack-direction fields of r change
      /// for each child. The returned size is never smaller than the final size, and it grows along
      /// the stack when the children need more room.
      /// </summary>
      protected override Size ArrangeOverride (Size availableSize)
         {
         if (this.Children.Count == 0)
            return new Size (0, 0);

         var childList = this.Children.Cast<UIElement> ().ToList ();
         bool horiz = this.Orientation == Orientation.Horizontal;

         Rect r = new Rect (0, 0, 0, 0);
         Size totalUsedSize = new Size ();

         if (this.Orientation == Orientation.Horizontal)
            {
            double maxHeight = childList.Select (child => child.DesiredSize.Height).Max ();
            r.Y = 0;
            r.Height = Math.Min (availableSize.Height, maxHeight);
            }
         else
            {
            double maxWidth = childList.Select (child => child.DesiredSize.Width).Max ();
            r.X = 0;
            r.Width = Math.Min (availableSize.Width, maxWidth);
            }

         double currentLocation = 0;
         foreach (UIElement child in this.Children)
            {
            if (horiz)
               {
               r.X = currentLocation;
               r.Width = child.DesiredSize.Width;
               currentLocation += r.Width;
               }
            else
               {
               r.Y = currentLocation;
               r.Height = child.DesiredSize.Height;
               currentLocation += r.Height;
               }

            child.Arrange (r);

            }

         if (horiz)
            {
            totalUsedSize.Height = Math.Max (r.Height, availableSize.Height);
            totalUsedSize.Width = Math.Max (currentLocation, availableSize.Width);
            }
         else
            {
            totalUsedSize.Width = Math.Max (r.Width, availableSize.Width);
            totalUsedSize.Height = Math.Max (currentLocation, availableSize.Height);
            }

         return totalUsedSize;
         }
      }
   }
