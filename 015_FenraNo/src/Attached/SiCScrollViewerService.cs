/*
 * Offers two attached behaviours for elements inside a ScrollViewer. Changing BringIntoView on an
 * element scrolls it into view, at once if it is loaded or else on its Loaded event, and
 * BringIntoView(obj) triggers this by writing a timestamp. Setting ViewPositionObserver links an
 * element to a ScrollViewer: the viewer keeps a hidden list of watched elements and, while that
 * list is non-empty, a ScrollChanged handler that recomputes each element's read-only
 * IsWithinViewBounds flag. Elements no longer beneath their viewer are unlinked or marked out of
 * bounds.
 */
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace FenraNo.Attached
{
  public class SiCScrollViewerService
  {
    #region BringIntoView Property (Attached)

    /// <summary>
    /// The number itself is never read; only a change matters, since the callback runs when the
    /// stored long differs from the previous one, so setting the same number twice triggers
    /// nothing.
    /// </summary>
    public static readonly DependencyProperty BringIntoViewProperty =
        DependencyProperty.RegisterAttached("BringIntoView", typeof(long), typeof(SiCScrollViewerService),
        new PropertyMetadata(0L, new PropertyChangedCallback(BringIntoViewPropertyChanged)));

    public static long GetBringIntoView(DependencyObject obj)
    {
      return (long)obj.GetValue(BringIntoViewProperty);
    }

    public static void SetBringIntoView(DependencyObject obj, long value)
    {
      obj.SetValue(BringIntoViewProperty, value);
    }

    private static void BringIntoViewPropertyChanged(
     DependencyObject sender,
     DependencyPropertyChangedEventArgs args)
    {
      var element = sender as FrameworkElement;
      if (element != null)
      {
        // An element that is not loaded yet has no layout, so the request waits for its Loaded
        // event instead.
        if (element.IsLoaded)
        {
          element.BringIntoView();
        }
        else
        {
          // The handler, BringIntoView(object, RoutedEventArgs), scrolls once and then removes
          // itself.
          element.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(BringIntoView));
        }
      }
    }

    #endregion BringIntoView Property (Attached)

    #region ViewPositionObserver Property (Attached)

    public static readonly DependencyProperty ViewPositionObserverProperty =
        DependencyProperty.RegisterAttached("ViewPositionObserver", typeof(ScrollViewer), typeof(SiCScrollViewerService),
        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ViewPositionObserverChanged)));

    public static ScrollViewer GetViewPositionObserver(DependencyObject obj)
    {
      return (ScrollViewer)obj.GetValue(ViewPositionObserverProperty);
    }

    public static void SetViewPositionObserver(DependencyObject obj, ScrollViewer value)
    {
      obj.SetValue(ViewPositionObserverProperty, value);
    }

    /// <summary>
    /// Moves an element from its old observer's list to the new one; assigning the same viewer
    /// again skips the unbinding and then finds the element already listed, so nothing changes.
    /// </summary>
    private static void ViewPositionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is FrameworkElement element)
      {
        var oldObserver = e.OldValue as ScrollViewer;
        if (oldObserver != null)
        {
          if ((e.NewValue is ScrollViewer newObserver) && (newObserver == oldObserver))
          {
            // Observer hasn't changed. Don't unbind.
          }
          else
          {
            // Unbind from old observer
            SetIsWithinViewBounds(element, false);
            // Both flags are cleared before removal so the element no longer reports a state from
            // a viewer it has left.
            SetIsViewPositionObserverSet(element, false);
            var observationList = GetObservationList(oldObserver);
            observationList.Remove(element);
            // When the last element leaves, the scroll handler is detached and the list dropped,
            // so the viewer keeps neither.
            if (observationList.Count == 0)
            {
              oldObserver.ScrollChanged -= Observer_ScrollChanged;
              SetObserationList(oldObserver, null);
            }
          }
        }

        // Bind to new observer
        if (e.NewValue is ScrollViewer observer)
        {
          var observationList = GetObservationList(observer);
          // The first element bound to a viewer creates its list and subscribes once to
          // ScrollChanged; later elements reuse both.
          if (observationList == null)
          {
            observationList = new List<FrameworkElement>();
            SetObserationList(observer, observationList);
            observer.ScrollChanged += Observer_ScrollChanged;
          }
          if (!observationList.Contains(element))
          {
            observationList.Add(element);
            SetIsViewPositionObserverSet(element, true);
            // Computes the flag at once rather than waiting for the first scroll.
            CheckSingleElementPlacement(observer, element);
          }
        }
      }
    }

    #endregion ViewPositionObserver Property (Attached)

    #region ObserationList Property (Attached)

    /// <summary>
    /// The list of watched elements is stored on the ScrollViewer itself, so each viewer has its
    /// own list without any static table.
    /// </summary>
    private static readonly DependencyProperty ObserationListProperty =
        DependencyProperty.RegisterAttached("ObservationList", typeof(List<FrameworkElement>), typeof(SiCScrollViewerService));

    private static List<FrameworkElement> GetObservationList(DependencyObject obj)
    {
      return (List<FrameworkElement>)obj.GetValue(ObserationListProperty);
    }

    private static void SetObserationList(DependencyObject obj, List<FrameworkElement> value)
    {
      obj.SetValue(ObserationListProperty, value);
    }

    #endregion ObserationList Property (Attached)

    #region IsViewPositionObserverSet Property (Attached)

    private static readonly DependencyPropertyKey IsViewPositionObserverSetPropertyKey =
        DependencyProperty.RegisterAttachedReadOnly("IsViewPositionObserverSet", typeof(bool), typeof(SiCScrollViewerService),
        new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsViewPositionObserverSetProperty = IsViewPositionObserverSetPropertyKey.DependencyProperty;

    public static bool GetIsViewPositionObserverSet(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsViewPositionObserverSetProperty);
    }

    private static void SetIsViewPositionObserverSet(DependencyObject obj, bool value)
    {
      obj.SetValue(IsViewPositionObserverSetPropertyKey, value);
    }

    #endregion IsViewPositionObserverSet Property (Attached)

    #region IsWithinViewBounds Property (Attached)

    private static readonly DependencyPropertyKey IsWithinViewBoundsPropertyKey =
        DependencyProperty.RegisterAttachedReadOnly("IsWithinViewBounds", typeof(bool), typeof(SiCScrollViewerService),
        new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsWithinViewBoundsProperty = IsWithinViewBoundsPropertyKey.DependencyProperty;

    public static bool GetIsWithinViewBounds(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsWithinViewBoundsProperty);
    }

    private static void SetIsWithinViewBounds(DependencyObject obj, bool value)
    {
      obj.SetValue(IsWithinViewBoundsPropertyKey, value);
    }

    #endregion IsWithinViewBounds Property (Attached)

    #region Generic Methods

    private static void BringIntoView(object source, RoutedEventArgs args)
    {
      if (source is FrameworkElement sourceElement)
      {
        sourceElement.BringIntoView();
        // A new delegate to the same static method compares equal, so this removes the handler
        // added while the element was unloaded.
        sourceElement.RemoveHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(BringIntoView));
      }
    }

    public static void BringIntoView(DependencyObject obj)
    {
      // A current timestamp normally differs from the stored value, so the change callback runs
      // and scrolls the element into view.
      obj.SetValue(BringIntoViewProperty, DateTime.Now.ToBinary());
    }

    private static void Observer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (sender is ScrollViewer observer)
      {
        CheckElementPlacements(observer);
      }
    }

    private static void CheckElementPlacements(ScrollViewer observer)
    {
      var observationList = GetObservationList(observer);
      if (observationList != null && observationList.Count > 0)
      {
        // Iterates over a copy because CheckSingleElementPlacement may unset the observer, which
        // removes the element from the list during the loop.
        foreach (var element in new List<FrameworkElement>(observationList))
        {
          CheckSingleElementPlacement(observer, element);
        }
      }
    }

    private static void CheckSingleElementPlacement(ScrollViewer observer, FrameworkElement element)
    {
      // An element no longer in the viewer's visual tree is unbound if it is loaded; if it is not
      // loaded it only loses the flag and stays listed.
      if (!observer.IsAncestorOf(element))
      {
        if (element.IsLoaded)
        {
          SetViewPositionObserver(element, null);
        }
        else
        {
          SetIsWithinViewBounds(element, false);
        }
        return;
      }

      // Maps the element's bounds into viewer coordinates; for example an element 100 high at
      // offset 250 in a viewer 200 high spans 250 to 350, misses 0 to 200, and so gets false.
      Rect elementRect = element
        .TransformToAncestor(observer)
        .TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
      Rect controlRect = new Rect(0, 0, observer.ActualWidth, observer.ActualHeight);

      // Any overlap counts, so a partly visible element is within bounds.
      SetIsWithinViewBounds(element, controlRect.IntersectsWith(elementRect));
    }

    #endregion Generic Methods

  }
}
