/*
 * Keeps members of a named group from overlapping on screen. It either widens one side of one
 * member's margin or raises ShrinkItems. Attached properties configure each element, and changes
 * to GroupID, Strategy or Direction enter the element into the static _avoidanceGroups map.
 * Property changes, member SizeChanged, main-window LayoutUpdated and reloading all feed
 * ScheduleUpdatePosition, which queues at most one UpdatePosition per group. UpdatePosition picks
 * the first member whose Strategy is not None as the mover and treats every other member as an
 * obstacle. It computes the mover's new margin from the margin captured when it joined, so
 * repeated passes do not pile up shifts.
 */
using System;
using System.Windows;
using System.Windows.Media;

using System.Collections.Generic;
using System.Linq;


namespace FenraNo.Position
{
    public static class SiCOverlapAvoidingPositioner
    {
        #region Dependency Properties
        /// <summary>
        /// Defaults to None, which marks a member as an obstacle only. Setting another value makes
        /// the element the mover of its group, if no earlier member already is. It also registers
        /// the element and queues an update.
        /// </summary>
        public static readonly DependencyProperty StrategyProperty =
            DependencyProperty.RegisterAttached("Strategy", typeof(AvoidanceStrategy), typeof(SiCOverlapAvoidingPositioner),
                new FrameworkPropertyMetadata(AvoidanceStrategy.None, StrategyPropertyChanged, StrategyCoerceValue));


        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static AvoidanceStrategy GetStrategy(DependencyObject obj)
        {
            return (AvoidanceStrategy)obj.GetValue(StrategyProperty);
        }

        public static void SetStrategy(DependencyObject obj, AvoidanceStrategy value)
        {
            obj.SetValue(StrategyProperty, value);
        }

