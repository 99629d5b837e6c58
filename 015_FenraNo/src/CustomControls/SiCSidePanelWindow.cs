/*
 * Lets a window float freely or dock into elements that other parts of the UI register as dock
 * areas. Any FrameworkElement becomes a dock area by setting the attached IsDockAreaDropElementFor
 * to an area name, and every instance shares one static list of weak references to those elements.
 * While the window is dragged, each location change checks every live element against the window's
 * screen bounds, sets two read-only attached flags on it that styles can react to, and raises
 * DockPreviewRequested. When the drag ends with the mouse released over an element whose name is
 * in PossibleDockAreas, DockRequested lets a handler decide whether IsDocked becomes true.
 * Dragging a docked window by its header undocks it again. A changed IsDocked switches resize
 * edges and automatic placement, and sizes are kept separately for the docked state
 * (UserDefinedSize) and the floating state (FloatingSize).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FenraNo.DragDrop;
using FenraNo.Events;
using SiEffects;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Dieser Typ stellt einen vom Benutzer unter Umständen andockbares Fenster dar.
    /// Es beinhaltet eine entsprechende Methode um das Andocken unter der Windows-Message-Pump
    /// abzuwickeln anstatt im direkten Zusammenhang mit dem Aufruf der Maus-Event-Methoden.
    /// </summary>
    public class SiCSidePanelWindow : SiCFloatingWindow, SiIDockable, SiIBasicDockInfo, SiIDragDropWindow
    {
        /// <summary>
        /// Distance that a docked window's header must be dragged with the left button held before
        /// it undocks, measured relative to the window; any length above 1 counts, e.g. a drag
        /// vector (1, 1) has length about 1.41 and undocks.
        /// </summary>
        private const double _mouseDragDistanceForUndock = 1;

        /// <summary>
        /// Mouse position within the window, taken when the left button goes down on the header but
        /// not on a button; reset to null by the first move without the left button pressed. While
        /// it is null, no undock by dragging can start.
        /// </summary>
        private Point? _initialMouseLocation;
        /// <summary>
        /// Set while a new FloatingLocation is pushed into the window, so that OnLocationChanged
        /// does not write the same position back into FloatingLocation.
        /// </summary>
        private bool _ignoreLocationChanged;
        /// <summary>
        /// Set by a user resize of a docked window, so that the next real render-size change does
        /// not raise DockableSizeChanged; that change resets it.
        /// </summary>
        private bool _ignoreSizeChanged;
        /// <summary>
        /// True from the moment a header drag undocks the window until OnDragMoveEnded; while it is
        /// set, neither IsDocked turning false nor RemeasureChildTrigger queues a size update.
        /// </summary>
        private bool _isUndocking;
        private Canvas _adornerLayer;
        /// <summary>
        /// Static, so every side panel window shares it. Weak references let registered elements be
        /// collected without unregistering; dead entries are skipped on every pass but never
        /// removed from the list.
        /// </summary>
        private static List<WeakReference<FrameworkElement>> _dockAreaDropElements = new List<WeakReference<FrameworkElement>>();

        #region Code for Custom OnScreenPositioning aka DockableWindow-Behavior

        /// <summary>
        /// Gibt den <see cref="AdornerLayer" /> innerhalb dieser <c>SidePanelwindow</c> an (wird im Template definiert)
        /// </summary>
        public Canvas AdornerLayer
        {
            get
            {
                // FindName is called on Template, so the template must be set before the first
                // access; the result is cached after that.
                if (_adornerLayer == null)
                {
                    _adornerLayer = (Canvas)Template.FindName("adornerLayer", this);
                }
                if (_adornerLayer == null)
                {
                    // A missing part throws instead of returning null, so callers can use the
                    // canvas without a null check.
                    throw new ApplicationException(@"Canvas-Object instance 'adornerLayer' not found !");
                }
                return _adornerLayer;
            }
        }

        /// <summary>Identifizierter für die <see cref="IsDocked" />-Eigenschaft.</summary>
        public static readonly DependencyProperty IsDockedProperty = DependencyProperty.Register(
            "IsDocked",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(false, IsDockedPropertyChanged));

        /// <summary>Ruft einen Wert ab, der angibt, ob dieses <c>SidePanelwindow</c> gedockt ist oder nicht.
        /// </summary>
        /// <remarks>Bezug <see cref="P:System.Windows.DependencyProperty" />: <see cref="T:bool" /></remarks>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Gibt an, ob dieses <c>SidePanelwindow</c> gedockt ist oder nicht.")]
        public bool IsDocked
        {
            get { return (bool)GetValue(IsDockedProperty); }
            set { SetValue(IsDockedProperty, value); }
        }

        /// <summary>
        /// Docking turns automatic on-screen placement off, disables left and right resizing (top
        /// and bottom keep their values) and queues a size update. Undocking clears DockedOffset,
        /// enables all four edges and queues the update unless a header drag caused it, in which
        /// case OnDragMoveEnded queues it. DockedChanged is raised last in both cases, once these
        /// values are in place.
        /// </summary>
        private static void IsDockedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSidePanelWindow sidePanelWin = sender as SiCSidePanelWindow;
            if (sidePanelWin != null)
            {
                if (args.NewValue != null)
                {
                    bool newValue = (bool)args.NewValue;
                    // Automatic placement is always the inverse of the new docked state, e.g.
                    // docked true gives placement false.
                    sidePanelWin.SetCurrentValue(IsAutomaticOnScreenPlacementEnabledProperty, !newValue);
                    if (newValue == true)
                    {
                        // SetCurrentValue changes the effective value without replacing a binding
                        // or local value on these properties, unlike SetValue.
                        sidePanelWin.SetCurrentValue(IsLeftResizingEnabledProperty, false);
                        sidePanelWin.SetCurrentValue(IsRightResizingEnabledProperty, false);
                        sidePanelWin.EnqueueLowPriorityUpdateSize();
                    }
                    else
                    {
                        // Clearing the offset also raises DockOffsetChanged through that
                        // property's callback.
                        sidePanelWin.SetCurrentValue(DockedOffsetProperty, null);
                        sidePanelWin.SetCurrentValue(IsTopResizingEnabledProperty, true);
                        sidePanelWin.SetCurrentValue(IsBottomResizingEnabledProperty, true);
                        sidePanelWin.SetCurrentValue(IsLeftResizingEnabledProperty, true);
                        sidePanelWin.SetCurrentValue(IsRightResizingEnabledProperty, true);
                        if (!sidePanelWin._isUndocking)
                        {
                            sidePanelWin.EnqueueLowPriorityUpdateSize();
                        }
                    }
                    sidePanelWin.OnDockedChanged();
                }
            }
        }

        /// <summary>Identifizierter für die <see cref="CanDock" />-Eigenschaft.</summary>
        public static readonly DependencyProperty CanDockProperty = DependencyProperty.Register(
            "CanDock",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Ruft einen Wert ab der angibt, ob dieses <c>SidePanelwindow</c> andocken kann, oder nicht
        /// </summary>
        /// <remarks>Bezug <see cref="P:System.Windows.DependencyProperty" />: <see cref="T:bool" /></remarks> 
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Bestimmt, ob das SidePanelWindow andocken kann.")]
        public bool CanDock
        {
            get { return (bool)GetValue(CanDockProperty); }
            set { SetValue(CanDockProperty, value); }
        }

        /// <summary>Identifizierter für die <see cref="FloatingLocation" />-Eigenschaft.</summary>
        public static readonly DependencyProperty FloatingLocationProperty = DependencyProperty.Register(
            "FloatingLocation",
            typeof(Point?),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FloatingLocationPropertyChanged)));

        /// <summary>
        /// Ruft die letztbekannte Position auf Screen-Ebene ab, an welcher die am <see cref="SiCSidePanelWindow"/> vorgenommenen Änderungen
        /// beibehalten werden sollen. Wird z.B. zum initialen Positionieren von floatenden SidePanels benutzt.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Die Position des Fensters")]
        public Point? FloatingLocation
        {
            get { return (Point?)GetValue(FloatingLocationProperty); }
            set { SetValue(FloatingLocationProperty, value); }
        }

        /// <summary>
        /// Moves the window only for a non-null new position; null leaves the window where it is.
        /// The flag is set around SetLocation, so OnLocationChanged still updates the drop elements
        /// but does not write Left and Top back into FloatingLocation.
        /// </summary>
        private static void FloatingLocationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSidePanelWindow win = sender as SiCSidePanelWindow;

            if (win != null)
            {
                if (args.NewValue != null)
                {
                    Point? newValue = args.NewValue as Point?;
                    if (newValue != null && newValue.HasValue)
                    {
                        win._ignoreLocationChanged = true;
                        if (newValue != null && newValue.HasValue)
                        {
                            win.SetLocation(newValue.Value);
                        }
                        win._ignoreLocationChanged = false;
                    }
                }
            }
        }

        /// <summary>Identifizierter für die <see cref="DockedOffset" />-Eigenschaft.</summary>        
        public static readonly DependencyProperty DockedOffsetProperty = DependencyProperty.Register(
            "DockedOffset",
            typeof(double?),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DockedOffsetPropertyChanged)));

        /// <summary>
        /// Ruft einen Offset-Wert ab, mit dem erreicht werden soll, die <c>SidePanelWindow</c> in vertikaler Richtung, innerhalb ihrer Dock-Area und mit einem Wertebereich von 0.0 .. 1.0, 
        /// mit dem Offset nach oben hin in das DockPanel bzw. unten um 1 Minus Offset heraus zu schieben.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Gibt mit einem Wert zwischen 0 und 1 an, an welcher Stelle/Höhe im DockPanel das SidePanel gedockt ist.")]
        public double? DockedOffset
        {
            get { return (double?)GetValue(DockedOffsetProperty); }
            set { SetValue(DockedOffsetProperty, value); }
        }

        /// <summary>
        /// Only notifies DockOffsetChanged listeners; the offset is not applied to the window here
        /// and the event carries no value, so handlers read DockedOffset themselves. A change to
        /// null also raises it, e.g. when undocking clears the offset.
        /// </summary>
        private static void DockedOffsetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSidePanelWindow sidePanelWin = sender as SiCSidePanelWindow;

            if (sidePanelWin != null)
            {
                double? newValue = args.NewValue as double?;

                if (sidePanelWin.DockOffsetChanged != null)
                {
                    sidePanelWin.DockOffsetChanged(sidePanelWin, EventArgs.Empty);
                }
            }
        }

        /// <summary>Identifizierter für die <see cref="UserDefinedSize" />-Eigenschaft.</summary>
        public static readonly DependencyProperty UserDefinedSizeProperty = DependencyProperty.Register(
            "UserDefinedSize",
            typeof(Size?),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(UserDefinedSizePropertyChanged)));

        /// <summary>
        /// Ruft die gemessene Größe des <see cref="SiCSidePanelWindow" /> ab.
        /// </summary>
        /// <value>Die benutzerdefinierte Größe, sofern definiert oder <c>Null</c> zur Nutzung der vorgegebenen Breite bzw. Höhe. <c>Size.Empty</c> deutet auf nicht sichtbare, oder Fenster mit Höhe und Breite 0 hin.</value>
        /// <remarks>Update mit <c>NULL</c> ist auch möglich</remarks>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Gibt die vom Benutzer für das Fenster eingestellte Größe an.")]
        public Size? UserDefinedSize
        {
            get { return (Size?)GetValue(UserDefinedSizeProperty); }
            set { SetValue(UserDefinedSizeProperty, value); }
        }

        /// <summary>
        /// A non-null size is applied at once through SetSize, e.g. Size(300, 200) sets Width 300
        /// and Height 200 unless they already equal the actual size. Size.Empty has infinite width
        /// and height, so SetSize ignores both and the window keeps its size. A null value on a
        /// docked window queues a size recalculation instead; on a floating window null does
        /// nothing here.
        /// </summary>
        private static void UserDefinedSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSidePanelWindow sidePanelWin = sender as SiCSidePanelWindow;

            if (sidePanelWin != null)
            {
                Size? newValue = args.NewValue as Size?;
                if (newValue.HasValue)
                {
                    sidePanelWin.SetSize(newValue.Value);
                }
                else if (sidePanelWin.IsDocked)
                {
                    sidePanelWin.UpdateSize();
                }
            }
        }

        /// <summary>
        /// Area names this window may dock into, separated by commas, semicolons or spaces; null or
        /// blank means no area matches. No change callback, because the names are read again at
        /// each match.
        /// </summary>
        public static readonly DependencyProperty PossibleDockAreasProperty = DependencyProperty.Register(
            "PossibleDockAreas",
            typeof(string),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public string PossibleDockAreas
        {
            get { return (string)GetValue(PossibleDockAreasProperty); }
            set { SetValue(PossibleDockAreasProperty, value); }
        }

        /// <summary>Identifizierter für die <see cref="IsDockAreaDropElementFor" />-Eigenschaft.</summary>
        public static readonly DependencyProperty IsDockAreaDropElementForProperty = DependencyProperty.RegisterAttached(
            "IsDockAreaDropElementFor",
            typeof(string), typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata((object)null, new PropertyChangedCallback(IsDockAreaDropElementForPropertyChanged)));

        /// <summary>
        /// Attached to any element: a non-blank name registers the element as a dock area, and a
        /// window matches it when that exact name is one of the window's PossibleDockAreas entries.
        /// </summary>
        public static string GetIsDockAreaDropElementFor(DependencyObject obj)
        {
            return (string)obj.GetValue(IsDockAreaDropElementForProperty);
        }

        public static void SetIsDockAreaDropElementFor(DependencyObject obj, string value)
        {
            obj.SetValue(IsDockAreaDropElementForProperty, value);
        }

        /// <summary>
        /// Only FrameworkElements are tracked. A non-blank value adds the element once, and a blank
        /// or null value removes its reference again. Renaming an area, e.g. from "Left" to
        /// "Right", keeps the single existing entry, because the name is read at match time and not
        /// stored in the list.
        /// </summary>
        private static void IsDockAreaDropElementForPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;

            if (frameworkElement != null && (args.NewValue is string || args.NewValue == null))
            {
                if (!String.IsNullOrWhiteSpace((string)args.NewValue))
                {
                    // Duplicates are found by comparing live targets, so an element is added at
                    // most once while it is alive.
                    if (!_dockAreaDropElements.Any(r => { FrameworkElement t; return r.TryGetTarget(out t) && t == frameworkElement; }))
                    {
                        _dockAreaDropElements.Add(new WeakReference<FrameworkElement>(frameworkElement));
                    }
                }
                else
                {
                    // Finds the first entry whose live target is this element; if none is found,
                    // refToRemove stays null and Remove finds no entry, because the list never
                    // holds null.
                    WeakReference<FrameworkElement> refToRemove = null;
                    foreach (WeakReference<FrameworkElement> refDropElement in _dockAreaDropElements)
                    {
                        FrameworkElement refDropFrameworkElement;
                        if (refDropElement.TryGetTarget(out refDropFrameworkElement))
                        {
                            if (refDropFrameworkElement == frameworkElement)
                            {
                                refToRemove = refDropElement;
                                break;
                            }
                        }
                    }
                    _dockAreaDropElements.Remove(refToRemove);
                }
            }
        }

        /// <summary>
        /// Read-only attached flag that is true on a drop element while a dragged window overlaps
        /// it and lists its area name. The key stays private, so only this class can set it.
        /// </summary>
        private static readonly DependencyPropertyKey IsDockableSidePanelWindowOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsDockableSidePanelWindowOver",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new PropertyMetadata(false));

        /// <summary>Identifizierter für die <see cref="IsDockableSidePanelWindowOver" />-Eigenschaft.</summary>
        public static readonly DependencyProperty IsDockableSidePanelWindowOverProperty = IsDockableSidePanelWindowOverPropertyKey.DependencyProperty;

        public static bool GetIsDockableSidePanelWindowOver(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDockableSidePanelWindowOverProperty);
        }

        /// <summary>
        /// A read-only attached property can only be written through its key, which is why this
        /// setter is private.
        /// </summary>
        private static void SetIsDockableSidePanelWindowOver(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDockableSidePanelWindowOverPropertyKey, value);
        }

        /// <summary>
        /// Counterpart flag, true while an overlapping dragged window does not list the element's
        /// area name; both flags are false when no dragged window is over the element.
        /// </summary>
        private static readonly DependencyPropertyKey _IsNonDockableSidePanelWindowOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsNonDockableSidePanelWindowOver",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new PropertyMetadata(false));

        /// <summary>Identifizierter für die <see cref="IsNonDockableSidePanelWindowOver" />-Eigenschaft.</summary>
        public static readonly DependencyProperty IsNonDockableSidePanelWindowOverProperty = _IsNonDockableSidePanelWindowOverPropertyKey.DependencyProperty;

        public static bool GetIsNonDockableSidePanelWindowOver(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNonDockableSidePanelWindowOverProperty);
        }

        private static void SetIsNonDockableSidePanelWindowOver(DependencyObject obj, bool value)
        {
            obj.SetValue(_IsNonDockableSidePanelWindowOverPropertyKey, value);
        }

        /// <summary>Identifizierter für die <see cref="RemeasureChildTrigger" />-Eigenschaft.</summary>        
        public static readonly DependencyProperty RemeasureChildTriggerProperty = DependencyProperty.Register(
            "RemeasureChildTrigger",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(RemeasureChildTriggerCoerceValue)));

        /// <summary>
        /// <see cref="DependencyProperty"/> um für den direkten Inhalt des <see cref="SiCSidePanelWindow"/> nochmals eine Messung über <see cref="FrameworkElement.Measure"/> durchzuführen.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"Bei jeder Änderung an dieser Property wird für den Inhalt erneut ein Measure() aufgerufen.")]
        public bool RemeasureChildTrigger
        {
            get { return (bool)GetValue(RemeasureChildTriggerProperty); }
            set { SetValue(RemeasureChildTriggerProperty, value); }
        }

        /// <summary>
        /// Returns the base value unchanged; the callback only serves as a hook to queue a size
        /// update each time WPF coerces the property, except while a header drag is undocking the
        /// window.
        /// </summary>
        private static object RemeasureChildTriggerCoerceValue(DependencyObject sender, object baseValue)
        {
            SiCSidePanelWindow sidePanelWin = sender as SiCSidePanelWindow;
            if (sidePanelWin != null)
            {
                if (!sidePanelWin._isUndocking)
                {
                    sidePanelWin.EnqueueLowPriorityUpdateSize();
                }
            }
            return baseValue;
        }


        /// <summary>
        /// <see cref="DependencyProperty"/> um für die Initiale sortierung einen Wert setzen zu können.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(@"SortIndex für initiale Sortierung der Fenster im Dock")]
        public UInt32 SortIndex
        {
            get { return (UInt32)GetValue(SortIndexProperty); }
            set { SetValue(SortIndexProperty, value); }
        }

        /// <summary>Identifizierter für die <see cref="SortIndex" />-Eigenschaft.</summary>        
        public static readonly DependencyProperty SortIndexProperty = DependencyProperty.Register(
            "SortIndex",
            typeof(UInt32),
            typeof(SiCSidePanelWindow),
            new FrameworkPropertyMetadata((UInt32)0));

        /// <summary>
        /// Identifizierter für die <see cref="IsSidePanelWindowFocused"/> Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsSidePanelWindowFocusedProperty = DependencyProperty.Register(
            "IsSidePanelWindowFocused",
            typeof(bool),
            typeof(SiCSidePanelWindow),
            new PropertyMetadata(false));

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob das <c>SidePanelWindow</c> fokussiert ist.
        /// </summary>
        public Boolean IsSidePanelWindowFocused
        {
            get { return (bool)GetValue(IsSidePanelWindowFocusedProperty); }
            set { SetValue(IsSidePanelWindowFocusedProperty, value); }
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich beim Verschieben des SidePanelWindows die Maus über einem möglichen Dock-Bereich befindet.
        /// </summary>
        /// <remarks>Damit kann bei der Applikation signalisiert werden, ob das Fenster andockbar ist.</remarks>
        public event EventHandler<SiCEventArgs<bool>> DockRequested;

        /// <summary>
        /// Does nothing unless CanDock is set, and raises the event only for a floating window or
        /// when forced (from Loaded). Handlers get true as the proposed value and may set Data to
        /// false to refuse; IsDocked then takes whatever Data holds. With no subscriber, IsDocked
        /// stays as it is, so the window never docks by itself.
        /// </summary>
        private void OnDockRequested(bool forceEvent = false)
        {
            if (CanDock)
            {
                if (DockRequested != null && (!IsDocked || forceEvent))
                {
                    SiCEventArgs<bool> args = new SiCEventArgs<bool>(true);
                    DockRequested(this, args);
                    IsDocked = args.Data;
                }
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich beim Verschieben des SidePanelWindows die Drop-Vorschau innerhalb eines Mit CanDockProperty andockbaren SidePanelWindows befindet.
        /// </summary>
        public event EventHandler<bool> DockPreviewRequested;

        /// <summary>
        /// Raised only for a floating window that can dock and is moving. UpdateDropElements calls
        /// this on every location change, so handlers may receive the same value many times in a
        /// row.
        /// </summary>
        private void OnDockPreviewRequested(bool isPreviewActive)
        {
            if (CanDock)
            {
                if (DockPreviewRequested != null && !IsDocked && IsMoving == true)
                {
                    DockPreviewRequested(this, isPreviewActive);
                }
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn sich der Docked-Zustand des Fensters ändert. (z.B. andocken / freifahren)
        /// </summary>
        /// <remarks>Kann benutzt werden, um in allgemeinerer Form auf den Dock/Float-Zustand eines SidePanelWindows reagieren zu können.</remarks>
        public event EventHandler DockedChanged;
        /// <summary>
        /// The event arguments are null, so handlers must not read them.
        /// </summary>
        private void OnDockedChanged()
        {
            if (DockedChanged != null)
            {
                DockedChanged(this, null);
            }
        }


        /// <summary>
        /// Wird ausgelöst, wenn der Dock Offset (vertikale Vergrößerung durch den Ziehpunkt oben/unten) geändert wird
        /// </summary>
        ///  <remarks>Kann benutzt werden, um in allgemeinerer Form auf die Änderungen des DockOffsets eines SidePanelWindows reagieren zu können.</remarks>
        public event EventHandler DockOffsetChanged;

        /// <summary>
        /// Wird ausgelöst, wenn die dockbare Größe sich ändert (z.B. wegen Resize und sich damit verändernder ActualSie)
        /// </summary>
        public event EventHandler DockableSizeChanged;
        protected virtual void OnDockableSizeChanged()
        {
            if (DockableSizeChanged != null)
            {
                DockableSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn die berechnete DesiredSize sich ändert 
        /// </summary>
        public event EventHandler DockableDesiredSizeChanged;
        /// <summary>
        /// Raised through UpdateMaxChildDesiredSize only when the cached maximum child desired size
        /// really changed.
        /// </summary>
        protected virtual void OnDockableDesiredSizeChanged()
        {
            if (DockableDesiredSizeChanged != null)
            {
                DockableDesiredSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised for a user resize of a docked window; handlers may replace Data to change the
        /// bounds that the resize ends with.
        /// </summary>
        public event EventHandler<SiCEventArgs<Rect>> UserDefinedSizeChanged;
        /// <summary>
        /// Returns newBounds unchanged when there is no subscriber. All handlers share one args
        /// object, so each sees Data as the previous handler left it, and the last value wins.
        /// </summary>
        private Rect OnUserDefinedSizeChanged(Rect newBounds)
        {
            Rect newSize = newBounds;
            if (UserDefinedSizeChanged != null)
            {
                SiCEventArgs<Rect> args = new SiCEventArgs<Rect>(newBounds);
                UserDefinedSizeChanged(this, args);
                newSize = args.Data;
            }
            return newSize;
        }
        #endregion

        static SiCSidePanelWindow()
        {
            // Makes WPF look up the default style keyed by this type instead of the base window's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSidePanelWindow), new FrameworkPropertyMetadata(typeof(SiCSidePanelWindow)));
        }

        /// <summary>
        /// Loaded asks again for docking when the window starts out docked; the handler added with
        /// AddHandler receives RequestFocus events routed from any element inside the window.
        /// </summary>
        public SiCSidePanelWindow()
        {
            this.Loaded += new RoutedEventHandler(SiCSidePanelWindow_Loaded);
            this.AddHandler(SiCRoutedEventBase.RequestFocusEvent, new RoutedEventHandler(SiCSidePanelService_FocusRequest));
        }

        #region Methoden
        /// <summary>
        /// Ändert die Größe des <c>SidePanelWindow</c> auf die angegebenen Werte.
        /// </summary>
        /// <param name="width"><c>null</c> behält die aktuelle Breite bei</param>
        /// <param name="height"><c>null</c> behält die aktuelle Höhe bei</param>
        public void SetSize(double? width, double? height)
        {
            // Sizing is switched to manual before anything else, even when both arguments turn out
            // null or are skipped, so SizeToContent cannot override the explicit values.
            this.SizeToContent = SizeToContent.Manual;

            if (height.HasValue)
            {
                // Values equal to the actual size, infinite or NaN are ignored; e.g. SetSize(null,
                // 400) with ActualHeight 300 sets Height to 400 and keeps Width.
                if (!height.Value.Equals(ActualHeight)
                    && !(double.IsInfinity(height.Value)
                    || double.IsNaN(height.Value)))
                {
                    this.Height = height.Value;
                }
            }
            if (width.HasValue)
            {
                if (!width.Value.Equals(ActualWidth)
                    && !(double.IsInfinity(width.Value)
                    || double.IsNaN(width.Value)))
                {
                    this.Width = width.Value;
                }
            }
        }

        public void SetSize(Size s)
        {
            this.SetSize(s.Width, s.Height);
        }

        /// <summary>
        /// Ändert die Position des <see cref="SiCFloatingWindow"/> auf die angegebenen Wert.
        /// </summary>
        /// <param name="x"><c>null</c> behält die aktuelle x-Koordinate bei</param>
        /// <param name="y"><c>null</c> behält die aktuelle y-Koordinate bei</param>
        public void SetLocation(double? x, double? y)
        {
            // Same rule as for sizes, but compared with Left and Top, not with actual values; e.g.
            // SetLocation(50, null) moves only horizontally.
            if (x.HasValue &&
                !(double.IsInfinity(x.Value) || double.IsNaN(x.Value)) &&
                !x.Equals(Left))
            {
                this.Left = x.Value;
            }

            if (y.HasValue &&
                !(double.IsInfinity(y.Value) || double.IsNaN(y.Value)) &&
                !y.Equals(Top))
            {
                this.Top = y.Value;
            }
        }

        public void SetLocation(Point p)
        {
            this.SetLocation(p.X, p.Y);
        }
        /// <summary>
        /// Ändert die Position und Größe des <see cref="SiCFloatingWindow"/> auf die angegebenen Wert.
        /// </summary>
        /// <param name="r">Der neue Bereich.</param>
        public void SetBounds(Rect r)
        {
            // Position is set before size, so a size change is made after the window has already
            // moved.
            this.SetLocation(r.Location.X, r.Location.Y);
            this.SetSize(r.Size.Width, r.Size.Height);
        }

        public Rect GetBounds()
        {
            return this.Bounds;
        }

        /// <summary>
        /// Allows External to Issue a UpdateSize() on this <see cref="SiCFloatingWindow"/>-Control instance
        /// </summary>
        public void UpdateSize()
        {
            // Public entry that only queues the update; the size never changes synchronously here.
            EnqueueLowPriorityUpdateSize();
        }

        /// <summary>
        /// Recomputes the cached maximum child desired size when it is empty or has a zero width or
        /// height, and otherwise returns the cached value; a recompute that changes it raises
        /// DockableDesiredSizeChanged through the override below.
        /// </summary>
        public Size GetDesiredSize()
        {
            if (_childDesiredMaxSize.IsEmpty || _childDesiredMaxSize.Width.Equals(0) || _childDesiredMaxSize.Height.Equals(0))
            {
                UpdateMaxChildDesiredSize();
            }
            return _childDesiredMaxSize;
        }

        public void SetVisibility(Visibility newVisibility)
        {
            if (!newVisibility.Equals(this.Visibility))
            {
                this.Visibility = newVisibility;
            }
        }
        #endregion

        #region Interne Methoden


        /// <summary>
        /// The base result is not used; a docked window returns false and a floating one returns
        /// true.
        /// </summary>
        protected override bool OnDragMoveBegin()
        {
            base.OnDragMoveBegin();
            return !IsDocked;
        }

        /// <summary>
        /// Docking is tried first, while _isUndocking still holds its drag value; the size update
        /// is queued last, so the final docked or floating state decides the size.
        /// </summary>
        protected override void OnDragMoveEnded()
        {
            this.DockIfPossible();
            if (this._isUndocking)
            {
                this._isUndocking = false;
            }
            base.OnDragMoveEnded();
            EnqueueLowPriorityUpdateSize();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Only a press on the header records a start point; a press on a header button, or on
            // a part templated inside one, does not, so clicking such buttons can never undock the
            // window.
            if (IsMouseOverHeader)
            {
                FrameworkElement frameworkElem = e.OriginalSource as FrameworkElement;

                // do not handle that if mouse clicked button on header
                if (
                    frameworkElem != null &&
                    !(frameworkElem.TemplatedParent is Button) &&
                    !(frameworkElem is Button))
                {
                    _initialMouseLocation = Mouse.GetPosition(this);
                }
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Example: a start at (10, 10) and the mouse now at (10, 12) give length 2, which is
            // above 1, so the window undocks. Setting IsDocked false runs its change callback
            // while _isUndocking is already true.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsDocked && _initialMouseLocation.HasValue)
                {
                    Vector mouseDragVector = Point.Subtract(e.GetPosition(this), _initialMouseLocation.Value);
                    if (mouseDragVector.Length > _mouseDragDistanceForUndock)
                    {
                        this._isUndocking = true;
                        this.SetCurrentValue(IsDockedProperty, false);
                    }
                }
            }
            else
            {
                _initialMouseLocation = null;
            }
        }

        /// <summary>
        /// For a docked window the following render-size change is skipped for DockableSizeChanged;
        /// handlers receive the unprocessed newBounds, and their result becomes UserDefinedSize,
        /// whose callback applies it with SetSize and which is also returned. A floating window
        /// stores the requested size in FloatingSize and returns the base result.
        /// </summary>
        protected override Rect OnUserResize(Rect newBounds)
        {
            Rect newSize = base.OnUserResize(newBounds);

            if (this.IsDocked)
            {
                _ignoreSizeChanged = true;
                newSize = OnUserDefinedSizeChanged(newBounds);

                this.SetCurrentValue(UserDefinedSizeProperty, newSize.Size);
            }
            else
            {
                this.SetCurrentValue(FloatingSizeProperty, newBounds.Size);
            }
            return newSize;
        }

        /// <summary>
        /// Clears only the stored size of the current state and then queues an update; for a docked
        /// window, clearing UserDefinedSize queues one through its callback as well.
        /// </summary>
        protected override void OnUserSizeReset()
        {
            base.OnUserSizeReset();
            if (this.IsDocked)
            {
                this.SetCurrentValue(UserDefinedSizeProperty, null);
            }
            else
            {
                this.SetCurrentValue(FloatingSizeProperty, null);
            }
            UpdateSize();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Only real size changes count, and the flag swallows exactly one of them after a
            // docked user resize.
            if (!sizeInfo.NewSize.Equals(sizeInfo.PreviousSize))
            {
                if (!this._ignoreSizeChanged)
                {
                    OnDockableSizeChanged();
                }
                else
                {
                    _ignoreSizeChanged = false;
                }
            }
        }

        /// <summary>
        /// FloatingLocation follows every unflagged move, whether docked or not. Drop-element flags
        /// and the dock preview are refreshed on every location change, programmatic ones included.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            if (!this._ignoreLocationChanged)
            {
                this.SetCurrentValue(FloatingLocationProperty, new Point(this.Left, this.Top));
            }
            this.UpdateDropElements();
        }

        /// <summary>
        /// Docked windows ignore changes in touch keyboard visibility; only floating windows pass
        /// them to the base handling.
        /// </summary>
        protected override void OnIsTouchKeyboardVisibleChanged(object sender, EventArgs e)
        {
            if (!IsDocked)
            {
                base.OnIsTouchKeyboardVisibleChanged(sender, e);
            }
        }

        /// <summary>
        /// Needs an owner. A docked window always counts as over its owner; a floating one only
        /// when its whole bounds lie inside the owner's bounds.
        /// </summary>
        protected override void UpdateIsOverOwnerWindow()
        {
            if (this.Owner != null)
            {
                SiCFloatingWindow.SetIsOverOwnerWindow(this, this.IsDocked || (SiCWindowService.GetBounds(this.Owner).Contains(this.GetBounds())));
            }
        }

        /// <summary>
        /// The old value is kept as a copy before the base recomputes the cache, so the event fires
        /// only when the size differs.
        /// </summary>
        protected override void UpdateMaxChildDesiredSize()
        {
            // MaxDesiredSize aufbewahren
            var oldDesiredSize = new Size?(this._childDesiredMaxSize);

            // Aktualisieren
            base.UpdateMaxChildDesiredSize();

            // Falls sich diese geändert hat, Event auslösen.
            if (!oldDesiredSize.Equals(this._childDesiredMaxSize))
            {
                OnDockableDesiredSizeChanged();
            }
        }

        /// <summary>
        /// Does nothing without a DataContext or during a drag move. Docked with a user size
        /// switches to manual sizing and raises DockableSizeChanged, because the size itself was
        /// already applied through UserDefinedSize. Floating with a stored size applies it.
        /// Floating without one sizes to content, unless auto-sizing is suspended, and then calls
        /// ResizeToContent. Docked without a user size only recomputes the maximum desired size.
        /// </summary>
        protected override void UpdateSize(bool isAfterIdle)
        {
            if (this.DataContext != null && !IsInDragMove)
            {
                // First check whether there is a UserDefinedSize ("DockableWindow")
                if (IsDocked && UserDefinedSize.HasValue)
                {
                    SizeToContent = SizeToContent.Manual;

                    OnDockableSizeChanged();
                }
                else if (!IsDocked && FloatingSize.HasValue)
                {
                    SizeToContent = SizeToContent.Manual;

                    this.SetSize(FloatingSize.Value);
                }
                else if (!IsDocked)
                {
                    if (!_suspendAutoSizing)
                    {
                        this.SizeToContent = SizeToContent.WidthAndHeight;
                    }
                    this.ResizeToContent();
                }
                else
                {
                    UpdateMaxChildDesiredSize();
                }
            }
            // The queued flag is cleared whether or not any branch above ran.
            if (isAfterIdle)
            {
                _isUpdateSizeQueued = false;
            }
        }

        /// <summary>
        /// Lazily yields each live registered element whose screen rectangle overlaps this window;
        /// the list is walked only when the caller enumerates.
        /// </summary>
        private IEnumerable<FrameworkElement> GetDropElementsUnderThisWindow()
        {
            foreach(WeakReference<FrameworkElement> weakRef in _dockAreaDropElements)
            {
                FrameworkElement element;
                if (weakRef.TryGetTarget(out element))
                {
                    if (IsElementUnderThisWindow(element))
                    {
                        yield return element;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the window lists at least one area and the element's name is among them.
        /// The comparison is exact and case-sensitive, e.g. "Left;Right" matches "Right" but not
        /// "right".
        /// </summary>
        private bool IsMatchingDropElement(FrameworkElement dropElement)
        {
            bool result = false;

            var possibleDockAreaValues = this.GetPossibleDockAreas();

            if (possibleDockAreaValues != null && possibleDockAreaValues.Any())
            {
                var dropDockArea = GetIsDockAreaDropElementFor(dropElement);

                if (possibleDockAreaValues.Contains(dropDockArea))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an empty sequence for null or blank input. Example: "Left, Right" is split at
        /// the comma and the space, and the empty entry between them is dropped, giving "Left" and
        /// "Right".
        /// </summary>
        private IEnumerable<string> GetPossibleDockAreas()
        {
            IEnumerable<string> result = new List<string>();
            if (!String.IsNullOrWhiteSpace(PossibleDockAreas))
            {
                result = PossibleDockAreas.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return result;
        }

        /// <summary>
        /// For each live element overlapped during a drag, exactly one of the two flags is true,
        /// depending on whether the area matches; every other element gets both flags false. The
        /// preview is true when at least one overlapped element matches.
        /// </summary>
        private void UpdateDropElements()
        {
            bool dockPreviewRequested = false;
            
            foreach (WeakReference<FrameworkElement> dropElementRef in _dockAreaDropElements)
            {
                FrameworkElement element;

                if (dropElementRef.TryGetTarget(out element))
                {
                    // Checking IsInDragMove as well clears both flags once the drag has ended,
                    // even if the window still overlaps the element.
                    if (IsElementUnderThisWindow(element) && IsInDragMove)
                    {
                        bool matchingOver = this.IsMatchingDropElement(element);

                        SetIsDockableSidePanelWindowOver(element, matchingOver);
                        SetIsNonDockableSidePanelWindowOver(element, !matchingOver);

                        if (!dockPreviewRequested & matchingOver)
                        {
                            dockPreviewRequested = matchingOver;
                        }
                    }
                    else
                    {
                        SetIsDockableSidePanelWindowOver(element, false);
                        SetIsNonDockableSidePanelWindowOver(element, false);
                    }
                }
            }
            OnDockPreviewRequested(dockPreviewRequested);
        }


        /// <summary>
        /// The element's top-left corner in screen pixels is divided by the system DPI factors
        /// before it is compared with Bounds; e.g. a factor of 1.5 turns (300, 150) into (200,
        /// 100). The size uses ActualWidth and ActualHeight. An element without a presentation
        /// source, which PointToScreen needs, never counts, and neither does any element while the
        /// window has zero width or height.
        /// </summary>
        private bool IsElementUnderThisWindow(FrameworkElement element)
        {
            bool result = false;

            PresentationSource psource = PresentationSource.FromVisual(element);

            if (psource != null)
            {
                // get the position of the upper left of the desired docking area relative to the screen
                Point posDropArea = element.PointToScreen(new Point(0, 0));

                posDropArea.X = posDropArea.X / SiCEffectsHelper.SystemDpiFactors.X;
                posDropArea.Y = posDropArea.Y / SiCEffectsHelper.SystemDpiFactors.Y;
                Size sizeDropArea = new Size(element.ActualWidth, element.ActualHeight);

                Rect dropAreaRect = new Rect(posDropArea, sizeDropArea);
                Rect controlRect = this.Bounds;

                result = controlRect.Width > 0 && controlRect.Height > 0 && dropAreaRect.IntersectsWith(controlRect);
            }
            return result;
        }

        /// <summary>
        /// Acts only after the left button is released. Each overlapped matching element asks for
        /// docking and clears its dockable flag; each non-matching one clears its non-dockable
        /// flag. The request carries no element, so the DockRequested handler has to pick the
        /// target itself, and after a successful dock, later requests in the loop do nothing
        /// because the window is already docked.
        /// </summary>
        private void DockIfPossible()
        {
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                // Find a matching dock element that is covered by this SidePanelWindow
                IEnumerable<FrameworkElement> dockeableElements = this.GetDropElementsUnderThisWindow();

                if (dockeableElements != null)
                {
                    foreach (FrameworkElement dropElement in dockeableElements)
                    {
                        if (this.IsMatchingDropElement(dropElement))
                        {
                            OnDockRequested();
                            SetIsDockableSidePanelWindowOver(dropElement, false);
                        }
                        else
                        {
                            SetIsNonDockableSidePanelWindowOver(dropElement, false);
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A window that is already docked when it loads, e.g. from XAML, asks again with the event
        /// forced, so the handler can place it or refuse, which sets IsDocked back to false.
        /// </summary>
        private void SiCSidePanelWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsDocked)
            {
                OnDockRequested(true);
            }
        }


        /// <summary>
        /// Sobald eine Ziel-UI-Komponente an diesem SidePanelWindow den RequestFocus-Event abfeuert, wird in diesem Eventhandler das auslösende Element per Focus() fokussiert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SiCSidePanelService_FocusRequest(object sender, RoutedEventArgs e)
        {
            var originalSourceControl = e.OriginalSource as FrameworkElement;
            FrameworkElement parentControl = originalSourceControl;
            if (originalSourceControl != null && parentControl != null)
            {
                parentControl.Focus();
            }
        }

        #endregion

        #region SiIDockable Member
        /// <summary>
        /// Explicit interface members forward to this window's own LocationChanged, Close and
        /// Closed, so the interface subscribes directly to the window's events.
        /// </summary>
        event EventHandler SiIDockable.LocationChanged
        {
            add { this.LocationChanged += value; }
            remove { this.LocationChanged -= value; }
        }

        void SiIDockable.Close()
        {
            this.Close();
        }

        event EventHandler SiIDockable.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }
        #endregion
    }
}
