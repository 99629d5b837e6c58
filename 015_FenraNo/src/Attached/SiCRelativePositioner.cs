using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenraNo.Attached
{
  /// <summary>
  /// SiCRelativePositioner - Positions a child element of an element relative to another element visually.
  /// </summary>
  public static class SiCRelativePositioner
  {
    // List of SiCPositionerGroups.
    private static Dictionary<object, SiCPositionerGroup> _groups = new Dictionary<object, SiCPositionerGroup>();



    #region GroupId

    /// <summary>
    /// SiCRelativePositioner.GroupId Dependency Property
    /// </summary>
    public static readonly DependencyProperty GroupIdProperty =
        DependencyProperty.RegisterAttached("GroupId", typeof(object), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata((object)null, new PropertyChangedCallback(GroupIdPropertyChanged)));

    /// <summary>
    /// Gets the GroupId property. This dependency property defines the 
    /// enclosing group of a SiCRelativePositioner instance.
    /// </summary>
    public static object GetGroupId(DependencyObject obj)
    {
      return (object)obj.GetValue(GroupIdProperty);
    }

    /// <summary>
    /// Sets the GroupId property. This dependency property defines the 
    /// enclosing group of a SiCRelativePositioner instance.
    /// </summary>
    public static void SetGroupId(DependencyObject obj, object value)
    {
      obj.SetValue(GroupIdProperty, value);
    }

    /// <summary>
    /// Handles changes to the GroupId property.
    /// </summary>
    private static void GroupIdPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var element = sender as FrameworkElement;
      if (element != null)
      {
        if (args.OldValue != null)
        {
          var oldGroup = GetGroup(args.OldValue, false);
          if (oldGroup != null)
          {
            if (oldGroup.RootElement == element)
            {
              oldGroup.RootElement = null;
            }
            if (oldGroup.TargetElement == element)
            {
              oldGroup.TargetElement = null;
              if (oldGroup.RootElement != null)
              {
                SetIsPositionAvailable(oldGroup.RootElement, false);
              }
            }
          }
        }
        if (args.NewValue != null)
        {
          // Add SiCRelativePositioner to group
          GetGroup(args.NewValue, true).AddGroupElement(element);
        }
        if (GetIsRootElement(element))
        {
          UpdateRootElementIfRequired(element);
        }
        if (GetIsTarget(element))
        {
          UpdateTargetElementIfRequired(element);
        }
      }
    }

    #endregion GroupId

    #region IsRootElement

    /// <summary>
    /// SiCRelativePositioner.IsRootElement Dependency Property
    /// </summary>
    public static readonly DependencyProperty IsRootElementProperty =
        DependencyProperty.RegisterAttached("IsRootElement", typeof(bool), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata((bool)false, new PropertyChangedCallback(IsRootElementPropertyChanged)));

    /// <summary>
    /// Gets the IsRootElement property. This dependency property defines that the 
    /// position result stored in attached properties Position and IsPositionAvailable
    /// shall be calculated so that the result is relative to this element.
    /// </summary>
    [AttachedPropertyBrowsableForChildren()]
    public static bool GetIsRootElement(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsRootElementProperty);
    }

    /// <summary>
    /// Sets the IsRootElement property. This dependency property defines that the 
    /// position result stored in attached properties Position and IsPositionAvailable
    /// shall be calculated so that the result is relative to this element.
    /// </summary>
    public static void SetIsRootElement(DependencyObject obj, bool value)
    {
      obj.SetValue(IsRootElementProperty, value);
    }

    /// <summary>
    /// Handles changes to the IsRootElement property.
    /// </summary>
    private static void IsRootElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var element = sender as FrameworkElement;
      if (element == null || !(args.NewValue is bool))
      {
        return;
      }

      UpdateRootElementIfRequired(element);
    }

    #endregion IsRootElement

    #region IsTarget

    /// <summary>
    /// SiCRelativePositioner.IsTarget Dependency Property
    /// </summary>
    public static readonly DependencyProperty IsTargetProperty =
        DependencyProperty.RegisterAttached("IsTarget", typeof(bool), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata((bool)false, new PropertyChangedCallback(IsTargetPropertyChanged)));

    /// <summary>
    /// Gets the IsTarget property. This dependency property defines the element that
    /// acts as the target for the relative position.
    /// </summary>  
    public static bool GetIsTarget(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsTargetProperty);
    }

    /// <summary>
    /// Sets the IsTarget property. This dependency property defines the element that
    /// acts as the target for the relative position.
    /// </summary>
    public static void SetIsTarget(DependencyObject obj, bool value)
    {
      obj.SetValue(IsTargetProperty, value);
    }

    /// <summary>
    /// Handles changes to the IsTarget property.
    /// </summary>
    private static void IsTargetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var element = sender as FrameworkElement;
      if (element == null || !(args.NewValue is bool))
      {
        return;
      }

      UpdateTargetElementIfRequired(element);
    }

    #endregion IsTarget

    #region Position

    /// <summary>
    /// Identifies the SiCRelativePositioner.Position dependency property key.
    /// </summary>
    private static readonly DependencyPropertyKey PositionPropertyKey = DependencyProperty.RegisterAttachedReadOnly("Position", typeof(Point), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata(new Point(0, 0)));

    /// <summary>
    /// Identifies the SiCRelativePositioner.Position dependency property.
    /// </summary>
    public static readonly DependencyProperty PositionProperty = PositionPropertyKey.DependencyProperty;

    /// <summary>
    /// Gets the Position property. This dependency property holds the position of 
    /// the SiCRelativePositioner.RootElement relative to SiCRelativePositioner.TargetElement.
    /// </summary>
    public static Point GetPosition(DependencyObject obj)
    {
      return (Point)obj.GetValue(PositionProperty);
    }

    /// <summary>
    /// Provides a secure method for setting the Position property.  
    /// This dependency property indicates the position of the SiCRelativePositioner.RootElement 
    /// relative to SiCRelativePositioner.TargetElement.
    /// </summary>
    private static void SetPosition(DependencyObject obj, Point value)
    {
      obj.SetValue(PositionPropertyKey, value);
    }

    #endregion Position

    #region IsPositionAvailable

    /// <summary>
    /// Identifies the SiCRelativePositioner.IsPositionAvailable dependency property key.
    /// </summary>
    private static readonly DependencyPropertyKey IsPositionAvailablePropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsPositionAvailable", typeof(bool), typeof(SiCRelativePositioner), new PropertyMetadata((bool)false));

    /// <summary>
    /// Identifies the IsPositionAvailable dependency property.
    /// </summary>
    public static readonly DependencyProperty IsPositionAvailableProperty = IsPositionAvailablePropertyKey.DependencyProperty;

    /// <summary>
    /// Gets the IsPositionAvailable property. This dependency property shows 
    /// if a valid position of the SiCRelativePositioner.RootElement relative to 
    /// SiCRelativePositioner.TargetElement is available.
    /// </summary>
    [AttachedPropertyBrowsableForChildren()]
    public static bool GetIsPositionAvailable(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsPositionAvailableProperty);
    }

    /// <summary>
    /// Provides a secure method for setting the IsPositionAvailable property.  
    /// This dependency property shows if a valid position of the SiCRelativePositioner.RootElement 
    /// relative to SiCRelativePositioner.TargetElement is available.
    /// </summary>
    private static void SetIsPositionAvailable(DependencyObject obj, bool value)
    {
      obj.SetValue(IsPositionAvailablePropertyKey, value);
    }

    #endregion IsPositionAvailable

    #region HorizontalPositionAlignment

    /// <summary>
    /// SiCRelativePositioner.HorizontalPositionAlignment Dependency Property
    /// </summary>
    public static readonly DependencyProperty HorizontalPositionAlignmentProperty =
        DependencyProperty.RegisterAttached("HorizontalPositionAlignment", typeof(HorizontalAlignment), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata(HorizontalAlignment.Center,
            new PropertyChangedCallback(PositionRelevantPropertyChanged)));

    /// <summary>
    /// Gets the HorizontalPositionAlignment property. This dependency property defines 
    /// how the element of interest is aligned horizontally relative to the target element.
    /// </summary>
    [AttachedPropertyBrowsableForChildren()]
    public static HorizontalAlignment GetHorizontalPositionAlignment(DependencyObject obj)
    {
      return (HorizontalAlignment)obj.GetValue(HorizontalPositionAlignmentProperty);
    }

    /// <summary>
    /// Sets the HorizontalPositionAlignment property. This dependency property defines how the 
    /// element of interest is aligned horizontally relative to the target element.
    /// </summary>
    public static void SetHorizontalPositionAlignment(DependencyObject obj, HorizontalAlignment value)
    {
      obj.SetValue(HorizontalPositionAlignmentProperty, value);
    }

    #endregion HorizontalPositionAlignment

    #region VerticalPositionAlignment

    /// <summary>
    /// SiCRelativePositioner.VerticalPositionAlignment Attached Dependency Property
    /// </summary>
    public static readonly DependencyProperty VerticalPositionAlignmentProperty =
        DependencyProperty.RegisterAttached("VerticalPositionAlignment", typeof(VerticalAlignment), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata(VerticalAlignment.Center,
            new PropertyChangedCallback(PositionRelevantPropertyChanged)));

    /// <summary>
    /// Gets the VerticalPositionAlignment property. This dependency property defines how the 
    /// element of interest is aligned vertically relative to the target element.
    /// </summary>
    [AttachedPropertyBrowsableForChildren()]
    public static VerticalAlignment GetVerticalPositionAlignment(DependencyObject obj)
    {
      return (VerticalAlignment)obj.GetValue(VerticalPositionAlignmentProperty);
    }

    /// <summary>
    /// Sets the VerticalPositionAlignment property. This dependency property defines how the 
    /// element of interest is aligned vertically relative to the target element.
    /// </summary>
    public static void SetVerticalPositionAlignment(DependencyObject obj, VerticalAlignment value)
    {
      obj.SetValue(VerticalPositionAlignmentProperty, value);
    }

    #endregion VerticalPositionAlignment

    #region HorizontalOffset

    /// <summary>
    /// SiCRelativePositioner.HorizontalOffset Dependency Property
    /// </summary>
    public static readonly DependencyProperty HorizontalOffsetProperty =
        DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata(0.0d,
            new PropertyChangedCallback(PositionRelevantPropertyChanged)));

    /// <summary>
    /// Gets the HorizontalOffset property. This dependency property defines the 
    /// offset added to the horizontal position of the element of interest.
    /// </summary>
    public static double GetHorizontalOffset(DependencyObject obj)
    {
      return (double)obj.GetValue(HorizontalOffsetProperty);
    }

    /// <summary>
    /// Sets the HorizontalOffset property. This dependency property defines the 
    /// offset added to the horizontal position of the element of interest.
    /// </summary>
    public static void SetHorizontalOffset(DependencyObject obj, double value)
    {
      obj.SetValue(HorizontalOffsetProperty, value);
    }

    #endregion HorizontalOffset

    #region VerticalOffset

    /// <summary>
    /// SiCRelativePositioner.VerticalOffset Dependency Property
    /// </summary>
    public static readonly DependencyProperty VerticalOffsetProperty =
        DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(SiCRelativePositioner), new FrameworkPropertyMetadata(0.0d,
            new PropertyChangedCallback(PositionRelevantPropertyChanged)));

    /// <summary>
    /// Gets the VerticalOffset property. This dependency property defines the 
    /// offset added to the vertical position of the element of interest.
    /// </summary>
    public static double GetVerticalOffset(DependencyObject obj)
    {
      return (double)obj.GetValue(VerticalOffsetProperty);
    }

    /// <summary>
    /// Sets the VerticalOffset property. This dependency property defines the 
    /// offset added to the vertical position of the element of interest.
    /// </summary>
    public static void SetVerticalOffset(DependencyObject obj, double value)
    {
      obj.SetValue(VerticalOffsetProperty, value);
    }

    #endregion VerticalOffset

    /// <summary>
    /// Handles changes to any property that could have an impact on the calcualted position.
    /// </summary>
    private static void PositionRelevantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var element = d as FrameworkElement;
      if (element != null)
      {
        var groupId = GetGroupId(element);
        if (groupId != null)
        {
          var group = GetGroup(groupId, false);
          if (group != null)
          {
            UpdatePosition(group);
          }
        }
      }
    }

    #region Generic methods

    private static SiCPositionerGroup GetGroup(object groupId, bool addIfNotExisting = false)
    {
      SiCPositionerGroup group = null;
      if (!_groups.TryGetValue(groupId, out group) && addIfNotExisting)
      {
        group = new SiCPositionerGroup() { Id = groupId };
        _groups.Add(groupId, group);
        PurgeGroups();
      }
      return group;
    }

    private static void PurgeGroups()
    {
      List<object> deadGroupIds = new List<object>();
      // Collect all dead groups.
      foreach (var kvp in _groups)
      {
        var group = kvp.Value;
        if (group != null && !group.IsNew && group.RootElement == null && group.TargetElement == null && !group.GroupElements.Any())
        {
          deadGroupIds.Add(kvp.Key);
        }
      }
      // Remove dead groups.
      foreach (var deadGroupId in deadGroupIds)
      {
        _groups.Remove(deadGroupId);
      }
    }

    /// <summary>
    /// Updates the group dependent on the value of the IsRootElement property of an element.
    /// There can be only one root element per group. So this method removes the former 
    /// root element of the relevant group and assigns the new one if neccessary.
    /// </summary>
    private static void UpdateRootElementIfRequired(FrameworkElement element)
    {
      var groupId = GetGroupId(element);
      if (groupId == null)
      {
        return;
      }

      if (GetIsRootElement(element))
      {
        var group = GetGroup(groupId, true);
        group.RootElement = element;
        element.LayoutUpdated -= OnElementLayoutUpdated;
        element.LayoutUpdated += OnElementLayoutUpdated;
      }
      else
      {
        var group = _groups.Where(kvp => kvp.Value != null && kvp.Value.RootElement == element).Select(kvp => kvp.Value).FirstOrDefault();
        if (group != null)
        {
          group.RootElement = null;
        }
      }

      UpdatePosition(GetGroup(groupId));
    }

    /// <summary>
    /// Updates the group dependent on the value of the IsTarget property of an element.
    /// There can be only one target element per group. So this method removes the former 
    /// target element of the relevant group and assigns the new one if neccessary.
    /// </summary>
    private static void UpdateTargetElementIfRequired(FrameworkElement element)
    {
      var groupId = GetGroupId(element);
      if (groupId == null)
      {
        return;
      }

      var isTarget = GetIsTarget(element);
      var group = GetGroup(groupId, true);

      if (isTarget)
      {
        group.TargetElement = element;
        element.LayoutUpdated -= OnElementLayoutUpdated;
        element.LayoutUpdated += OnElementLayoutUpdated;
        UpdatePosition(group);
      }
      else
      {
        if (group.TargetElement != null && group.TargetElement == element)
        {
          group.TargetElement = null;
          if (group.RootElement != null)
          {
            SetIsPositionAvailable(group.RootElement, false);
            SetPosition(group.RootElement, new Point(-element.ActualWidth, -element.ActualHeight));
          }
        }
      }
    }

    /// <summary>
    /// Calculates and distributes the position of the root element relative to 
    /// the target element.
    /// </summary>
    private static void UpdatePosition(SiCPositionerGroup group)
    {
      if (group == null)
      {
        throw new ArgumentNullException(nameof(group));
      }

      var rootElement = group.RootElement;
      var targetElement = group.TargetElement;
      if (rootElement != null && targetElement != null)
      {
        Point relativeTargetPoint;
        try
        {
          relativeTargetPoint = targetElement.TranslatePoint(new Point(0, 0), rootElement);
        }
        catch (InvalidOperationException)
        {
          SetIsPositionAvailable(rootElement, false);
          return;
        }

        var horizontalOffset = GetHorizontalOffset(rootElement);
        var verticalOffset = GetVerticalOffset(rootElement);

        var horizontalAlignment = GetHorizontalPositionAlignment(rootElement);
        var verticalAlignment = GetVerticalPositionAlignment(rootElement);
        if (horizontalAlignment == HorizontalAlignment.Right)
        {
          horizontalOffset += targetElement.ActualWidth;
        }
        else if (horizontalAlignment == HorizontalAlignment.Center)
        {
          horizontalOffset += targetElement.ActualWidth / 2;
        }

        if (verticalAlignment == VerticalAlignment.Bottom)
        {
          verticalOffset += targetElement.ActualHeight;
        }
        else if (verticalAlignment == VerticalAlignment.Center)
        {
          verticalOffset += targetElement.ActualHeight / 2;
        }
        var absolutePointX = relativeTargetPoint.X + horizontalOffset;
        var absolutePointY = relativeTargetPoint.Y + verticalOffset;

        SetPosition(rootElement, new Point(absolutePointX, absolutePointY));
        SetIsPositionAvailable(rootElement, true);
      }
    }

    private static void OnElementLayoutUpdated(object sender, EventArgs e)
    {
      foreach (var group in _groups.Values.ToList())
      {
        if (group != null)
        {
          UpdatePosition(group);
        }
      }
    }
    #endregion Generic methods

    private class SiCPositionerGroup
    {
      private List<WeakReference<FrameworkElement>> _groupElements = new List<WeakReference<FrameworkElement>>();
      private WeakReference<FrameworkElement> _rootElement;
      private WeakReference<FrameworkElement> _targetElement;
      private bool _isNew = true;

      public object Id { get; set; }
      public FrameworkElement RootElement
      {
        get => GetWeakReferenceTarget(_rootElement);
        set
        {
          _rootElement = new WeakReference<FrameworkElement>(value);
          _isNew = false;
        }
      }
      public FrameworkElement TargetElement
      {
        get => GetWeakReferenceTarget(_targetElement);
        set
        {
          _targetElement = new WeakReference<FrameworkElement>(value);
          _isNew = false;
        }
      }
      public IEnumerable<FrameworkElement> GroupElements
      {
        get
        {
          foreach (var weakReference in _groupElements)
          {
            var groupElement = GetWeakReferenceTarget(weakReference);
            if (groupElement != null)
            {
              yield return groupElement;
            }
          }
        }
      }

      public bool IsNew => _isNew;

      public void AddGroupElement(FrameworkElement element)
      {
        if (element != null)
        {
          _groupElements.Add(new WeakReference<FrameworkElement>(element));
          _isNew = false;
        }
      }

      private T GetWeakReferenceTarget<T>(WeakReference<T> weakRef) where T : class
      {
        T strongRef;
        if (weakRef != null && weakRef.TryGetTarget(out strongRef))
        {
          return strongRef;
        }

        return null;
      }
    }
  }
}
