/*
 * Stacks docked dockable windows vertically inside this control's rectangle in screen coordinates,
 * and drives the drag-to-dock preview frame. Dockables join through AddDockable. Their size,
 * offset and docked-state events queue a full arrange on the dispatcher, a dockable or main-window
 * move shifts them synchronously, and main-window or area resizes run the full arrange at once.
 * The full arrange sizes each docked dockable, places it by its stored offset (a fraction of
 * ActualHeight) or by stacking, and resolves overlaps. It writes bounds back while
 * _ignoreBoundsChanged keeps the resulting events from re-entering. User resizes of a docked
 * dockable push against its neighbour below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FenraNo.Diagnostics;
using SiEffects;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// <see cref="Control"/>, der einen Bereich zum Andocken von <see cref="SiIDockable"/>-Controls darstellt.
    /// </summary>
    public class SiCDockArea : Control
    {
        /// <summary>
        /// Upper bound for the overlap-resolving passes in ArrangeDockedDockables. If the pass with
        /// loopCount 51 still changes bounds they are saved, and if the next pass still changes
        /// them the error is logged and the loop stops, so at most 53 passes run.
        /// </summary>
        private const int _maxLoopCount = 50;
#pragma warning disable CA2213 // Disposable fields should be disposed
        /// <summary>
        /// Lazy Where query over _dockables rather than a collection of its own. Each enumeration
        /// re-reads IsDocked and follows the current order of _dockables, so sorting _dockables by
        /// Y also orders this view top to bottom. It is reassigned after each add, remove and
        /// docked-state change.
        /// </summary>
        private IEnumerable<SiIDockable> _dockedDockables;
#pragma warning restore CA2213 // Disposable fields should be disposed

        /// <summary>
        /// Every dockable registered through AddDockable, docked or not. ArrangeDockedDockables,
        /// ShowPreview and the user-resize handler sort it in place by screen Y before walking it.
        /// </summary>
        private List<SiIDockable> _dockables = new List<SiIDockable>();

        /// <summary>
        /// Die alte Position wird intern gespeichert, um diese im Falle einer Änderung zu Objektverrückung zu benutzen
        /// </summary>
        private Point _lastLocation;

        /// <summary>
        /// Wird auf <c>true</c> gesetzt, wenn der neugelesene Wert <see cref="SiIDockable.GetBounds"/> ignoriert werden soll,
        /// weil dieser nur durch dieses Control gesetzt wurde.
        /// </summary>
        private bool _ignoreBoundsChanged;

        /// <summary>
        /// Wird auf <c>true</c> gesetzt, wenn die Größenanpassung durch eine Umrechnung erfolgt,
        /// damit es nicht zu einer Kettenreaktion kommt.
        /// </summary>
        private bool _ignoreChangesForUserResize;

        /// <summary>
        /// Dockable that was just docked or added. While it is set, the first overlap-resolving
        /// pass leaves every dockable before it untouched, and the pass clears it on reaching that
        /// dockable. AddDockable and Dockable_DockedChanged set it back to null before returning.
        /// </summary>
        private SiIDockable _lastDocked;

        /// <summary>
        /// True from the moment an arrange is queued until any ArrangeDockedDockables call
        /// finishes, so repeated requests while one is pending collapse into it. The queued call
        /// keeps the sizeChanged value of the first request.
        /// </summary>
        private bool _isArrangeEnqueued;

        #region Dependency Properties

        /// <summary>
        /// <see cref="DependencyProperty"/> für die <see cref="IsDockAreaSnappingEnabled"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsDockAreaSnappingEnabledProperty =
            DependencyProperty.Register("IsDockAreaSnappingEnabled", typeof(bool), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt an, ob ein Dockbereich verkleinert ist oder nicht
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob ein Dockbereich verkleinert ist oder nicht")]
        public bool IsDockAreaSnappingEnabled
        {
            // Read by CanDockAtCurrentPosition. When false, docking is allowed exactly when
            // CanDockOverride is true. When true, CanDockOverride allows docking anywhere,
            // otherwise the position of the dockable's header decides.
            get { return (bool)GetValue(IsDockAreaSnappingEnabledProperty); }
            set { SetValue(IsDockAreaSnappingEnabledProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die MinReservedArea-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty MinReservedAreaProperty =
            DependencyProperty.Register("MinReservedArea", typeof(double), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(5.0, null, MinReservedAreaCoerceValue));

        /// <summary>
        /// Gibt die Mindestbreite/-höhe an, die jedem gedockten Element zugesprochen wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die Mindestbreite/-höhe an, die jedem gedockten Element zugesprochen wird.")]
        public double MinReservedArea
        {
            // Floor used when space runs out: if the share for normal dockables falls below it,
            // the arrange raises that share to this value and scales user-sized dockables down
            // instead. User resizes clamp the resized dockable and its lower neighbour to it.
            get { return (double)GetValue(MinReservedAreaProperty); }
            set { SetValue(MinReservedAreaProperty, value); }
        }

        private static object MinReservedAreaCoerceValue(DependencyObject sender, object baseValue)
        {
            // Negative values are coerced to 0, so the clamps based on MinReservedArea never ask
            // for a negative height; for example -3 becomes 0 while 7.5 stays 7.5.
            return Math.Max((double)baseValue, 0);
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die <see cref="IsDockPreviewActive"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsDockPreviewActiveProperty =
            DependencyProperty.Register("IsDockPreviewActive", typeof(bool), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt an, ob ein Dock-Preview aktiv ist oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob ein Dock-Preview aktiv ist oder nicht.")]
        public bool IsDockPreviewActive
        {
            // Set true by ShowPreview when a preview frame is placed. Set false when the dockable
            // cannot dock, when a dockable asks to hide the preview, or after any docked-state
            // change.
            get { return (bool)GetValue(IsDockPreviewActiveProperty); }
            set { SetValue(IsDockPreviewActiveProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die DockPreviewPosition-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty DockPreviewPositionProperty =
            DependencyProperty.Register("DockPreviewPosition", typeof(double), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Gibt die Position des Dock-Preiviews innerhalb des DockArea an
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die Position des Dock-Preiviews innerhalb des DockArea an")]
        public double DockPreviewPosition
        {
            // Written by ShowPreview as the frame top minus the Y of the area rectangle from
            // GetDockAreaScreenBounds, so it is measured from the top of this control.
            get { return (double)GetValue(DockPreviewPositionProperty); }
            set { SetValue(DockPreviewPositionProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die DockPreviewHeight-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty DockPreviewHeightProperty =
            DependencyProperty.Register("DockPreviewHeight", typeof(double), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Gibt die Höhe des DockPreview innerhalb des DockArea an
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die Höhe des DockPreview innerhalb des DockArea an")]
        public double DockPreviewHeight
        {
            // Frame height chosen by ShowPreview; whenever a preview is shown it is at least
            // MinPreviewFrameHeight.
            get { return (double)GetValue(DockPreviewHeightProperty); }
            set { SetValue(DockPreviewHeightProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die <see cref="MinPreviewFrameHeight"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty MinPreviewFrameHeightProperty =
            DependencyProperty.Register("MinPreviewFrameHeight", typeof(double), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(16.0));

        /// <summary>
        /// Gibt die Mindesthöhe des Dock-Preview an, bei der ein Rahmen dargestellt wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt die Mindesthöhe des Dock-Preview an, bei der ein Rahmen dargestellt wird.")]
        public double MinPreviewFrameHeight
        {
            // ShowPreview enlarges a shorter preview frame to this height, centred on the original
            // frame, and switches ShowPreviewLine on.
            get { return (double)GetValue(MinPreviewFrameHeightProperty); }
            set { SetValue(MinPreviewFrameHeightProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die <see cref="ShowPreviewLine"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty ShowPreviewLineProperty =
            DependencyProperty.Register("ShowPreviewLine", typeof(bool), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt an, ob statt des Rahmens für die Dockvorschau eine Linie angezeigt werden soll, da der Platz für den
        /// Rahmen nicht ausreicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob statt des Rahmens für die Dockvorschau eine Linie angezeigt werden soll, da der Platz" +
            " für den Rahmen nicht ausreicht.")]
        public bool ShowPreviewLine
        {
            // Set only by ShowPreview: true exactly when the computed frame was shorter than
            // MinPreviewFrameHeight before it was enlarged.
            get { return (bool)GetValue(ShowPreviewLineProperty); }
            set { SetValue(ShowPreviewLineProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> für die <see cref="CanDockOverride"/>-Eigenschaft.
        /// </summary>
        public static readonly DependencyProperty CanDockOverrideProperty =
            DependencyProperty.Register("CanDockOverride", typeof(bool), typeof(SiCDockArea),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt an, ob Andocken nur an bestimmten Bereichen des DockArea möglich ist (<c>false</c>), oder im ganzen DockArea (<c>true</c>).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob Andocken nur an bestimmten Bereichen des DockArea möglich ist " +
            "(<c>false</c>), oder im ganzen DockArea (<c>true</c>).")]
        public bool CanDockOverride
        {
            // Used by CanDockAtCurrentPosition in both modes. With snapping on it allows docking
            // anywhere in the area; with snapping off it alone decides.
            get { return (bool)GetValue(CanDockOverrideProperty); }
            set { SetValue(CanDockOverrideProperty, value); }
        }

        #endregion

        static SiCDockArea()
        {
            // Override metadata to set the DefaultStyleKey for this control
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDockArea), new FrameworkPropertyMetadata(typeof(SiCDockArea)));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SiCDockArea"/>.
        /// </summary>
        public SiCDockArea()
        {
            // The query holds no results yet. It is evaluated on each enumeration, so it stays
            // current as dockables are added to the list.
            _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

            // Loaded and Unloaded attach and detach the main window's move and size handlers,
            // which drive the arrange when the window changes.
            this.Loaded += SiCDockArea_Loaded;
            this.Unloaded += SiCDockArea_Unloaded;
        }

        #region DockArea methods

        /// <summary>
        /// Fügt der DockArea ein neues <see cref="SiIDockable"/> hinzu.
        /// </summary>
        public void AddDockable(SiIDockable newDockable)
        {
            // A null dockable is rejected before any handler is attached or the list changes.
            if (newDockable == null)
            {
                throw new ArgumentNullException(nameof(newDockable));
            }

            // Handlers are attached before the dockable enters the list, so its docked, size and
            // location events reach this area from then on.
            RegisterDockableEvents(newDockable);

            if (newDockable.IsDocked)
            {
                // Marks the new dockable for the overlap pass; this method resets it to null at
                // its end.
                _lastDocked = newDockable;
            }
            _dockables.Add(newDockable);

            // Rebuilt so the view includes the new dockable if it is docked.
            _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

            // Empty until the control has a presentation source and a positive size. A docked
            // dockable added before that keeps its bounds and visibility until a later arrange.
            Rect screenBounds = this.GetDockAreaScreenBounds();

            if (newDockable.IsDocked && !screenBounds.IsEmpty)
            {
                // A stored DockedOffset restores the dockable at the same fraction of the area
                // height; for example offset 0.25 with area Y 100 and ActualHeight 600 puts its
                // top at 250.
                if (newDockable.DockedOffset != null)
                {
                    // Es wurde bereits vormals die Position registriert.
                    newDockable.SetLocation(newDockable.GetBounds().X, GetYPositionForDockedOffset(newDockable.DockedOffset, screenBounds));
                }
                else
                {
                    //Hinzufügen unter das darüberliegende Dockable.
                    double yPosition = screenBounds.Top - 1;

                    // Selects docked dockables whose SortIndex is lower than the new one's. Among
                    // them the highest index marks the dockable to stack under; for example
                    // indices 1, 3 and 7 around a new index 5 pick 3.
                    IEnumerable<SiIDockable> dockableWithLargerIndex = _dockedDockables.Where(docked => docked.SortIndex < newDockable.SortIndex);
                    if (dockableWithLargerIndex.Any())
                    {
                        //Das Docked-Dockable auf das oberen Seite finden
                        uint largestIndex = dockableWithLargerIndex.Max(docked => docked.SortIndex);
                        // If several share that index, FirstOrDefault picks the first in list
                        // order.
                        SiIDockable aboveDockedDockable = dockableWithLargerIndex.FirstOrDefault(docked => docked.SortIndex == largestIndex);
                        // The new dockable starts at that dockable's bottom. With none below its
                        // index it starts one unit above the area top, and the arrange moves it
                        // into place.
                        yPosition = aboveDockedDockable == null ? screenBounds.Top - 1 : aboveDockedDockable.GetBounds().Bottom;
                    }
                    newDockable.SetLocation(screenBounds.X, yPosition);
                }
                // Kept hidden until the full arrange has sized and placed it; that arrange makes
                // every docked dockable visible.
                newDockable.SetVisibility(Visibility.Hidden);
            }
            else if (newDockable.IsDocked == false)
            {
                // Undocked dockables are shown at once, since the area does not position them.
                newDockable.SetVisibility(Visibility.Visible);
            }

            // Queued rather than run, so several additions in a row lead to one arrange.
            this.ArrangeDockedDockablesOnIdle(true);
            _lastDocked = null;
        }

        /// <summary>
        /// Entfernt das <see cref="SiIDockable"/> aus der Auswahl der darstellbaren <see cref="SiIDockable"/>-Controls dieser DockArea.
        /// </summary>
        private void RemoveDockable(SiIDockable removedDockable)
        {
            // Null is ignored, so a sender that is not a dockable leaves the area unchanged.
            if (removedDockable != null)
            {
                // Handlers are removed first, so later size or location changes of the removed
                // dockable no longer trigger arranges here.
                this.UnregisterDockableEvents(removedDockable);

                _dockables.Remove(removedDockable);

                _dockedDockables = _dockables.Where(dockable => dockable.IsDocked);

                if (removedDockable.IsDocked)
                {
                    // UpdateSize on each remaining docked dockable lets them claim the freed
                    // height before the queued arrange runs.
                    this.RefreshDockedDockablesSize();
                    this.ArrangeDockedDockablesOnIdle(true);

                    Rect screenBounds = this.GetDockAreaScreenBounds();
                    if (!screenBounds.IsEmpty)
                    {
                        // Pass the Y-Location to all docked dockables
                        foreach (SiIDockable docked in _dockedDockables)
                        {
                            // Offsets are rewritten from the bounds the dockables have now, before
                            // the queued arrange moves them.
                            docked.DockedOffset = GetDockOffsetForYPosition(docked.GetBounds().Y, screenBounds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registriert die Eventhandler im übergebenen <see cref="SiIDockable"/>.
        /// </summary>
        private void RegisterDockableEvents(SiIDockable newDockable)
        {
            // Each subscription here is undone by UnregisterDockableEvents. The two lists must
            // stay in step, or a removed dockable would keep calling into this area.
            newDockable.DockRequested += Dockable_DockRequested;
            newDockable.DockPreviewRequested += Dockable_DockPreviewRequested;
            newDockable.DockableSizeChanged += Dockable_SizeChanged;
            newDockable.DockableDesiredSizeChanged += Dockable_DesiredSizeChanged;
            newDockable.LocationChanged += Dockable_LocationChanged;
            newDockable.UserDefinedSizeChanged += Dockable_UserDefinedSizeChanged;
            newDockable.DockOffsetChanged += Dockable_DockOffsetChanged;
            newDockable.DockedChanged += Dockable_DockedChanged;
            newDockable.Closed += Dockable_Closed;
        }

        /// <summary>
        /// Entfernt die Eventhandler aus dem übergebenen <see cref="SiIDockable"/>.
        /// </summary>
        private void UnregisterDockableEvents(SiIDockable removedDockable)
        {
            removedDockable.DockRequested -= Dockable_DockRequested;
            removedDockable.DockPreviewRequested -= Dockable_DockPreviewRequested;
            removedDockable.DockableSizeChanged -= Dockable_SizeChanged;
            removedDockable.DockableDesiredSizeChanged -= Dockable_DesiredSizeChanged;
            removedDockable.LocationChanged -= Dockable_LocationChanged;
            removedDockable.UserDefinedSizeChanged -= Dockable_UserDefinedSizeChanged;
            removedDockable.DockOffsetChanged -= Dockable_DockOffsetChanged;
            removedDockable.DockedChanged -= Dockable_DockedChanged;
            removedDockable.Closed -= Dockable_Closed;
        }

        /// <summary>
        /// Aktualisiert die Positionierung der gedockten <see cref="SiIDockable"/> im Hintergrund. Wenn ein
        /// Arrange ausgeführt wird, ist dies nur noch nötig, wenn sich eine Größe geändert hat.
        /// </summary>
        /// <param name="sizeChanged">Wenn <c>true</c> müssen Dialoggrößen zusätzlich angepasst werden.</param>
        private void ArrangeDockedDockablesOnIdle(bool sizeChanged = true)
        {
            if (!_isArrangeEnqueued)
            {
                _isArrangeEnqueued = true;
                // Background priority lets higher-priority dispatcher work such as input, layout
                // and rendering finish first, so the bounds read from the dockables are current.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { this.ArrangeDockedDockables(sizeChanged); } ));
            }
        }

        /// <summary>
        /// Aktualisiert die Positionierung der gedockten <see cref="SiIDockable"/>.
        /// </summary>
        /// <param name="sizeChanged">Wenn <c>true</c> müssen Dialoggrößen zusätzlich angepasst werden.</param>
        /// <param name="positionDockablesSidePanelChanged">(optional) <c>true</c>, wenn die Positions des SidePanels geändert werden soll</param>
        private void ArrangeDockedDockables(bool sizeChanged = true, bool positionDockablesSidePanelChanged = true)
        {
            // Without a laid-out area nothing is moved; only the pending flag is cleared at the
            // end.
            Rect screenBounds = this.GetDockAreaScreenBounds();
            if (!screenBounds.IsEmpty)
            {
                // (0,0) stands for 'not yet recorded', so the first call stores the current
                // location and the translation branch then moves nothing.
                if (Math.Abs(_lastLocation.X) < double.Epsilon && Math.Abs(_lastLocation.Y) < double.Epsilon)
                {
                    _lastLocation = screenBounds.Location;
                }

                // Sorting by screen Y orders _dockedDockables top to bottom for every loop below.
                // List.Sort is not stable, so dockables with equal Y may swap places.
                _dockables.Sort(YPositionComparison);

                if (_dockedDockables.Any())
                {
                    // With sizeChanged false, sizing is skipped and the dockables are only shifted
                    // by the area's own movement.
                    if (sizeChanged)
                    {
                        // These views are lazy LINQ queries; normalDockables and
                        // specialUserScaledDockables are evaluated again each time they are
                        // counted or summed below.
                        IEnumerable<SiIDockable> userScaledDockables = _dockedDockables.Where(dockable => dockable.UserDefinedSize.HasValue);
                        IEnumerable<SiIDockable> normalDockables = _dockedDockables.Where(dockable => dockable.UserDefinedSize.HasValue == false);
                        IEnumerable<SiIDockable> specialUserScaledDockables = Enumerable.Empty<SiIDockable>();

                        // Total height requested by user-resized dockables, each rounded to whole
                        // units.
                        double freeWantedHeight = userScaledDockables.Sum(dockable => Math.Round(dockable.UserDefinedSize.Value.Height, 0));
                        double userScaledFactor = 1;

                        double takenVerticalSpace = 0.0;
                        double placedHeight = 0.0;

                        // Freie Größe; bleibt die Gesamtgröße der Benutzerdefinerten Dockelemente unter 100%, muss die freie Fläche verteilt werden.
                        double freeHeight = Math.Round(this.ActualHeight -
                            freeWantedHeight -
                            normalDockables.Sum(dockable => Math.Round(dockable.GetDesiredSize().Height, 0)),
                            0);
                        // Example of freeHeight: with ActualHeight 600, one user-sized dockable of
                        // 200 and normal dockables desiring 80, 150 and 300, freeHeight is 600 -
                        // 200 - 530 = -130, so the shortage branch below runs.
                        int loopCountSpecialElements = 0;

                        // Stays the full render size when there is no shortage, so normal
                        // dockables then get their desired heights.
                        Size allowedSize = this.RenderSize;
                        // Target rectangle for each docked dockable, filled in completely before
                        // any bounds are written back.
                        Dictionary<SiIDockable, Rect> dockedDockableBounds = new Dictionary<SiIDockable, Rect>();

                        // Holds the bounds captured in the next-to-last overlap pass, for the
                        // error message.
                        string saveLastBoundList = string.Empty;

                        // Bei wenig Platz die kleinen Elemente priorisieren
                        if (freeHeight < 0d)
                        {
                            // Etwaige Dockables mit weniger größe als die erlaubte ausscheiden (Endlosschleife stoppen)
                            do
                            {
                                // Remembers how many dockables were already exempt, so the loop
                                // stops once a pass exempts no new one.
                                loopCountSpecialElements = specialUserScaledDockables.Count();

                                // Belegte Höhe zusammenrechnen und von erlaubter Dockhöhe abziehen
                                takenVerticalSpace = specialUserScaledDockables.Sum(dockable => Math.Round(dockable.GetDesiredSize().Height, 0));
                                // Space already spoken for: the user-sized total plus the desired
                                // heights of exempt dockables. The rest is split equally among the
                                // remaining normal dockables, rounded down.
                                double takenSpace = freeWantedHeight + Math.Max(takenVerticalSpace, 0);
                                // Runden um Rundungsfehler zu reduzieren
                                allowedSize = new Size(
                                    width: Math.Floor(this.ActualWidth),
                                    height: Math.Floor(Math.Max(0, Math.Round(this.ActualHeight - takenSpace, 0) /
                                            normalDockables.Count())));

                                // Dockables whose desired height fits under the equal share are
                                // exempt, and their heights are subtracted on the next pass. The
                                // lambda reads the allowedSize variable, so this query and the
                                // normalDockables chain built from it always use the latest share.
                                // In the example, share 133 exempts 80, share 160 then exempts
                                // 150, and share 170 exempts nothing new, so 300 is limited to
                                // 170.
                                specialUserScaledDockables =
                                    _dockedDockables.Where(dockable => Math.Ceiling(dockable.GetDesiredSize().Height) < allowedSize.Height).Except(userScaledDockables);

                                normalDockables = normalDockables.Except(specialUserScaledDockables);
                            } while (specialUserScaledDockables.Count() > loopCountSpecialElements && normalDockables.Any());

                            // Prozentfaktor für benutzerdefinierte ODK-Größe, um die restliche Größe der App auszufüllen reduzieren
                            if (allowedSize.Height < MinReservedArea)
                            {
                                // Share below the floor: user-sized dockables are scaled by
                                // (ActualHeight - normal count × MinReservedArea - exempt heights)
                                // / user total, clamped to 0.1..1, and each normal dockable gets
                                // MinReservedArea. For example, ActualHeight 300, user total 400
                                // and two normal dockables desiring 200 give share 0, factor (300
                                // - 10) / 400 = 0.725, and heights 290 + 5 + 5 = 300.
                                userScaledFactor = Math.Min(1, Math.Max(0.1,
                                    (this.ActualHeight - (normalDockables.Count() * MinReservedArea) - takenVerticalSpace) / freeWantedHeight));
                                allowedSize.Height = MinReservedArea;
                            }
                        }

                        // Die letzten Elemente nach ihren gewünschten Werten skalieren
                        foreach (SiIDockable docked in _dockedDockables)
                        {
                            // Seeds an entry for every docked dockable with its current bounds;
                            // the next loop replaces each entry.
                            dockedDockableBounds.Add(docked, docked.GetBounds());
                        }

                        foreach (SiIDockable docked in _dockedDockables)
                        {
                            // Starts from the current floored position with the area's floored
                            // size; the size is replaced just below.
                            Rect rect = new Rect(
                                Math.Floor(docked.GetBounds().Left),
                                Math.Floor(docked.GetBounds().Top),
                                Math.Floor(this.ActualWidth),
                                Math.Floor(this.ActualHeight));

                            // Benutzerdefinierte Höhe verhindern
                            if (docked.UserDefinedSize.HasValue)
                            {
                                // User-sized dockables keep their chosen height times
                                // userScaledFactor, which is 1 unless space is short.
                                rect.Size = new Size(allowedSize.Width, Math.Floor(docked.UserDefinedSize.Value.Height * userScaledFactor));
                            }
                            else
                            {
                                // Other dockables get their desired height, capped by the equal
                                // share when space is short.
                                rect.Size = new Size(allowedSize.Width, Math.Floor(Math.Min(docked.GetDesiredSize().Height, allowedSize.Height)));
                            }

                            //Skale auf maximale Höhe herunter, dass die SidePanels im Dockarea übereinander bleiben
                            if (rect.Height > screenBounds.Height - 1)
                            {
                                // No dockable is taller than the area height minus one unit.
                                rect.Height = screenBounds.Height - 1;
                            }

                            // A stored offset wins over the current Y: if (Y - area Y) /
                            // ActualHeight differs from it, Y is recomputed from the offset.
                            if (docked.DockedOffset.HasValue)
                            {
                                //Position an den gespeicherten Dock-Offset anpassen
                                if (Math.Abs((rect.Y - screenBounds.Y) / this.ActualHeight - docked.DockedOffset.Value) > double.Epsilon)
                                {
                                    rect.Y = GetYPositionForDockedOffset(docked.DockedOffset, screenBounds);
                                }
                            }
                            else
                            {
                                // Dockables without an offset are stacked from the area top.
                                // placedHeight only grows here when there is spare room, because
                                // the shortage case below does its own stacking.
                                rect.Y = screenBounds.Y + placedHeight;
                                if (freeHeight > 0)
                                {
                                    placedHeight += rect.Height;
                                }
                            }

                            if (freeHeight <= 0)
                            {
                                // When space is short or exactly used up, offsets are ignored and
                                // every docked dockable is packed top to bottom in Y order from
                                // the area top.
                                rect.Location = new Point(0, placedHeight);
                                rect.Offset(screenBounds.X, screenBounds.Y);
                                placedHeight += rect.Height;
                            }
                            // Every docked dockable starts at the left edge of the area and spans
                            // its full width.
                            rect.X = screenBounds.X;
                            dockedDockableBounds[docked] = rect;
                        }

                        // Lücken schließen; Nur bei übergroßem Platz muss noch eine Korrektur durchgeführt werden
                        if (freeHeight > 0)
                        {
                            bool isChanged;
                            int loopCount = 0;
                            do
                            {
                                // Rect.Empty marks that no dockable lies above yet. Its Bottom is
                                // negative infinity, so for the first dockable requiredTopDistance
                                // reduces to the non-negative gap to the area top.
                                Rect previousRect = Rect.Empty;

                                // The enumerator runs one step ahead of the foreach. After this
                                // MoveNext it sits on the first dockable, and each MoveNext inside
                                // the loop moves it to the dockable below the current one.
                                IEnumerator<SiIDockable> dockedEnumerator = _dockedDockables.GetEnumerator();
                                dockedEnumerator.MoveNext();

                                isChanged = false;

                                double requiredTopDistance = 0;
                                double stackedDockablesHeight = 0;
                                double requiredBottomDistance = 0;

                                foreach (SiIDockable docked in _dockedDockables)
                                {
                                    Rect rect = dockedDockableBounds[docked];

                                    double currentTopDistance = 0;
                                    double currentBottomDistance = 0;

                                    //Abstand von Oben und Unten bestimmen
                                    if (!rect.IsEmpty)
                                    {
                                        //überprüfen, ob die Größe enger anzulehnen ist.
                                        if (Math.Floor(rect.Top) < Math.Floor(screenBounds.Top))
                                        {
                                            // A dockable above the area top is pulled back in: the
                                            // first one to one unit above the top, any later one
                                            // to the top itself.
                                            if (previousRect.IsEmpty)
                                            {
                                                // Unten dranhängen
                                                rect.Y = Math.Floor(screenBounds.Y) - 1;
                                            }
                                            else
                                            {
                                                // Oben anfangen
                                                rect.Y = Math.Floor(screenBounds.Y);
                                            }
                                        }

                                        if (Math.Floor(rect.Bottom) > Math.Floor(screenBounds.Bottom))
                                        {
                                            // A dockable reaching below the area bottom is moved
                                            // up so its bottom meets the area bottom, keeping its
                                            // height.
                                            rect.Y = Math.Floor(screenBounds.Bottom) - Math.Floor(rect.Height);
                                        }

                                        if (Rect.Empty == previousRect)
                                        {
                                            // For the first dockable this is the gap to the area
                                            // top, otherwise the gap to the previous dockable's
                                            // bottom; a negative value means overlap.
                                            currentTopDistance = Math.Ceiling(rect.Top) - Math.Floor(screenBounds.Top);
                                        }
                                        else
                                        {
                                            currentTopDistance = Math.Ceiling(rect.Top) - Math.Floor(previousRect.Bottom);
                                        }
                                    }

                                    if (dockedEnumerator.MoveNext() && dockedEnumerator.Current != null)
                                    {
                                        // Gap to the next dockable's top; negative means this one
                                        // overlaps it. requiredBottomDistance takes the larger of
                                        // that gap and the room left once the next and all later
                                        // dockables are stacked against the area bottom: with
                                        // bottom 300, area bottom 800 and 350 of heights below,
                                        // that room is 150.
                                        currentBottomDistance = Math.Ceiling(dockedDockableBounds[dockedEnumerator.Current].Top) - Math.Floor(rect.Bottom);

                                        //Version mit freeBelow
                                        requiredBottomDistance = Math.Max(currentBottomDistance,
                                            Math.Floor(screenBounds.Bottom) -
                                            Math.Floor(rect.Bottom) -
                                            _dockedDockables.SkipWhile(dockedDockable => !dockedDockable.Equals(dockedEnumerator.Current))
                                                .Sum(dockedDockable => Math.Floor(dockedDockableBounds[dockedDockable].Height)));
                                    }
                                    else
                                    {
                                        // For the last dockable the gap is measured to the area
                                        // bottom, and the room below is never negative.
                                        currentBottomDistance = Math.Ceiling(screenBounds.Bottom) - Math.Floor(rect.Bottom);
                                        requiredBottomDistance = Math.Max(currentBottomDistance, 0);
                                    }

                                    // Room above is the larger of two values: how far the previous
                                    // bottom lies past the end of a gapless stack of the earlier
                                    // dockables, and the non-negative gap to the previous
                                    // dockable.
                                    requiredTopDistance = Math.Max(Math.Floor(previousRect.Bottom) - Math.Floor(screenBounds.Y) - Math.Floor(stackedDockablesHeight),
                                        Math.Max(0, currentTopDistance));

                                    if (!rect.IsEmpty)
                                    {
                                        // While a just-docked dockable is pending, dockables
                                        // before it in this pass are left as they are; from that
                                        // dockable on, every one is checked.
                                        if (_lastDocked == null || (_lastDocked != null && docked.Equals(_lastDocked)))
                                        {
                                            if (currentBottomDistance < 0 || currentTopDistance < 0)
                                            {
                                                // Only overlaps lead to a shift. CalculateOffset
                                                // returns a positive value to move the dockable down
                                                // or a negative one to move it up, and each such
                                                // case marks the pass as changed.
                                                rect.Offset(new Vector(0, CalculateOffset(requiredTopDistance, requiredBottomDistance, currentTopDistance, currentBottomDistance)));
                                                isChanged = true;
                                            }

                                            if (!dockedDockableBounds[docked].Equals(rect))
                                            {
                                                dockedDockableBounds[docked] = rect;
                                            }

                                            _lastDocked = null;
                                        }
                                    }

                                    // previousRect takes the adjusted rectangle even when it was
                                    // not stored, and stackedDockablesHeight adds its height.
                                    previousRect = rect;
                                    stackedDockablesHeight += rect.Height;
                                }

                                if (loopCount > _maxLoopCount & isChanged)
                                {
                                    // Log required for debugging
                                    if (loopCount == (_maxLoopCount + 1))
                                    {
                                        // The snapshot from this pass goes into the later error
                                        // message next to the final bounds.
                                        saveLastBoundList = "\n Dockable bounds in previous step: \n " + SiCMessageMemberFormat.MemberToString(dockedDockableBounds.Values.ToList(), false, SiCMessageMemberFormat.OutputVerbosity.OmitAllDefaults);
                                    }
                                    else
                                    {
                                        SiCLogger.Error($"Could not arrange SidePanels! Dockarea-Bounds: {GetDockAreaScreenBounds()} {saveLastBoundList} \n Dockable bounds in last step: \n {SiCMessageMemberFormat.MemberToString(dockedDockableBounds.Values.ToList(), false, SiCMessageMemberFormat.OutputVerbosity.OmitAllDefaults)}");

                                        // Development builds throw so the failure is noticed;
                                        // other builds break out of the loop and keep the last
                                        // computed bounds.
                                        if (SiCBuildInfo.IsDevelopmentVersion)
                                        {
                                            throw new InvalidOperationException("Could not arrange docked SidePanels! More information can be found in the error log. Please issue a bug report and attach the error log.");
                                        }

                                        break;
                                    }
                                }

                                loopCount++;
                            } while (isChanged);
                            loopCount = 0;
                        }

                        //Positionierung setzen
                        _ignoreBoundsChanged = true;
                        // _ignoreBoundsChanged was set just before, so the location, size and
                        // offset handlers return early if the setters below raise their events.
                        // This variable holds the previous dockable's bottom and starts at 0.
                        double lastDockedYPosition = 0;
                        foreach (SiIDockable docked in _dockedDockables)
                        {
                            if (dockedDockableBounds.ContainsKey(docked))
                            {
                                Rect rect = dockedDockableBounds[docked];
                                // Dockables whose bounds already match are not touched, so their
                                // IsTopResizingEnabled and offset stay as they were.
                                if (!rect.Equals(docked.GetBounds()))
                                {
                                    docked.SetLocation(Math.Round(rect.X), Math.Round(rect.Y));
                                    docked.SetSize(Math.Round(rect.Width), Math.Round(rect.Height));
                                    // Top resizing is enabled only when more than one unit
                                    // separates this dockable from the bottom of the one above.
                                    // The first dockable is compared against 0 in screen
                                    // coordinates.
                                    docked.IsTopResizingEnabled = rect.Y - lastDockedYPosition > 1;
                                    
                                    // Main-window and render-size arranges pass false, so offsets
                                    // survive a height change and keep the same relative
                                    // positions.
                                    if (positionDockablesSidePanelChanged)
                                    {
                                        docked.DockedOffset = GetDockOffsetForYPosition(rect.Y, screenBounds);
                                    }

                                    this.LogSidePanelSnapping(SiELogAction.ChangePosition, docked);
                                }
                                // Read back after setting, so the rounding is included.
                                lastDockedYPosition = docked.GetBounds().Bottom;
                            }
                            // Every docked dockable is made visible, including one that
                            // AddDockable hid.
                            docked.SetVisibility(Visibility.Visible);
                        }
                        _ignoreBoundsChanged = false;
                    }
                    else
                    {
                        // Translation mode: the shift is how far the area moved since the last
                        // arrange; moving from (100, 50) to (130, 50) moves every docked dockable
                        // 30 units right.
                        Vector differenceVector = Point.Subtract(screenBounds.Location, _lastLocation);
                        _ignoreBoundsChanged = true;
                        foreach (SiIDockable docked in _dockedDockables)
                        {
                            Rect rect = docked.GetBounds();
                            if (!rect.IsEmpty)
                            {
                                rect.Offset(differenceVector);
                                docked.SetLocation(rect.Location.X, rect.Location.Y);
                            }
                        }
                        _ignoreBoundsChanged = false;
                    }
                }

                // Recorded only when the area has bounds, so the next translation is measured from
                // here.
                _lastLocation = screenBounds.Location;
            }

            // Cleared even for direct calls, so a later request can queue again while an earlier
            // queued call is still waiting.
            _isArrangeEnqueued = false;
        }

        /// <summary>
        /// Berechnet den Delta-Wert einer Oben-Unten-Verschiebung, wobei der zu versetzende Wert fortdauernd verringert oder erhöht
        /// zum Idealwert hinbewegt wird.
        /// </summary>
        public static double CalculateOffset(double freeAbove, double freeBelow, double distanceUp, double distanceDown)
        {
            // A positive result moves the dockable down, a negative one moves it up. Overlaps on
            // both sides, or on neither side, give 0.
            double offset = 0;
            double absUp = Math.Abs(distanceUp);
            double absDown = Math.Abs(distanceDown);

            //Abhängig vom Abstand um den das Element verschoben werden muss zu den freien Bereichen.
            if (distanceDown < 0 && distanceUp < 0)
            {
                //Keine Verschiebung möglich.
            }
            else if (distanceUp < 0) //Nach oben und unten möglich.
            {
                // Overlap above only: the dockable moves down by the full overlap if freeBelow
                // covers it. Otherwise it moves down by |distanceUp| - max(freeBelow,
                // distanceDown) when freeBelow + distanceDown is positive; for example up -10,
                // freeBelow 3 and down 3 give 7.
                if (freeBelow >= absUp)
                {
                    offset = absUp;
                }
                else if ((freeBelow + distanceDown) > 0)
                {
                    offset = absUp - Math.Max(freeBelow, distanceDown);
                }
            }
            else if (distanceDown < 0) //Nur nach unten möglich
            {
                // Overlap below only: the dockable moves up by the full overlap if freeAbove
                // covers it. Otherwise the shift is distanceDown + max(distanceUp, freeAbove) when
                // freeAbove + distanceUp is positive; for example down -8, freeAbove 3 and up 3
                // give -5.
                if (freeAbove >= absDown)
                {
                    offset = -absDown;
                }
                else if ((freeAbove + distanceUp) > 0) //Es ist zu Teilen ein Platz.
                {
                    offset = distanceDown + Math.Max(distanceUp, freeAbove);
                }
            }
            return offset;
        }

        private int YPositionComparison(SiIDockable d1, SiIDockable d2)
        {
            // Orders by screen Y ascending; equal tops compare as equal.
            int retVal = 0;
            if (d1.GetBounds().Y < d2.GetBounds().Y)
            {
                retVal = -1;
            }
            else if (d1.GetBounds().Y > d2.GetBounds().Y)
            {
                retVal = 1;
            }
            return retVal;
        }

        /// <summary>
        /// Liefert die Bildschirmkoordinaten der Dockarea.
        /// </summary>
        private Rect GetDockAreaScreenBounds()
        {
            // Stays Rect.Empty until the control has a presentation source and a positive size,
            // and callers that check IsEmpty skip placement. The screen point of the top-left
            // corner is divided by SystemDpiFactors, so (300, 150) with factors 1.5 gives (200,
            // 100). Width and height are the floored RenderSize.
            Rect screenBounds = Rect.Empty;
            // Steht in direktem Zusammenhang mit der Render-Device-Informatio, der Handle ist nur von Belang, wenn ein neues Fenster angelegt wird.
            if ((PresentationSource.FromVisual(this) != null) && (ActualHeight > 0) && (ActualWidth > 0))
            {
                // Point of this control / window referenced to the desktop
                Point locationInDesktop = this.PointToScreen(new Point(0, 0));

                // adjust dpi scale factor for desktop
                screenBounds = new Rect(
                   Math.Floor(locationInDesktop.X / SiCEffectsHelper.SystemDpiFactors.X),
                   Math.Floor(locationInDesktop.Y / SiCEffectsHelper.SystemDpiFactors.Y),
                   Math.Floor(RenderSize.Width),
                   Math.Floor(RenderSize.Height));
            }

            return screenBounds;
        }

        /// <summary>
        /// Zeigt an, wo <paramref name="forDockable"/> andocken würde.
        /// </summary>
        public void ShowPreview(SiIDockable forDockable)
        {
            // Tracks whether a preview was set up; if it stays false, the preview and the line are
            // switched off at the end.
            bool showFrame = false;
            // The dockable's own CanDock and the position check must both pass.
            if ((forDockable != null) && (forDockable.CanDock) && (CanDockAtCurrentPosition(forDockable)))
            {
                Rect dockArea = this.GetDockAreaScreenBounds();
                Rect frameRect = new Rect();
                // The gap the frame may occupy starts as the whole area, from its top to its
                // bottom.
                double minimumHeight = dockArea.Top;

                double maximumHeight = dockArea.Bottom;
                // The frame starts at the dragged dockable's current Y, with its user-defined
                // height if it has one and its desired height otherwise.
                frameRect.Y = forDockable.GetBounds().Y;
                frameRect.X = dockArea.X;
                frameRect.Height = forDockable.UserDefinedSize != null ? forDockable.UserDefinedSize.Value.Height : forDockable.GetDesiredSize().Height;
                frameRect.Width = dockArea.Width;

                _dockables.Sort(YPositionComparison);

                // Walking docked dockables top to bottom, minimumHeight becomes the bottom of the
                // last one starting at or above the frame top, and maximumHeight the top of the
                // first one starting at or below it. A dockable starting exactly at the frame top
                // sets both and ends the walk.
                foreach (SiIDockable availableDockable in _dockables)
                {
                    if (availableDockable.IsDocked)
                    {
                        Rect dockableBounds = availableDockable.GetBounds();
                        if (dockableBounds.Top <= frameRect.Top)
                        {
                            minimumHeight = dockableBounds.Bottom;
                        }
                        if (dockableBounds.Top >= frameRect.Top)
                        {
                            maximumHeight = dockableBounds.Top;
                            break;
                        }
                    }
                }

                // A frame starting inside the dockable above is pushed down to its bottom.
                if (frameRect.Top < minimumHeight)
                {
                    frameRect.Y = minimumHeight;
                }

                if (frameRect.Bottom > maximumHeight)
                {
                    // calculate height difference, we must move up
                    double deltaHeight = frameRect.Bottom - maximumHeight;

                    // check if we can resize frame's height, so that it fits in remaining gap
                    if ((frameRect.Y - deltaHeight) < minimumHeight)
                    {
                        // The frame is pinned to the gap top and shrunk to the gap, never below 0.
                        // For a gap from 100 to 140, a frame at Y 110 with height 60 overshoots by
                        // 30, and 80 would cross 100, so it becomes Y 100 with height 40.
                        frameRect.Y = minimumHeight;
                        frameRect.Height = Math.Max(Math.Floor(maximumHeight - minimumHeight), 0);
                    }
                    else
                    {
                        // Otherwise the frame moves up just enough to end at the gap bottom.
                        frameRect.Y -= deltaHeight;
                    }
                }

                if (Math.Floor(frameRect.Height) < this.MinPreviewFrameHeight)
                {
                    // Short frames grow to MinPreviewFrameHeight around their centre: a 10-unit
                    // frame at Y 120 with minimum 16 becomes Y 117 with height 16, and a line is
                    // drawn instead of the frame.
                    frameRect.Y -= (this.MinPreviewFrameHeight - Math.Floor(frameRect.Height)) / 2;
                    frameRect.Height = this.MinPreviewFrameHeight;
                    this.SetCurrentValue(ShowPreviewLineProperty, true);
                    showFrame = true;
                }
                else
                {
                    this.SetCurrentValue(ShowPreviewLineProperty, false);
                }

                // The position is stored relative to the area top.
                this.SetCurrentValue(DockPreviewPositionProperty, frameRect.Y - dockArea.Y);
                this.SetCurrentValue(DockPreviewHeightProperty, frameRect.Height);
                this.SetCurrentValue(IsDockPreviewActiveProperty, true);
                showFrame = true;
            }

            if (!showFrame)
            {
                this.SetCurrentValue(ShowPreviewLineProperty, false);
                this.SetCurrentValue(IsDockPreviewActiveProperty, false);
            }
        }

        private bool CanDockAtCurrentPosition(SiIDockable dockingDockable)
        {
            // Starts as allowed; only the checks below can turn it to false.
            bool resultCanDock = true;

            // If No DockAreaSnapping is Enabled, DockAble can drop in DockArea even if its filled.
            if (IsDockAreaSnappingEnabled)
            {
                if (dockingDockable != null && !CanDockOverride)
                {
                    Rect dockingHeader = dockingDockable.GetHeaderBounds();
                    Rect dockAreaScreenBounds = this.GetDockAreaScreenBounds();
                    // Inflating by 2 vertically grows the area by 2 above and 2 below, so a header
                    // just touching its edge still counts as inside.
                    dockAreaScreenBounds.Inflate(new Size(0, 2));

                    // Eckpunkt der Dockingwindowheaders
                    dockingHeader.Intersect(dockAreaScreenBounds);
                    // After Intersect, only the part of the header inside the area remains, or
                    // Empty when they do not overlap.
                    if (!dockingHeader.IsEmpty)
                    {
                        // Docking is refused only when another docked dockable fully covers that
                        // part of the header; a partial overlap still allows it.
                        foreach (SiIDockable docked in _dockedDockables.Where(docked => !ReferenceEquals(docked, dockingDockable) &&
                            docked.GetBounds().IntersectsWith(dockingHeader)))
                        {
                            Rect intersectionRect = dockingHeader;
                            intersectionRect.Intersect(docked.GetBounds());

                            if (intersectionRect.Equals(dockingHeader))
                            {
                                resultCanDock = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Wenn sich das Rechteck nicht schneidet, dockable befindet sich außerhalb des DockAreas.
                        resultCanDock = false;
                    }
                }
            }
            else
            {
                // Without snapping, CanDockOverride alone decides.
                resultCanDock = CanDockOverride;
            }

            return resultCanDock;
        }

        /// <summary>
        /// Setzt die Höhen der gedockten SidePanels auf DesiredSize.
        /// </summary>
        private void RefreshDockedDockablesSize()
        {
            // Only docked dockables are updated; undocked ones keep their size.
            foreach (SiIDockable docked in _dockedDockables)
            {
                docked.UpdateSize();
            }
        }
        #endregion

        /// <summary>
        /// Liefert die Y-Position passend der neuen Content-Höhe.
        /// </summary>
        /// <param name="dockOffset">position / content-heigh DockOffset</param>
        /// <param name="screenBounds">Position und Fenstergröße im Bildschirm (absolut!)</param>
        private double GetYPositionForDockedOffset(double? dockOffset, Rect screenBounds)
        {
            double dockYCoordinate = 0;
            if (!screenBounds.IsEmpty &&
                dockOffset != null &&
                !Double.IsNaN(dockOffset.Value))
            {
                // Returns 0 for an area that is not laid out, a missing offset or NaN. The result
                // is rounded up: area Y 100, ActualHeight 600 and offset 0.2505 give ceil(250.3) =
                // 251.
                dockYCoordinate = Math.Ceiling(screenBounds.Y + this.ActualHeight * dockOffset.Value);
            }
            return dockYCoordinate;
        }

        /// <summary>
        /// Liefert den Dock-Faktor einer Dockingposition relativ zur Content-Höhe.
        /// </summary>
        /// <param name="dockedYPosition">Position des SidePanels</param>
        /// <param name="screenBounds">Position und Fenstergröße im Bildschirm (absolut!)</param>
        private double GetDockOffsetForYPosition(double dockedYPosition, Rect screenBounds)
        {
            double offset = 0;
            if (!screenBounds.IsEmpty && !Double.IsNaN(dockedYPosition))
            {
                // Inverse of GetYPositionForDockedOffset without its rounding, for example (250 -
                // 100) / 600 = 0.25. It divides by ActualHeight, not by the floored height in
                // screenBounds, and returns 0 for an empty area or NaN.
                offset = (dockedYPosition - screenBounds.Y) / this.ActualHeight;
            }
            return offset;
        }

        #region Log

        #region LogEnums
        /// <summary>
        /// Kinds of events passed to LogSidePanelSnapping.
        /// </summary>
        private enum SiELogAction
        {
            Close,
            ChangePosition,
            ChangeDocked
        }
        #endregion

        /// <summary>
        /// Acts only on SiCSidePanelWindow dockables whose PossibleDockAreas prints as SidePanels.
        /// </summary>
        private void LogSidePanelSnapping(SiELogAction action, SiIDockable docked)
        {
            //log only sidepanels
            if ((docked as SiCSidePanelWindow)?.PossibleDockAreas.ToString().Equals("SidePanels") == true)
            {
                // The title is read by reflection from a SelectionTarget property of the content,
                // with an empty string when that property or its value is missing.
                var title = (docked as ContentControl)?.Content.GetType().GetProperty("SelectionTarget")?.GetValue((docked as ContentControl).Content)?.ToString() ?? string.Empty;
                switch (action)
                {
                    case SiELogAction.Close:
                        break;
                    case SiELogAction.ChangePosition:
                        string logPosition = " Position: " + docked.GetBounds();
                        break;
                    case SiELogAction.ChangeDocked:
                        break;
                }
            }
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Setzt die Position des SidePanels passend zum geänderten Dock-Offset.
        /// </summary>
        private void Dockable_DockOffsetChanged(object sender, EventArgs e)
        {
            // Ignored while this area is itself moving or resizing dockables, so only offset
            // changes from elsewhere lead to a new position.
            if (!_ignoreBoundsChanged && !_ignoreChangesForUserResize)
            {
                SiIDockable changedDockable = sender as SiIDockable;
                Rect screenBounds = this.GetDockAreaScreenBounds();

                if (changedDockable != null && !screenBounds.IsEmpty)
                {
                    // Höhe der Bounds ändern
                    if (changedDockable.DockedOffset != null)
                    {
                        // Moves the dockable to the screen Y for its new offset at once, then
                        // queues a full arrange to resolve any overlaps.
                        changedDockable.SetLocation(changedDockable.GetBounds().X, this.GetYPositionForDockedOffset(changedDockable.DockedOffset, screenBounds));
                        this.ArrangeDockedDockablesOnIdle(true);
                    }
                }
            }
        }

        private void Dockable_LocationChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if ((changedDockable != null) && changedDockable.IsDocked && !_ignoreBoundsChanged && !_ignoreChangesForUserResize)
            {
                // Runs the translation arrange synchronously: it re-sorts by Y and shifts all
                // docked dockables by however far the area moved since the last arrange.
                this.ArrangeDockedDockables(false);
            }
        }

        /// <summary>
        /// Setzt die Größe der gedockten SidePanels.
        /// </summary>
        private void Dockable_SizeChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if ((changedDockable != null) && changedDockable.IsDocked && !_ignoreBoundsChanged && !_ignoreChangesForUserResize)
            {
                // Queued, so several size changes before the dispatcher reaches it lead to one
                // arrange.
                this.ArrangeDockedDockablesOnIdle(true);
            }
        }

        /// <summary>
        /// Setzt die Größe der gedockten SidePanels.
        /// </summary>
        private void Dockable_DesiredSizeChanged(object sender, EventArgs e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if ((changedDockable != null) && changedDockable.IsDocked)
            {
                // Unlike the size and location handlers, this one does not check the ignore flags.
                this.ArrangeDockedDockablesOnIdle(true);
            }
        }

        /// <summary>
        /// Korrigiert die zugewiesene Benutzergröße des SidePanels gegebenenfalls auf die Mindestgröße.
        /// </summary>
        private void Dockable_UserDefinedSizeChanged(object sender, SiCEventArgs<Rect> e)
        {
            SiIDockable changedDockable = sender as SiIDockable;
            if ((changedDockable != null) && changedDockable.IsDocked)
            {
                Rect screenBounds = GetDockAreaScreenBounds();
                // e.Data holds the bounds the user's resize proposes; the handler corrects them
                // and writes them back to e.Data at the end.
                Rect targetBounds = e.Data;

                if (!screenBounds.IsEmpty)
                {
                    // Die Reihenfolge nach YPosition ermitteln. Später wird die Höhe des Resizeobjekts an den oberen und unteren Dockable angepasst.
                    _dockables.Sort(YPositionComparison);

                    // A positive delta means the dockable grows; a delta within double.Epsilon of
                    // zero leaves the proposal uncorrected.
                    double deltaHeight = targetBounds.Height - changedDockable.GetBounds().Height;

                    if (Math.Abs(deltaHeight) > double.Epsilon)
                    {
                        bool isChangedDockableAlreadyPassed = false;
                        SiIDockable upperAffectedDockable = null;

                        // Für den fall, dass das letzte Element nicht am unteren Rand angeheftet ist, und zu groß ist.
                        if (!_dockedDockables.Any(docked => docked.GetBounds().Y > changedDockable.GetBounds().Y) && //Letztes Element
                            targetBounds.Bottom > screenBounds.Y + this.ActualHeight)
                        {
                            // The lowest docked dockable growing past the area bottom is cut to
                            // end at the bottom, never below MinReservedArea; with area Y 0 and
                            // ActualHeight 800, target Y 650 with height 200 becomes height 150.
                            targetBounds.Height = Math.Max(screenBounds.Y + this.ActualHeight - targetBounds.Y, MinReservedArea);
                        }
                        //Wenn Größe wesentlich zu klein und kein angrenzendes sichtbares Element oben ist, so wird nur die Höhe wieder hochgesetzt.
                        else if (targetBounds.Height < MinReservedArea)
                        {
                            if (changedDockable.GetBounds().Y - targetBounds.Y > double.Epsilon)
                            {
                                // Proposed height under the floor: if the top moved up, it is set
                                // so the dockable keeps its current bottom. In either case the
                                // height becomes MinReservedArea.
                                targetBounds.Y = changedDockable.GetBounds().Bottom - MinReservedArea;
                            }
                            targetBounds.Height = MinReservedArea;
                        }
                        else
                        {
                            // Walks docked dockables top to bottom. Those before the resized one
                            // record the nearest neighbour above, the resized one is clamped
                            // against that neighbour, and the first one after it may give or take
                            // height, which ends the walk.
                            foreach (SiIDockable docked in _dockedDockables)
                            {
                                if ((upperAffectedDockable == null) && (targetBounds.Top < screenBounds.Y))
                                {
                                    // With no neighbour above yet, a top dragged above the area is
                                    // pinned to the area top and the height stretched to the
                                    // current bottom.
                                    targetBounds.Y = screenBounds.Y;
                                    targetBounds.Height = Math.Max(changedDockable.GetBounds().Bottom - screenBounds.Y, MinReservedArea);
                                }

                                // The next dockable below takes part only when its top lies within
                                // 2.2 units of the resized dockable's current or proposed bottom;
                                // otherwise the walk stops and nothing below changes.
                                if (isChangedDockableAlreadyPassed)
                                {
                                    //Angrenzende, unsichtbare Elemente zunächst überspringen.
                                    if (!(docked.GetBounds().Top - changedDockable.GetBounds().Bottom <= 2.2) &&
                                        !(docked.GetBounds().Top - targetBounds.Bottom <= 2.2))
                                    {
                                        //Beenden wenn man schon unterschritten hat.
                                        break;
                                    }
                                    // Set while the neighbour is changed, so the size, location
                                    // and offset handlers return early for the events this raises.
                                    _ignoreChangesForUserResize = true;

                                    Rect dockedBounds = docked.GetBounds();

                                    //Falls auf runtergeschoben werden kann.
                                    if (docked.GetBounds().Height - deltaHeight >= MinReservedArea - 0.5)
                                    {
                                        // The neighbour can absorb the change if its height minus
                                        // the delta stays at least MinReservedArea minus 0.5. Its
                                        // new height runs from the proposed bottom to its own
                                        // bottom, at least MinReservedArea.
                                        double desiredHeight = docked.GetDesiredSize().Height;
                                        double desiredShiftedDockedHeight = Math.Max(dockedBounds.Bottom - targetBounds.Bottom, MinReservedArea);
                                        if (deltaHeight < 0 && desiredShiftedDockedHeight > desiredHeight)
                                        {
                                            // When the resized dockable shrinks and the neighbour
                                            // would grow past its desired height, the neighbour
                                            // instead takes its desired height anchored at its
                                            // bottom and loses its user-defined size, leaving a
                                            // gap above it.
                                            docked.SetSize(docked.GetBounds().Width, desiredHeight);
                                            docked.SetLocation(dockedBounds.X, dockedBounds.Bottom - docked.GetBounds().Height);
                                            docked.DockedOffset = GetDockOffsetForYPosition(docked.GetBounds().Y, screenBounds);
                                            docked.UserDefinedSize = null;
                                        }
                                        else
                                        {
                                            // Otherwise the neighbour fills from the proposed
                                            // bottom to its own bottom and keeps that as its
                                            // user-defined size, and the resized dockable ends
                                            // where the neighbour now starts. For a resized
                                            // dockable at 100..300 growing to 250 against a
                                            // neighbour at 300..500, the neighbour becomes
                                            // 350..500 and the resized one stays 250 high.
                                            docked.SetSize(dockedBounds.Width, desiredShiftedDockedHeight);
                                            docked.SetLocation(dockedBounds.X, dockedBounds.Bottom - docked.GetBounds().Height);
                                            docked.DockedOffset = GetDockOffsetForYPosition(docked.GetBounds().Y, screenBounds);
                                            targetBounds.Height = Math.Floor(Math.Max(docked.GetBounds().Y - targetBounds.Y, MinReservedArea));
                                            docked.UserDefinedSize = new Size(dockedBounds.Width, desiredShiftedDockedHeight);
                                        }
                                    }
                                    //Falls aufgeschoben werden soll.
                                    else if (deltaHeight > 0)
                                    {
                                        if (docked.GetBounds().Height - deltaHeight < MinReservedArea)
                                        {
                                            // A neighbour that would drop below the floor is held
                                            // at MinReservedArea at its bottom, and the resized
                                            // dockable is cut to end one unit above it.
                                            docked.SetSize(docked.GetBounds().Width, MinReservedArea);
                                            docked.SetLocation(docked.GetBounds().Left, dockedBounds.Bottom - docked.GetBounds().Height);
                                            docked.UserDefinedSize = new Size(docked.GetBounds().Width, MinReservedArea);
                                            targetBounds.Height = Math.Floor(Math.Max(
                                             docked.GetBounds().Bottom - docked.GetBounds().Height - changedDockable.GetBounds().Y - 1,
                                             MinReservedArea));
                                        }
                                    }

                                    _ignoreChangesForUserResize = false;
                                    LogSidePanelSnapping(SiELogAction.ChangePosition, docked);
                                    // Only the first adjacent neighbour below is adjusted.
                                    break;
                                }
                                else if (ReferenceEquals(docked, changedDockable))
                                {
                                    // On reaching the resized dockable, a top dragged into the
                                    // dockable above is pushed back to that dockable's bottom, and
                                    // the height is stretched to the current bottom.
                                    isChangedDockableAlreadyPassed = true;
                                    if (upperAffectedDockable != null)
                                    {
                                        if (targetBounds.Top - upperAffectedDockable.GetBounds().Bottom < 0)
                                        {
                                            targetBounds.Y = upperAffectedDockable.GetBounds().Bottom;
                                            targetBounds.Height = Math.Max(changedDockable.GetBounds().Bottom - targetBounds.Y, MinReservedArea);
                                        }
                                    }
                                }
                                else
                                {
                                    // Last docked dockable above the resized one seen so far.
                                    upperAffectedDockable = docked;
                                }
                            }
                        }
                    }

                    // Setze Y Position des Resizing-Objekts auf die neue Position innerhalb des Parents
                    changedDockable.DockedOffset = GetDockOffsetForYPosition(targetBounds.Y, screenBounds);
                    // SetBounds applies the corrected rectangle after the offset was stored from
                    // the same Y.
                    changedDockable.SetBounds(targetBounds);

                    this.LogSidePanelSnapping(SiELogAction.ChangePosition, changedDockable);
                }
                // Written back even when the area has no bounds, in which case the proposal is
                // returned unchanged.
                e.Data = targetBounds;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein <see cref="SiIDockable"/>-Objekt das Andocken beantragt.
        /// </summary>
        private void Dockable_DockRequested(object sender, SiCEventArgs<bool> e)
        {
            SiIDockable dockable = sender as SiIDockable;
            // The requester reads e.Data to learn whether docking at its current position is
            // allowed.
            e.Data = CanDockAtCurrentPosition(dockable);
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein <see cref="SiIDockable"/>-Objekt die Darstellung der Andockvorschau
        /// beantragt.
        /// </summary>
        /// <param name="sender">Fenster, das die Vorschau anfordert.</param>
        /// <param name="activatePreview">Andockvorschau anzeigen oder ausblenden?</param>
        private void Dockable_DockPreviewRequested(object sender, bool activatePreview)
        {
            SiIDockable dockable = sender as SiIDockable;
            if (dockable != null)
            {
                if (activatePreview)
                {
                    this.ShowPreview(dockable);
                }
                else
                {
                    // Hiding only clears IsDockPreviewActive; ShowPreviewLine keeps its last
                    // value.
                    this.SetCurrentValue(IsDockPreviewActiveProperty, false);
                }
            }
        }

        private void Dockable_DockedChanged(object sender, EventArgs e)
        {
            SiIDockable dockable = sender as SiIDockable;
            // Refreshed first, so every enumeration below reflects the new docked state.
            _dockedDockables = _dockables.Where(docked => docked.IsDocked);
            _lastDocked = dockable;

            Rect screenBounds = this.GetDockAreaScreenBounds();
            // Keeps the location, size and offset handlers from reacting while sizes and offsets
            // are set here.
            _ignoreBoundsChanged = true;

            if (dockable.IsDocked)
            {
                if (!screenBounds.IsEmpty)
                {
                    if (dockable.DockedOffset == null)
                    {
                        // A first dock stores the current relative position; Y 400 in an area at
                        // 100 with ActualHeight 600 gives 0.5.
                        dockable.DockedOffset = (dockable.GetBounds().Y - screenBounds.Y) / this.ActualHeight;
                    }

                    // Wird im ArrangeDockedDockables gecoverd.
                    if (dockable.UserDefinedSize != null)
                    {
                        // A remembered user-defined size is applied right away; the queued arrange
                        // then fits it in.
                        dockable.SetSize(dockable.UserDefinedSize.Value.Width, dockable.UserDefinedSize.Value.Height);
                    }
                }
            }
            else
            {
                if (dockable != null)
                {
                    // Undocking drops the offset so a later dock measures it again, and the
                    // remaining docked dockables recompute their sizes.
                    dockable.DockedOffset = null;
                    this.LogSidePanelSnapping(SiELogAction.ChangeDocked, dockable);
                }
                this.RefreshDockedDockablesSize();
            }

            // Queued, so it runs after this handler has finished and reset the flags and
            // _lastDocked.
            this.ArrangeDockedDockablesOnIdle(true);

            // Aktualisiere die Y-Location der gedockten Dockables
            if (!screenBounds.IsEmpty)
            {
                foreach (SiIDockable docked in _dockedDockables)
                {
                    // Offsets of all docked dockables are taken from their current bounds before
                    // the queued arrange moves them; that arrange stores them again for the ones
                    // it moves.
                    docked.DockedOffset = (docked.GetBounds().Y - screenBounds.Y) / this.ActualHeight;
                }
            }

            this.SetCurrentValue(IsDockPreviewActiveProperty, false);
            _ignoreBoundsChanged = false;
            _lastDocked = null;
        }

        /// <summary>
        /// Wird aufgerufen, wenn ein <see cref="SiIDockable"/>-Objekt geschlossen wird.
        /// </summary>
        private void Dockable_Closed(object sender, EventArgs e)
        {
            SiIDockable closedDockable = sender as SiIDockable;
            if (closedDockable.IsDocked)
            {
                // Docked dockables are logged before removal; RemoveDockable then unregisters the
                // handlers and, for a docked one, rearranges the rest.
                LogSidePanelSnapping(SiELogAction.Close, closedDockable);
            }
            this.RemoveDockable(closedDockable);
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the main window shifts the docked dockables by the area's movement without
            // resizing them.
            ArrangeDockedDockables(false);
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A main-window resize runs the full arrange synchronously but keeps stored offsets,
            // so dockables return to the same fractions of the height.
            ArrangeDockedDockables(true, false);
        }
        #endregion

        /// <summary>
        /// Entfernt die EventHandler, nachdem das Control unsichtbar gemacht wird.
        /// </summary>
        private void SiCDockArea_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current?.MainWindow != null)
            {
                // Detaches the handlers that SiCDockArea_Loaded attached; otherwise the main
                // window would keep calling into an unloaded area.
                Application.Current.MainWindow.LocationChanged -= MainWindow_LocationChanged;
                Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            }
        }

        /// <summary>
        /// Registriert die EventHandler am Hauptfenster.
        /// </summary>
        private void SiCDockArea_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current?.MainWindow != null)
            {
                // If there is no main window at load time, window moves and resizes are not
                // tracked until the next load.
                Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
                Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // due to resizing of "ExpandableContainer" the size need to be refreshed here
            if (sizeInfo.PreviousSize.Height < sizeInfo.NewSize.Height)
            {
                // Only growth in height refreshes the docked sizes first, so the dockables can use
                // the extra room.
                RefreshDockedDockablesSize();
            }

            // Runs synchronously and keeps stored offsets, like a main-window resize. It also
            // clears _isArrangeEnqueued, while any arrange already queued still runs later.
            ArrangeDockedDockables(true, false);
        }
    }
}