        private static void StrategyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && args.NewValue != null)
            {
                AvoidanceStrategy newStrategy = (AvoidanceStrategy)args.NewValue;

                // Registering is idempotent per element and group, so changing Strategy again
                // never adds a duplicate member.
                AddTargetElement(element);
                ScheduleUpdatePosition(element);
            }
        }

        private static object StrategyCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }


        /// <summary>
        /// Selects which margin side of the mover grows on overlap. A change registers the element,
        /// but unlike Strategy and GroupID it queues no update. The new direction applies at the
        /// next update caused by another trigger.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.RegisterAttached("Direction", typeof(AvoidanceDirection), typeof(SiCOverlapAvoidingPositioner),
                new FrameworkPropertyMetadata(AvoidanceDirection.None, DirectionPropertyChanged, DirectionCoerceValue));


        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static AvoidanceDirection GetDirection(DependencyObject obj)
        {
            return (AvoidanceDirection)obj.GetValue(DirectionProperty);
        }

        public static void SetDirection(DependencyObject obj, AvoidanceDirection value)
        {
            obj.SetValue(DirectionProperty, value);
        }

        private static void DirectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && args.NewValue != null)
            {
                AvoidanceDirection newDirection = (AvoidanceDirection)args.NewValue;

                AddTargetElement(element);
            }
        }

        private static object DirectionCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }


        #region GroupID
        /// <summary>
        /// Elements with the same non-empty string form one group. The default empty string means
        /// no group, and every method here ignores such elements.
        /// </summary>
        public static readonly DependencyProperty GroupIDProperty =
            DependencyProperty.RegisterAttached("GroupID", typeof(string), typeof(SiCOverlapAvoidingPositioner),
                new FrameworkPropertyMetadata(string.Empty, GroupIDPropertyChanged, GroupIDCoerceValue));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static string GetGroupID(DependencyObject obj)
        {
            return (string)obj.GetValue(GroupIDProperty);
        }

        public static void SetGroupID(DependencyObject obj, string value)
        {
            obj.SetValue(GroupIDProperty, value);
        }

        /// <summary>
        /// The element leaves the group named by the old value before joining the new one, so it is
        /// never a member of two groups. A new empty ID only removes it. A null new value skips
        /// both removing and adding.
        /// </summary>
        private static void GroupIDPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && args.NewValue != null)
            {
                string oldGroupID = (string)args.OldValue;

                if (!String.IsNullOrEmpty(oldGroupID))
                {
                    RemoveTargetElement(element, oldGroupID);
                }

                AddTargetElement(element);
                ScheduleUpdatePosition(element);
            }
        }

        private static object GroupIDCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        #endregion GroupID

        #region CollisionRadius
        /// <summary>
        /// Number of units by which this element's bounds are inflated on each side when it is
        /// tested as an obstacle. For example, 5 grows a 100x20 rectangle to 110x30. A negative
        /// value shrinks the rectangle instead.
        /// </summary>
        public static readonly DependencyProperty CollisionRadiusProperty =
            DependencyProperty.RegisterAttached("CollisionRadius", typeof(int), typeof(SiCOverlapAvoidingPositioner),
                new FrameworkPropertyMetadata(0));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static int GetCollisionRadius(DependencyObject obj)
        {
            return (int)obj.GetValue(CollisionRadiusProperty);
        }

        public static void SetCollisionRadius(DependencyObject obj, int value)
        {
            obj.SetValue(CollisionRadiusProperty, value);
        }
        #endregion CollisionRadius

        #region IsOnlyContentRelevant
        /// <summary>
        /// When true, the element's bounds are clipped to the area its drawn descendants cover. If
        /// the element draws nothing, its bounds become empty and it takes part in no overlap test.
        /// </summary>
        public static readonly DependencyProperty IsOnlyContentRelevantProperty =
            DependencyProperty.RegisterAttached("IsOnlyContentRelevant", typeof(bool), typeof(SiCOverlapAvoidingPositioner),
                new FrameworkPropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsOnlyContentRelevant(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOnlyContentRelevantProperty);
        }

        public static void SetIsOnlyContentRelevant(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOnlyContentRelevantProperty, value);
        }
        #endregion IsOnlyContentRelevant
        #endregion Dependency Properties

        /// <summary>
        /// Per-group state. IsUpdateScheduled is set while an UpdatePosition call for the group is
        /// queued, so further triggers do not queue another.
        /// </summary>
        private class GroupInfo
        {
            public bool IsUpdateScheduled { get; set; }
            public List<GroupMemberElementInfo> GroupMembers { get; set; }

            public GroupInfo() { }
        }
        /// <summary>
        /// Per-member state. DefaultMargin is captured once, when the info is created, and serves
        /// as the baseline for every computed shift and as the value restored on unload.
        /// </summary>
        private class GroupMemberElementInfo
        {
            public FrameworkElement TargetElement { get; set; }
            public Thickness DefaultMargin { get; set; }
            /// <summary>
            /// Guards RegisterEvents and UnregisterEvents so the SizeChanged and Unloaded handlers
            /// are attached at most once per member.
            /// </summary>
            public bool IsEventregistered { get; set; }

            public GroupMemberElementInfo(FrameworkElement targetElement)
            {
                if (targetElement != null)
                {
                    TargetElement = targetElement;
                    DefaultMargin = targetElement.Margin;
                }
            }
        }

        /// <summary>
        /// Group ID to group state. It is static, so groups span every window of the application.
        /// </summary>
        private static Dictionary<string, GroupInfo> _avoidanceGroups = new Dictionary<string, GroupInfo>();

        /// <summary>
        /// True while MainWindow_LayoutUpdated is subscribed. One subscription serves all groups.
        /// </summary>
        private static bool _isHandlingLayoutUpdated = false;

        /// <summary>
        /// A lone member gets no event handlers. When the second member arrives, both are hooked,
        /// and every later member is hooked just before it is added. A new info object is built on
        /// every call, but it is stored only when the element is not yet in the group, so the
        /// DefaultMargin captured first is kept.
        /// </summary>
        private static void AddTargetElement(FrameworkElement element)
        {
            string groupID = GetGroupID(element);
            if (!String.IsNullOrEmpty(groupID))
            {
                GroupMemberElementInfo newTargetElementInfo = new GroupMemberElementInfo(element);
                if (!_avoidanceGroups.ContainsKey(groupID))
                {
                    GroupInfo newGroupInfo = new GroupInfo();
                    newGroupInfo.GroupMembers = new List<GroupMemberElementInfo>();
                    newGroupInfo.GroupMembers.Add(newTargetElementInfo);
                    _avoidanceGroups.Add(groupID, newGroupInfo);
                }
                else
                {
                    if (!_avoidanceGroups[groupID].GroupMembers.Any((info) => { return info.TargetElement == element; }))
                    {
                        if (_avoidanceGroups[groupID].GroupMembers.Count >= 2)
                        {
                            RegisterEvents(newTargetElementInfo);
                        }
                        _avoidanceGroups[groupID].GroupMembers.Add(newTargetElementInfo);
                    }

                    // This also runs when a repeated call finds exactly two members.
                    // RegisterEvents skips members that are already hooked.
                    if (_avoidanceGroups[groupID].GroupMembers.Count == 2)
                    {
                        foreach (GroupMemberElementInfo info in _avoidanceGroups[groupID].GroupMembers)
                        {
                            RegisterEvents(info);
                        }
                    }
                }

                // The main-window subscription waits for a group with two or more members. If no
                // main window exists yet, a later add tries again.
                if ((!_isHandlingLayoutUpdated) && _avoidanceGroups[groupID].GroupMembers.Count > 1)
                {
                    if (Application.Current?.MainWindow != null)
                    {
                        Application.Current.MainWindow.LayoutUpdated += MainWindow_LayoutUpdated;
                        _isHandlingLayoutUpdated = true;
                    }
                }
            }
        }

        /// <summary>
        /// The old ID is passed in from the GroupID callback because the property already holds the
        /// new value by then. Otherwise the current GroupID is used. An emptied group is dropped,
        /// and the main-window subscription ends only when no group is left.
        /// </summary>
        private static void RemoveTargetElement(FrameworkElement element, string oldGroupID = null)
        {
            if (element != null)
            {
                string groupID = oldGroupID ?? GetGroupID(element);

                if (!String.IsNullOrEmpty(groupID) && _avoidanceGroups.ContainsKey(groupID))
                {
                    GroupMemberElementInfo client = _avoidanceGroups[groupID].GroupMembers.FirstOrDefault((info) => { return (info.TargetElement == element); });
                    if (client != null)
                    {
                        UnregisterEvents(client);
                        _avoidanceGroups[groupID].GroupMembers.Remove(client);

                        if (_avoidanceGroups[groupID].GroupMembers.Count == 0)
                        {
                            _avoidanceGroups.Remove(groupID);
                        }
                    }

                    if (_avoidanceGroups.Count == 0 && _isHandlingLayoutUpdated)
                    {
                        if (Application.Current?.MainWindow != null)
                        {
                            Application.Current.MainWindow.LayoutUpdated -= MainWindow_LayoutUpdated;
                            _isHandlingLayoutUpdated = false;
                        }
                    }
                }
            }
        }

        private static void RegisterEvents(GroupMemberElementInfo elementInfo)
        {
            if (!elementInfo.IsEventregistered)
            {
                elementInfo.TargetElement.SizeChanged += TargetElementSizeChanged;
                elementInfo.TargetElement.Unloaded += TargetElementUnloaded;
                elementInfo.IsEventregistered = true;
            }
        }

        private static void UnregisterEvents(GroupMemberElementInfo elementInfo)
        {
            if (elementInfo.IsEventregistered)
            {
                elementInfo.TargetElement.SizeChanged -= TargetElementSizeChanged;
                elementInfo.TargetElement.Unloaded -= TargetElementUnloaded;
                elementInfo.IsEventregistered = false;
            }
        }

        /// <summary>
        /// The original margin is put back before the element leaves its group, so an unloaded
        /// element no longer carries a shift. The Loaded handler is removed before it is added, so
        /// it stays attached once however often the element unloads.
        /// </summary>
        private static void TargetElementUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            GroupInfo group;
            if (element != null && _avoidanceGroups.TryGetValue(GetGroupID(element) ?? string.Empty, out group))
            {
                GroupMemberElementInfo info = group.GroupMembers.FirstOrDefault((i) => { return i.TargetElement == element; });
                if (info != null)
                {
                    element.Margin = info.DefaultMargin;
                }
            }
            RemoveTargetElement(element);
            if (element != null)
            {
                element.Loaded -= TargetElementLoaded;
                element.Loaded += TargetElementLoaded;
            }
        }

        /// <summary>
        /// One-shot rejoin. The handler detaches itself, and the element re-enters its group with
        /// its current margin, which was restored on unload, as the new baseline.
        /// </summary>
        private static void TargetElementLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                element.Loaded -= TargetElementLoaded;
                AddTargetElement(element);
                ScheduleUpdatePosition(element);
            }
        }

        /// <summary>
        /// One request per group is enough, because ScheduleUpdatePosition resolves the group from
        /// the element and queues at most one update for it.
        /// </summary>
        private static void MainWindow_LayoutUpdated(object sender, EventArgs e)
        {
            if (_avoidanceGroups.Count > 0)
            {
                foreach (string groupID in _avoidanceGroups.Keys)
                {
                    if (_avoidanceGroups[groupID].GroupMembers.Count > 0)
                    {
                        ScheduleUpdatePosition(_avoidanceGroups[groupID].GroupMembers[0].TargetElement);
                    }
                }
            }
        }

        private static void TargetElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScheduleUpdatePosition(sender as FrameworkElement);
        }

        /// <summary>
        /// A group that is unknown or already has an update queued is skipped. Loaded priority sits
        /// below Render, so the update runs after the current layout and render work have been
        /// done.
        /// </summary>
        private static void ScheduleUpdatePosition(FrameworkElement element)
        {
            string groupID = GetGroupID(element);
            if (!String.IsNullOrEmpty(groupID) && Application.Current != null
                && _avoidanceGroups.ContainsKey(groupID) && !_avoidanceGroups[groupID].IsUpdateScheduled)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<string>(UpdatePosition), System.Windows.Threading.DispatcherPriority.Loaded, groupID);
                _avoidanceGroups[groupID].IsUpdateScheduled = true;
            }
        }

        /// <summary>
        /// Updates the position of those elements within the group.
        /// </summary>
        /// <param name="groupID">The ID of the group. This is the ID of the group for which the positions are updated.</param>
        private static void UpdatePosition(string groupID)
        {
            // The group may have been removed between queueing and running. In that case nothing
            // happens.
            if (!String.IsNullOrEmpty(groupID) && _avoidanceGroups.ContainsKey(groupID))
            {
                List<GroupMemberElementInfo> clients = _avoidanceGroups[groupID].GroupMembers;

                // A single member has nothing to avoid. The flag is still cleared below.
                if (clients.Count > 1)
                {
                    // Only the first member with a Strategy other than None is moved. Any later
                    // such members act as obstacles. With no such member the group stays
                    // unchanged.
                    GroupMemberElementInfo groupTargetInfo = clients.FirstOrDefault((info) => { return GetStrategy(info.TargetElement) != AvoidanceStrategy.None; });

                    if (groupTargetInfo != null)
                    {
                        Rect groupTargetBounds = GetScreenBounds(groupTargetInfo.TargetElement);

                        if (!groupTargetBounds.IsEmpty)
                        {
                            // The measured bounds include the current shift. Subtracting the
                            // margin difference gives the bounds at the default margin. For
                            // example, a default left margin of 0, a current one of 30, X 130 and
                            // width 70 give X 100 and width 100.
                            Thickness marginDiff = CalcThicknessDiff(groupTargetInfo.TargetElement.Margin, groupTargetInfo.DefaultMargin);
                            groupTargetBounds = new Rect(groupTargetBounds.X - marginDiff.Left,
                                groupTargetBounds.Y - marginDiff.Top,
                                Math.Floor(Math.Max(0, groupTargetBounds.Width + marginDiff.Left + marginDiff.Right)),
                                Math.Floor(Math.Max(0, groupTargetBounds.Height + marginDiff.Top + marginDiff.Bottom)));

                            // Every side starts at its default, and each overlap may only raise a
                            // side through Math.Max. The largest shift needed by any obstacle
                            // therefore wins.
                            Thickness updatedGroupTargetMargin = groupTargetInfo.DefaultMargin;

                            AvoidanceDirection direction = GetDirection(groupTargetInfo.TargetElement);

                            foreach (GroupMemberElementInfo otherTargetInfo in clients.Where((info) => { return info != groupTargetInfo; }))
                            {
                                Rect otherTargetBounds = GetScreenBounds(otherTargetInfo.TargetElement);

                                if (!otherTargetBounds.IsEmpty)
                                {
                                    int collisionRadius = GetCollisionRadius(otherTargetInfo.TargetElement);

                                    otherTargetBounds.Inflate(collisionRadius, collisionRadius);

                                    // Rect is a value type, so intersecting the copy leaves
                                    // groupTargetBounds intact for the next obstacle. Rectangles
                                    // that merely share an edge still yield a non-empty, zero-size
                                    // intersection and count as overlapping.
                                    Rect intersectionRect = groupTargetBounds;

                                    intersectionRect.Intersect(otherTargetBounds);

                                    if (!intersectionRect.IsEmpty)
                                    {
                                        // With Shrink, the first overlap raises ShrinkItems with
                                        // the boxed value true as sender and ends the pass without
                                        // touching the margin.
                                        if (GetStrategy(groupTargetInfo.TargetElement) == AvoidanceStrategy.Shrink)
                                        {
                                            ShrinkItems?.Invoke(true, new EventArgs());
                                            _avoidanceGroups[groupID].IsUpdateScheduled = false;
                                            return;
                                        }

                                        // A Direction of None matches no case and changes no
                                        // margin.
                                        switch (direction)
                                        {
                                            case AvoidanceDirection.Left:
                                                // For example, a mover at left 100 with width 100,
                                                // an intersection whose right edge is 140 and a
                                                // default left margin of 0 give a left margin of 40.
                                                // That pushes the mover's left edge to the
                                                // obstacle's right edge. The shift is capped at the
                                                // mover's width.
                                                updatedGroupTargetMargin.Left = Math.Ceiling(Math.Min(groupTargetBounds.Width,
                                                   Math.Max(updatedGroupTargetMargin.Left, groupTargetInfo.DefaultMargin.Left + Math.Abs(groupTargetBounds.Left - intersectionRect.Right))));

                                                break;

                                            case AvoidanceDirection.Right:
                                                // Mirror of Left, measured from the intersection's
                                                // left edge to the mover's right edge and capped at
                                                // the width.
                                                updatedGroupTargetMargin.Right = Math.Ceiling(Math.Min(groupTargetBounds.Width,
                                                    Math.Max(updatedGroupTargetMargin.Right, groupTargetInfo.DefaultMargin.Right + Math.Abs(groupTargetBounds.Right - intersectionRect.Left))));

                                                break;

                                            case AvoidanceDirection.Top:
                                                // Vertical counterpart of Left, using the bottom
                                                // edge of the intersection and capped at the mover's
                                                // height.
                                                updatedGroupTargetMargin.Top = Math.Ceiling(Math.Min(groupTargetBounds.Height,
                                                    Math.Max(updatedGroupTargetMargin.Top, groupTargetInfo.DefaultMargin.Top + Math.Abs(groupTargetBounds.Top - intersectionRect.Bottom))));

                                                break;

                                            case AvoidanceDirection.Bottom:
                                                updatedGroupTargetMargin.Bottom = Math.Ceiling(Math.Min(groupTargetBounds.Height,
                                                    Math.Max(updatedGroupTargetMargin.Bottom, groupTargetInfo.DefaultMargin.Bottom + Math.Abs(groupTargetBounds.Bottom - intersectionRect.Top))));

                                                break;
                                        }
                                    }
                                }
                            }

                            // This point is reached with Shrink only when nothing overlapped, so
                            // false tells subscribers that no overlap exists.
                            if (GetStrategy(groupTargetInfo.TargetElement) == AvoidanceStrategy.Shrink)
                            {
                                ShrinkItems?.Invoke(false, new EventArgs());
                            }

                            // Changes of at most 1 unit on every side are ignored. Setting Margin
                            // causes a new layout, and with it LayoutUpdated and SizeChanged,
                            // which queue this method again, so the threshold lets that cycle
                            // settle.
                            if (!groupTargetInfo.TargetElement.Margin.Equals(updatedGroupTargetMargin))
                            {
                                if ((Math.Abs(groupTargetInfo.TargetElement.Margin.Left - updatedGroupTargetMargin.Left) > 1) ||
                                    (Math.Abs(groupTargetInfo.TargetElement.Margin.Top - updatedGroupTargetMargin.Top) > 1) ||
                                    (Math.Abs(groupTargetInfo.TargetElement.Margin.Right - updatedGroupTargetMargin.Right) > 1) ||
                                    (Math.Abs(groupTargetInfo.TargetElement.Margin.Bottom - updatedGroupTargetMargin.Bottom) > 1))
                                {
                                    groupTargetInfo.TargetElement.Margin = updatedGroupTargetMargin;
                                }

                            }
                        }
                    }
                }

                // The flag is cleared on every path that gets here, so the next trigger can queue
                // a new update.
                _avoidanceGroups[groupID].IsUpdateScheduled = false;
            }
        }

        /// <summary>
        /// Returns Rect.Empty for an element that is not connected to a PresentationSource. The
        /// screen position is divided by the per-axis factors of
        /// SiEffects.SiCEffectsHelper.SystemDpiFactors before being combined with RenderSize. For
        /// example, X 300 with a factor of 1.5 becomes 200.
        /// </summary>
        private static Rect GetScreenBounds(FrameworkElement forElement)
        {
            Rect screenBounds = Rect.Empty;

            if (PresentationSource.FromVisual(forElement) != null)
            {
                Point screenPosition = forElement.PointToScreen(new Point(0, 0));

                screenBounds = new Rect(screenPosition.X / SiEffects.SiCEffectsHelper.SystemDpiFactors.X,
                    screenPosition.Y / SiEffects.SiCEffectsHelper.SystemDpiFactors.Y,
                    forElement.RenderSize.Width, forElement.RenderSize.Height);

                if (!screenBounds.IsEmpty && GetIsOnlyContentRelevant(forElement))
                {
                    // Descendant bounds are local to the element. They are offset by the element's
                    // origin before being intersected with its bounds.
                    Rect descendantBounds = VisualTreeHelper.GetDescendantBounds(forElement);

                    if (!descendantBounds.IsEmpty && !Double.IsInfinity(descendantBounds.X) && !Double.IsInfinity(descendantBounds.Y))
                    {
                        descendantBounds.Offset(new Vector(screenBounds.X, screenBounds.Y));

                        screenBounds.Intersect(descendantBounds);
                    }
                    else
                    {
                        // Missing or infinite descendant bounds make the element empty, so callers
                        // skip it.
                        screenBounds = Rect.Empty;
                    }
                }
            }

            return screenBounds;
        }

        /// <summary>
        /// Per-side difference minuend minus subtrahend. For example, (30,0,0,0) minus (0,0,0,0)
        /// gives (30,0,0,0).
        /// </summary>
        private static Thickness CalcThicknessDiff(Thickness minuend, Thickness subtrahend)
        {
            return new Thickness(minuend.Left - subtrahend.Left,
                minuend.Top - subtrahend.Top,
                minuend.Right - subtrahend.Right,
                minuend.Bottom - subtrahend.Bottom);
        }

        /// <summary>
        /// Raised only for the Shrink strategy. The sender is a boxed bool: true when an overlap
        /// was found, false when none was.
        /// </summary>
        public static event EventHandler ShrinkItems;

        public static void OnShrink(EventArgs e)
        {

        }
    }
}
