/*
 * Binds a UI element to a position key of the context framework and works out the point on that
 * element where a context connects. Attach stores the element, hooks its Loaded and Unloaded
 * events, and, for ItemsControls, its visibility and size changes. It also finds IsSelected or
 * Selected properties on the element or its descendants. UpdateRegistration registers the anchor
 * with SiCContextManager while the element is loaded and a key is set, and deregisters it
 * otherwise. Value changes of the found properties pass through InvalidateSelection into the
 * context node's IsViewSelected and into SelectionPosition. X, Y and their units place the hot
 * spot inside the element's content bounds. The static members keep a per-element anchor
 * collection in an attached property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FenraNo.ContextFx;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace FenraNo.Position
{
    /// <summary>
    /// Diese Anchor-Klasse leitet sich von SiIContextAnchor ab
    /// Sie definiert den Bezug Adorner - DependecyObject(-Anchor)
    /// </summary>
    [ContentProperty("KeyPattern"), TypeConverter(typeof(SiCPositionAnchorConverter))]
    public class SiCPositionAnchor : SiCBindableObject, SiIContextAnchor
    {
        #region Construction
        /// <summary>
        /// Die Liste der <see cref="Selector.IsSelected"/>
        /// nur PFlichtlisre von daraus bestimmt isVIewSelected
        /// </summary>
        private Dictionary<object, DependencyPropertyDescriptor> _selectedDescriptorList;

        /// <summary>
        /// Creates an anchor without a key. Such an anchor never registers and matches no key until
        /// KeyPattern is set.
        /// </summary>
        public SiCPositionAnchor()
            : this(null)
        {

        }

        /// <summary>
        /// KeyPattern is assigned before the dictionary exists. A non-null key therefore runs
        /// UpdateRegistration while _selectedDescriptorList is still null, which is why that method
        /// checks it for null.
        /// </summary>
        public SiCPositionAnchor(SiIPositionKey keyPattern)
        {
            KeyPattern = keyPattern;
            _selectedDescriptorList = new Dictionary<object, DependencyPropertyDescriptor>();
        }

        #endregion

        #region KeyPattern

        public SiIPositionKey KeyPattern
        {
            get { return (SiIPositionKey)GetValue(KeyPatternProperty); }
            set { SetValue(KeyPatternProperty, value); }
        }

        /// <summary>
        /// Every change re-runs registration. The coerce callback throws on a real change while
        /// Readonly is set.
        /// </summary>
        public static readonly DependencyProperty KeyPatternProperty =
            DependencyProperty.Register("KeyPattern", typeof(SiIPositionKey), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(null,
                                                                                                                                       new PropertyChangedCallback(OnKeyPropertyChanged),
                                                                                                                                       (dobj, val) => CheckReadonly((SiCPositionAnchor)dobj, KeyPatternProperty, val)));

        private static void OnKeyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCPositionAnchor anchor = sender as SiCPositionAnchor;
            if (anchor != null)
            {
                anchor.UpdateRegistration(anchor._associatedElement);
            }
        }
        #endregion

        #region Registration

        /// <summary>
        /// Both Loaded and Unloaded lead here, so IsActive alone decides whether the anchor is
        /// registered or deregistered.
        /// </summary>
        private void UpdateRegistration(DependencyObject associatedElement)
        {
            if (KeyPattern != null && IsActive) //Wenn die Anchor (Org.Name+Pattern+Id) vollstaendig sind und FrameworkElement in VisualTree
            {
                SiCContextManager.Instance.UpdateAnchorRegistration(this, true); //registrieren: in den Dictionary _registeredEntries unter Org.Name + Pattern + ID/KeyPath eintragen

                SiCLayoutChangedToContextMessager.EnsureLayoutChanged(associatedElement);

                if (_selectedDescriptorList != null)
                {
                    // bei Maus operationen etc am Element KeyValuePair<Element, Selected> wird Anchor decked und Path hervor gehoben
                    foreach (var pair in _selectedDescriptorList)
                    {
                        // Removing before adding keeps exactly one listener per element and
                        // descriptor, however often registration runs.
                        pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
                        pair.Value.AddValueChanged(pair.Key, IsSelectedChanged); // TriggerPropertyChangedListener -> da neues Anchor auf IsSelected reagiert)
                        if ((pair.Value.GetValue(pair.Key) as bool?) == true && ContextNode != null && ContextNode.IsViewSelected) // Wenn Element IsSelected
                            ContextNode.IsSelected = true; // ContextNode.ContextGroup enthaählt Anchor IsSelected
                    }
                }
            }
            else
            {
                SiCContextManager.Instance.Anchors.Remove(this); // deregistrieren
                if (_selectedDescriptorList != null)
                    foreach (var pair in _selectedDescriptorList)
                        pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged); // TriggerPropertyChangedListener entfernen
            }
        }

        /// <summary>
        /// Only a FrameworkElement that is currently loaded counts as active. An anchor on any
        /// other DependencyObject never registers.
        /// </summary>
        protected bool IsActive
        {
            get
            {
                if (_associatedElement == null)
                    return false;

                FrameworkElement fe = _associatedElement as FrameworkElement;
                return fe != null ? fe.IsLoaded : false;
            }
        }
        #endregion  Registration

        #region SelectionPosition

        /// <summary>
        /// Written by InvalidateSelection: the offset of the selected element from the main
        /// window's top-left corner, in screen units.
        /// </summary>
        public System.Windows.Point SelectionPosition
        {
            get { return (Point)GetValue(SelectionPositionProperty); }
            set { SetValue(SelectionPositionProperty, value); }
        }

        public static readonly DependencyProperty SelectionPositionProperty =
            DependencyProperty.Register("SelectionPosition", typeof(Point), typeof(SiCPositionAnchor));

        #endregion

        #region XPositionUnit, YPositionUnit

        /// <summary>
        /// Relative, the default, reads X as a fraction of the content width. Absolute reads it as
        /// an offset in units. Any other value is handled like Absolute.
        /// </summary>
        public SiEPositionUnit XPositionUnit
        {
            get { return (SiEPositionUnit)GetValue(XPositionUnitProperty); }
            set { SetValue(XPositionUnitProperty, value); }
        }

        public static readonly DependencyProperty XPositionUnitProperty =
            DependencyProperty.Register("XPositionUnit", typeof(SiEPositionUnit), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(SiEPositionUnit.Relative,
                                                                                                                                            new PropertyChangedCallback(OnPositionUnitPropertyChanged),
                                                                                                                                            (dobj, val) => CheckReadonly((SiCPositionAnchor)dobj, XPositionUnitProperty, val)));

        public SiEPositionUnit YPositionUnit
        {
            get { return (SiEPositionUnit)GetValue(YPositionUnitProperty); }
            set { SetValue(YPositionUnitProperty, value); }
        }

        public static readonly DependencyProperty YPositionUnitProperty =
            DependencyProperty.Register("YPositionUnit", typeof(SiEPositionUnit), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(SiEPositionUnit.Relative,
                                                                                                                                            new PropertyChangedCallback(OnPositionUnitPropertyChanged),
                                                                                                                                            (dobj, val) => CheckReadonly((SiCPositionAnchor)dobj, YPositionUnitProperty, val)));

        #endregion

        #region X

        [TypeConverter(typeof(SiCPositionHorizontalConverter))]
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        /// <summary>
        /// NaN means unset. It is read as 0.5 with Relative units, the center, and as 0 with
        /// Absolute units. X, Y and both units share one change callback that recomputes the
        /// context position.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(double.NaN,
                                                                                                                       new PropertyChangedCallback(OnPositionUnitPropertyChanged),
                                                                                                                       (dobj, val) => CheckReadonly((SiCPositionAnchor)dobj, XProperty, val)));

        #endregion

        #region Y

        [TypeConverter(typeof(SiCPositionVerticalConverter))]
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(double.NaN,
                                                                                                                       new PropertyChangedCallback(OnPositionUnitPropertyChanged),
                                                                                                                       (dobj, val) => CheckReadonly((SiCPositionAnchor)dobj, YProperty, val)));
        #endregion

        #region Position of Anchor

        private static void OnPositionUnitPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCPositionAnchor anchor = sender as SiCPositionAnchor;
            if (anchor != null)
            {
                anchor.UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            // der ContextGraph muss updated werden
            if (ContextNode != null) // Falls Anchor zum Group Involviert ist
            {
                ContextNode.UpdateContextPosition(); // fuerht ContextGraph neu aufbau
            }
        }
        #endregion

        #region Readonly

        public bool Readonly
        {
            get { return (bool)GetValue(ReadonlyProperty); }
            set { SetValue(ReadonlyProperty, value); }
        }

        public static readonly DependencyProperty ReadonlyProperty =
            DependencyProperty.Register("Readonly", typeof(bool), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Used as a coerce callback, so it runs on every set of a guarded property. It throws only
        /// when Readonly is true and the value differs, so setting an equal value is allowed.
        /// Readonly itself is unguarded, so it can be switched off first.
        /// </summary>
        private static object CheckReadonly(SiCPositionAnchor anchor, DependencyProperty dprop, object newValue)
        {
            if (anchor.Readonly && !Object.Equals(anchor.GetValue(dprop), newValue))
                throw new InvalidOperationException(string.Format("SiCPositionAnchor '{0}' is Readonly. You must set 'Readonly = false' first.", anchor));
            return newValue;
        }
        #endregion

        #region Fixed

        /// <summary>
        /// Read by SetKey. A fixed anchor keeps its key and is reused only for a key of the same
        /// type that matches it exactly.
        /// </summary>
        public bool Fixed
        {
            get { return (bool)GetValue(FixedProperty); }
            set { SetValue(FixedProperty, value); }
        }

        public static readonly DependencyProperty FixedProperty =
            DependencyProperty.Register("Fixed", typeof(bool), typeof(SiCPositionAnchor), new FrameworkPropertyMetadata(false));
        #endregion

        #region Link
        // die Verknuepfung zum DependencyObject (Control)
        // SiCPositionAnchorCollection: hat Anker als DepObj's und Controls als Clients

        #region on Controls

        internal void Attach(DependencyObject associatedElement)
        {
            // Loaded and Unloaded go to the same handler so the registration follows the element's
            // loaded state in both directions. The descriptors are searched before registering, so
            // the registration already listens to them.
            _associatedElement = associatedElement;

            if (associatedElement is FrameworkElement)
            {
                FrameworkElement fe = associatedElement as FrameworkElement;
                fe.Loaded += AssociatedElementLoaded;
                fe.Unloaded += AssociatedElementLoaded;

                if (associatedElement is ItemsControl)
                {
                    ((ItemsControl)associatedElement).IsVisibleChanged += SiCPositionAnchor_IsVisibleChanged;
                    ((ItemsControl)associatedElement).SizeChanged += SiCPositionAnchor_SizeChanged;
                } 
                
                FindDependencyPropertyDescriptor(fe);                
            }
            
            UpdateRegistration(associatedElement);
        }

        // Only used for roots of ContextGraph
        private void SiCPositionAnchor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ItemsControl itemsControl = sender as ItemsControl;

            // Only a visible ItemsControl with a width above zero is processed. The descriptor
            // list is rebuilt from the current visual tree, so children created after Attach are
            // found. After that, the anchor and its group recompute registration and selection.
            if (itemsControl != null && itemsControl.IsVisible && itemsControl.ActualWidth > 0)
            {
                // RemoveOldValueChanged
                foreach (var pair in _selectedDescriptorList)
                    pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
                _selectedDescriptorList.Clear();

                FindDependencyPropertyDescriptor((FrameworkElement)_associatedElement);
                UpdateRegistration(_associatedElement);
                InvalidateSelection();

                // testen von SizeChanged auf ContextGroup
                if (ContextNode != null && ContextNode.ContextGroup != null)
                {
                    ContextNode.ContextGroup.InvalidateSelection();
                }
            }
        }

        // Only used for roots of ContextGraph
        private void SiCPositionAnchor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming hidden re-subscribes SizeChanged. Removing before adding keeps a single
            // subscription.
            if (!((bool)e.NewValue))
            {
                // RemoveOldValueChanged
                ((ItemsControl)sender).SizeChanged -= SiCPositionAnchor_SizeChanged;
                ((ItemsControl)sender).SizeChanged += SiCPositionAnchor_SizeChanged;
            }
        }

        /// <summary>
        /// Looks up IsSelected and Selected as dependency properties on the element's own runtime
        /// type. Only when neither exists does the search continue in the descendants.
        /// </summary>
        private void FindDependencyPropertyDescriptor(FrameworkElement associatedElement)
        {
            Type objectType = associatedElement.GetType();
            DependencyPropertyDescriptor dpd
                        = DependencyPropertyDescriptor.FromName("IsSelected",
                                                                objectType,
                                                                objectType);

            if (dpd != null)
            {
                _selectedDescriptorList.Add(associatedElement, dpd);
            }

            dpd = DependencyPropertyDescriptor.FromName("Selected",
                                                                objectType,
                                                                objectType);

            if (dpd != null)
            {
                _selectedDescriptorList.Add(associatedElement, dpd);
            }

            if (_selectedDescriptorList.Count == 0)
            {
                FindDependencyPropertyDescriptors(new DependencyObject[] { associatedElement });
            }
        }

        /// <summary>
        /// Searches level by level. Children with a Selected property are recorded and not searched
        /// further, while all other children become the parents of the next level. The search ends
        /// at a level that yields no children. Below the element, IsSelected is not looked for.
        /// </summary>
        private void FindDependencyPropertyDescriptors(IEnumerable<DependencyObject> parents)
        {
            List<DependencyObject> subParents = new List<DependencyObject>();

            foreach (DependencyObject child in SiCVisualTreeTools.GetChildren(parents))
            {
                if (child != null)
                {
                    Type childType = child.GetType();
                    DependencyPropertyDescriptor dpd
                                = DependencyPropertyDescriptor.FromName("Selected",
                                                                        childType,
                                                                        childType);

                    if (dpd != null && !_selectedDescriptorList.ContainsKey(child))
                    {
                        _selectedDescriptorList.Add(child, dpd);
                    }
                    else
                    {
                        subParents.Add(child);
                    }
                }
                else
                {
                    subParents.Add(child);
                }
            }

            if (subParents.Count > 0)
            {
                FindDependencyPropertyDescriptors(subParents);
            }
        }

        /// <summary>
        /// Does nothing unless the given element is the attached one. _associatedElement is cleared
        /// first, so IsActive is false and UpdateRegistration deregisters. Removing the
        /// ItemsControl handlers from another element type is harmless, because removing a handler
        /// that was never added has no effect.
        /// </summary>
        internal void Detach(DependencyObject associatedElement)
        {
            if (_associatedElement == associatedElement)
            {
                _associatedElement = null;

                if (associatedElement is FrameworkElement)
                {
                    ((FrameworkElement)associatedElement).Loaded -= AssociatedElementLoaded;
                    ((FrameworkElement)associatedElement).Unloaded -= AssociatedElementLoaded;
                    ((FrameworkElement)associatedElement).IsVisibleChanged -= SiCPositionAnchor_IsVisibleChanged;
                    ((FrameworkElement)associatedElement).SizeChanged -= SiCPositionAnchor_SizeChanged;
                }

                UpdateRegistration(associatedElement);

                // RemoveOldValueChanged
                foreach (var pair in _selectedDescriptorList)
                    pair.Value.RemoveValueChanged(pair.Key, IsSelectedChanged);
                _selectedDescriptorList.Clear();
            }
        }

        /// <summary>
        /// Handles both Loaded and Unloaded.
        /// </summary>
        private void AssociatedElementLoaded(object sender, RoutedEventArgs e)
        {
            UpdateRegistration(_associatedElement);
        }
        #endregion


        private void IsSelectedChanged(object sender, EventArgs e)
        {
            InvalidateSelection();
            if (ContextNode != null && ContextNode.IsViewSelected)
                ContextNode.IsSelected = true;
        }

        /// <summary>
        /// ORs every found selection value, and a null bool? counts as not selected. For example,
        /// false and true give IsViewSelected true. SelectionPosition is written for each selected
        /// entry, so the last selected entry enumerated sets it. Without a ContextNode nothing is
        /// computed.
        /// </summary>
        public void InvalidateSelection()
        {
            if (ContextNode != null)
            {
                if (_selectedDescriptorList != null)
                {
                    bool isSelected = false;
                    foreach (var pair in _selectedDescriptorList)
                    {
                        bool isThisSelected = false;

                        object prop = pair.Value.GetValue(pair.Key);
                        if (prop != null)
                        {
                            if (prop is bool)
                            {
                                isSelected |= (bool)prop;
                                isThisSelected |= (bool)prop;
                            }
                            else if (prop is bool?)
                            {
                                if (((bool?)prop).HasValue)
                                {
                                    isSelected |= ((bool?)prop).Value;
                                    isThisSelected |= ((bool?)prop).Value;
                                }
                            }
                        }

                        if (isThisSelected)
                        {
                            if (Application.Current?.MainWindow != null)
                            {
                                // hier wird der point am Element relativ zum MainWindow berechnet und dieser Offset für den ContextGroupEffect verwendet (ContextFx.cs)
                                Point mainWindowScreenPosition = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                                Point elementScreenPosition = ((FrameworkElement)pair.Key).PointToScreen(new Point(0, 0));
                                // For example, a main window at screen (100,50) and an element at
                                // (160,90) give (60,40).
                                SelectionPosition = new Point(elementScreenPosition.X - mainWindowScreenPosition.X, elementScreenPosition.Y - mainWindowScreenPosition.Y);
                            }
                        }
                    }
                    ContextNode.IsViewSelected = isSelected;
                }
            }
        }
        #endregion  Link

        #region CRUD Collection

        /// <summary>
        /// Creates and stores a collection on first access, so this getter always attaches one.
        /// Code that only reads uses GetPositionAnchorsInternal, which never creates one.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public static SiCPositionAnchorCollection GetPositionAnchors(DependencyObject obj)
        {
            SiCPositionAnchorCollection retval = GetPositionAnchorsInternal(obj);
            if (retval == null)
            {
                retval = new SiCPositionAnchorCollection(obj);
                SetPositionAnchorsInternal(obj, retval);
            }
            return retval;
        }

        // The property is attached but its value is not automatically inherited by children;
        // it is up to each element to inherit the attached property, if desired.
        // Since SetPositionAnchorsInternal non-inheritable, do not use public Get method internally.
        internal static SiCPositionAnchorCollection GetPositionAnchorsInternal(DependencyObject obj)
        {
            // A null object throws ArgumentNullException rather than returning null.
            if (obj == null)
                throw new ArgumentNullException("obj");

            return (SiCPositionAnchorCollection)obj.GetValue(PositionAnchorsProperty);
        }

        internal static void SetPositionAnchorsInternal(DependencyObject obj, SiCPositionAnchorCollection value)
        {
            obj.SetValue(PositionAnchorsProperty, value);
        }

        /// <summary>
        /// The default is null rather than a shared collection instance, which is why each object
        /// gets its own collection created lazily.
        /// </summary>
        public static readonly DependencyProperty PositionAnchorsProperty =
            DependencyProperty.RegisterAttached("InternalPositionAnchors", typeof(SiCPositionAnchorCollection), typeof(SiCPositionAnchor), new PropertyMetadata(null));

        /// <summary>
        /// Reuses the first anchor whose key has the same runtime type as newKey. A non-fixed
        /// anchor takes the new key; a fixed one is returned only if its key matches exactly,
        /// otherwise the search goes on. With no reusable anchor, a new one is created.
        /// </summary>
        public static SiCPositionAnchor SetKey(DependencyObject obj, SiIPositionKey newKey)
        {
            SiCPositionAnchorCollection collection = GetPositionAnchorsInternal(obj);

            if (collection != null && collection.Count > 0)
            {
                foreach (SiCPositionAnchor anchor in collection)
                {
                    if (anchor.KeyPattern != null && anchor.KeyPattern.GetType() == newKey.GetType())
                    {
                        if (anchor.Fixed)
                        {
                            if (anchor.KeyPattern.IsMatchTo(newKey, true))
                                return anchor;
                            else
                                continue;
                        }
                        else
                        {
                            anchor.KeyPattern = newKey;
                            return anchor;
                        }
                    }
                }
            }
            // SetAnchor clears the collection, so anchors holding keys of other types are dropped
            // here as well.
            SiCPositionAnchor newAnchor = new SiCPositionAnchor(newKey);
            SetAnchor(obj, newAnchor);
            return newAnchor;
        }

        public static void SetAnchor(DependencyObject obj, SiIPositionKey newKey)
        {
            SetAnchor(obj, new SiCPositionAnchor(newKey));
        }

        /// <summary>
        /// Clears the collection, creating one if needed, and adds newAnchor. A null anchor leaves
        /// the collection empty.
        /// </summary>
        public static void SetAnchor(DependencyObject obj, SiCPositionAnchor newAnchor)
        {
            SiCPositionAnchorCollection collection = GetPositionAnchors(obj);
            collection.Clear();
            if (newAnchor != null)
                collection.Add(newAnchor);
        }

        /// <summary>
        /// A null key returns null and creates no collection. With ignoreIfinList, an existing
        /// anchor that matches exactly is returned instead of a new one being added.
        /// </summary>
        public static SiCPositionAnchor AddKey(DependencyObject obj, SiIPositionKey newKey, bool ignoreIfinList = false)
        {
            SiCPositionAnchor newAnchor = null;
            if (newKey != null)
            {
                SiCPositionAnchorCollection collection = GetPositionAnchors(obj);
                if (ignoreIfinList)
                {
                    newAnchor = collection.FindAnchor(newKey, true);
                }
                if (newAnchor == null)
                {
                    collection.Add(newAnchor = new SiCPositionAnchor(newKey));
                }
            }
            return newAnchor;
        }

        public static void AddAnchor(DependencyObject obj, SiCPositionAnchor newAnchor, bool ignoreIfinList = false)
        {
            SiCPositionAnchorCollection collection = GetPositionAnchors(obj);

            // With ignoreIfinList, the anchor is added only when no anchor in the collection
            // matches its key exactly. A null anchor is ignored, although a collection is still
            // created.
            if (newAnchor != null && (!ignoreIfinList || collection.FindAnchor(newAnchor.KeyPattern, true) == null))
            {
                collection.Add(newAnchor);
            }
        }

        public static void ClearAnchors(DependencyObject obj)
        {
            // Uses the internal getter, so an object without anchors does not get an empty
            // collection.
            SiCPositionAnchorCollection collection = GetPositionAnchorsInternal(obj);
            if (collection != null)
            {
                collection.Clear();
            }
        }

        #region Remove
        public static void RemoveAnchor(DependencyObject obj, SiCPositionAnchor oldAnchor, bool compareExact = true)
        {
            ReplaceAnchor(obj, oldAnchor, null, compareExact);
        }

        public static void RemoveAnchor(DependencyObject obj, SiIPositionKey oldKey, bool compareExact = true)
        {
            ReplaceAnchor(obj, oldKey, (SiCPositionAnchor)null, compareExact);
        }
        #endregion

        public static void ReplaceAnchor(DependencyObject obj, SiCPositionAnchor oldAnchor, SiCPositionAnchor newAnchor, bool compareExact = true)
        {
            // A null oldAnchor gives a null key, so newAnchor is simply appended.
            ReplaceAnchor(obj, oldAnchor != null ? oldAnchor.KeyPattern : null, newAnchor, compareExact);
        }

        public static void ReplaceAnchor(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey, bool compareExact = true)
        {
            ReplaceAnchor(obj, oldKey, newKey != null ? new SiCPositionAnchor(newKey) : null, compareExact);
        }

        /// <summary>
        /// Only the first anchor whose key oldKey matches is replaced or removed. When nothing
        /// matches, a non-null newAnchor is appended, so replacing acts as adding. Removing with no
        /// match changes nothing and creates no collection.
        /// </summary>
        public static void ReplaceAnchor(DependencyObject obj, SiIPositionKey oldKey, SiCPositionAnchor newAnchor, bool compareExact = true)
        {
            SiCPositionAnchorCollection collection = GetPositionAnchorsInternal(obj);

            if (oldKey != null && collection != null)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    SiCPositionAnchor anchor = collection[i];
                    if (anchor != null && oldKey.IsMatchTo(anchor.KeyPattern, compareExact))
                    {
                        if (newAnchor != null)
                        {
                            collection[i] = newAnchor;
                            return;
                        }
                        else
                        {
                            collection.RemoveAt(i);
                            return;
                        }
                    }
                }
            }
            if (newAnchor != null)
            {
                if (collection == null)
                {
                    collection = GetPositionAnchors(obj);
                }
                collection.Add(newAnchor);
            }
        }

        /// <summary>
        /// Changes the key of the matching anchor in place, so its position settings are kept. This
        /// is subject to the Readonly check. With no match, a new anchor for a non-null newKey is
        /// appended.
        /// </summary>
        public static void ReplaceKey(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey, bool compareExact = true)
        {
            SiCPositionAnchorCollection collection = GetPositionAnchorsInternal(obj);

            if (oldKey != null && collection != null)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    SiCPositionAnchor anchor = collection[i];
                    if (anchor != null && oldKey.IsMatchTo(anchor.KeyPattern, compareExact))
                    {
                        collection[i].KeyPattern = newKey;
                        return;
                    }
                }
            }
            if (newKey != null)
            {
                if (collection == null)
                {
                    collection = GetPositionAnchors(obj);
                }
                collection.Add(new SiCPositionAnchor(newKey));
            }
        }

        /// <summary>
        /// The search starts at the root visual of associatedElement rather than at the element
        /// itself, so an anchor anywhere in the same tree can be found. The first match in the
        /// traversal order is returned.
        /// </summary>
        public static SiCPositionAnchor FindAnchor(SiIPositionKey key, DependencyObject associatedElement, bool compareExact)
        {
            if (associatedElement == null)
                return null;

            // wichtig: da das DependencyObject im VisualTree in einer IEnumerable liegt, muss man den RootVisual angeben!
            DependencyObject rootVisual = SiCVisualTreeTools.GetRootVisual(associatedElement);
            if (rootVisual == null)
            {
                return null;
            }

            // rekursive suche aller Anker in WPF-VisualTree
            foreach (DependencyObject dobj in SiCVisualTreeTools.GetChildrenRecursive(rootVisual))
            {
                SiCPositionAnchorCollection pac = GetPositionAnchorsInternal(dobj);
                if (pac != null)
                {
                    SiCPositionAnchor anchor = pac.FindAnchor(key, compareExact);
                    if (anchor != null)
                        return anchor;
                }
            }
            return null;
        }

        /// <summary>
        /// Both lookups compare loosely. When the old and new keys resolve to the same anchor, its
        /// position is recomputed only once.
        /// </summary>
        public static void PositionKeyChanged(DependencyObject obj, SiIPositionKey oldKey, SiIPositionKey newKey)
        {
            SiCPositionAnchor target;

            if (oldKey != null)
            {
                target = FindAnchor(oldKey, obj, false);
                if (target != null)
                {
                    target.UpdatePosition();
                }
            }
            else
                target = null;

            if (newKey != null)
            {
                SiCPositionAnchor anchor = FindAnchor(newKey, obj, false);
                if (anchor != null && anchor != target)
                {
                    anchor.UpdatePosition();
                }
            }
        }

        #endregion CRUD Collection
        #region Helpers

        /// <summary>
        /// Also forms the text of the Readonly exception thrown by CheckReadonly.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1} <- {2}", GetType().Name, SiCWpfTools.GetName(_associatedElement, true), KeyPattern);
        }

        /// <summary>
        /// The hot spot is computed in the element's own coordinates and then mapped into
        /// contextPresenter. If the element is not a Visual, the point is returned unmapped.
        /// </summary>
        public Point GetAnchorPosition(Visual contextPresenter)
        {
            Point hotSpot = GetHotSpot();
            Visual v = _associatedElement as Visual;
            if (v != null)
            {
                GeneralTransform transform = v.TransformToVisual(contextPresenter);
                return transform.Transform(hotSpot);
            }
            else
            {
                return hotSpot;
            }
        }

        private Point GetHotSpot()
        {
            Rect contentBounds = SiCWpfTools.GetContentBounds(_associatedElement);
            double x = CalcHotSpotCoordinate(contentBounds.X, contentBounds.Width, X, XPositionUnit);
            double y = CalcHotSpotCoordinate(contentBounds.Y, contentBounds.Height, Y, YPositionUnit);
            return new Point(x, y);
        }

        /// <summary>
        /// For example, Relative with pos 10, length 200 and delta NaN gives 10 + 200 × 0.5 = 110.
        /// Absolute with pos 10 and delta 15 gives 25.
        /// </summary>
        private double CalcHotSpotCoordinate(double pos, double length, double delta, SiEPositionUnit unit)
        {

            switch (unit)
            {
                case SiEPositionUnit.Relative:
                    if (Double.IsNaN(delta))
                        delta = 0.5;
                    return pos + length * delta;
                case SiEPositionUnit.Absolute:
                default:
                    if (Double.IsNaN(delta))
                        delta = 0.0;
                    return pos + delta;
            }
        }

        /// <summary>
        /// Like GetAnchorPosition, but mapped into the element's root visual. Without a root, the
        /// point stays in the element's own coordinates.
        /// </summary>
        public Point GetAnchorPositionToRoot()
        {
            Point hotSpot = GetHotSpot();
            Visual v = _associatedElement as Visual;
            if (v != null)
            {
                Visual rootVisual = SiCVisualTreeTools.GetRootVisual(_associatedElement);
                if (rootVisual != null)
                {
                    GeneralTransform transform = v.TransformToAncestor(rootVisual);
                    return transform.Transform(hotSpot);
                }
                return hotSpot;
            }
            else
            {
                return hotSpot;
            }
        }

        #endregion

        #region SiIContextAnchor Members

        /// <summary>
        /// Setting the node through the interface immediately recomputes selection, so the new node
        /// receives the current IsViewSelected. The public ContextNode property only exposes this
        /// value for reading.
        /// </summary>
        SiCContextNode SiIContextAnchor.ContextNode
        {
            get
            {
                return _contextNode;
            }
            set
            {
                _contextNode = value;
                InvalidateSelection();
            }
        }
        public SiCContextNode ContextNode
        {
            get
            {
                return ((SiIContextAnchor)this).ContextNode;
            }
        }

        private global::FenraNo.ContextFx.SiCContextNode _contextNode;

        private global::System.Windows.DependencyObject _associatedElement;

        /// <summary>
        /// An anchor without a key never matches, not even itself. Beyond passing the anchor itself
        /// or its own key instance, only an SiIPositionKey can match, and the comparison is made by
        /// the passed key against KeyPattern.
        /// </summary>
        public bool IsKeyMatches(object key, bool compareExact)
        {
            if (KeyPattern == null)
                return false;

            if (key == this)
                return true;

            if (key == KeyPattern)
                return true;

            SiIPositionKey pattern = key as SiIPositionKey;

            if (pattern != null)
            {
                return pattern.IsMatchTo(KeyPattern, compareExact);
            }
            return false;
        }

        #endregion
    }
}
