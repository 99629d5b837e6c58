/*
 * Implements a toggle button whose banner expands and collapses through two visual states, and
 * which can be told to take keyboard focus. Whether the banner is out is held in IsBannerExpanded,
 * and every change of it, as well as every template load, reaches the visual state manager through
 * UpdateStates. Mouse enter and leave, the toggle click and the checked and unchecked handlers all
 * write that property. IsBannerExpandedCompletely and the current theme style from
 * SiCThemeSettings decide which of those handlers expand and which collapse. The flag content,
 * geometry, size, lock icon and selection properties have no change handling in this class.
 */
using FenraNo.Manager;
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Diese Klasse stellt einen ToggleButton dar der Bannerähnlich funktioniert.
    /// </summary>
    [TemplateVisualState(GroupName = TemplateStateGroup, Name = TemplateStateNameExpanded)]
    [TemplateVisualState(GroupName = TemplateStateGroup, Name = TemplateStateNameCollapsed)]
    public class SiCBannerToggleButton : SiCToggleButton
    {
        #region Constants
        /// <summary>
        /// These names must match the visual states and the group in the control template and the
        /// TemplateVisualState attributes above; GoToState returns false and changes nothing if the
        /// template has no state of that name.
        /// </summary>
        private const string TemplateStateNameExpanded = "STATE_Expanded";
        private const string TemplateStateNameCollapsed = "STATE_Collapsed";
        private const string TemplateStateGroup = "GROUP_BannerState"; 
        #endregion

        #region Fields
        /// <summary> DependencyProperty für "IsBannerExpanded" </summary>
        public static readonly DependencyProperty IsBannerExpandedProperty; 
        /// <summary> DependencyProperty für "IsBannerExpandedCompletely"  </summary>  
        public static readonly DependencyProperty IsBannerExpandedCompletelyProperty; 
        /// <summary> DependencyProperty für "IsContentVisibleWithContentPath" </summary>  
        public static readonly DependencyProperty IsContentVisibleWithContentPathProperty;
        /// <summary> DependencyProperty für "FlagContent"  </summary>  
        public static readonly DependencyProperty FlagContentProperty;
        /// <summary>  DependencyProperty für "FlagContentGeometry"  </summary>  
        public static readonly DependencyProperty FlagContentGeometryProperty;
        /// <summary> DependencyProperty für "FlagContentGeometryWidth"  </summary>  
        public static readonly DependencyProperty FlagContentGeometryWidthProperty;
        /// <summary> DependencyProperty für "FlagContentGeometryHeight" </summary>  
        public static readonly DependencyProperty FlagContentGeometryHeightProperty;
        /// <summary> DependencyProperty für "CheckedFlagContent" </summary>  
        public static readonly DependencyProperty CheckedFlagContentProperty;
        /// <summary> DependencyProperty für "CheckedFlagContentGeometry" </summary>  
        public static readonly DependencyProperty CheckedFlagContentGeometryProperty;
        /// <summary> DependencyProperty für "CheckedFlagContentGeometryWidth" </summary>  
        public static readonly DependencyProperty CheckedFlagContentGeometryWidthProperty;
        /// <summary> DependencyProperty für "CheckedFlagContentGeometryHeight" </summary>  
        public static readonly DependencyProperty CheckedFlagContentGeometryHeightProperty;
        /// <summary> DependencyProperty für "SetFocusSwitch" </summary>  
        public static readonly DependencyProperty SetFocusSwitchProperty;
        /// <summary> DependencyProperty für "ShowLockIconCurrentState" </summary>  
        public static readonly DependencyProperty ShowLockIconCurrentStateProperty;
        /// <summary> DependencyProperty für "IsSelected" </summary>  
        public static readonly DependencyProperty IsSelectedProperty; 
        #endregion

        #region Properties
        /// <summary>
        /// Gibt zurück oder setzt einen Wert der es ermöglicht den Button als Banner zu expandieren True oder zu collapsen False.
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt einen Wert der es ermöglicht den Button als Banner zu expandieren True oder zu collapsen False.")]
        public bool IsBannerExpanded
        {
            get { return (bool)this.GetValue(IsBannerExpandedProperty); }
            set { this.SetValue(IsBannerExpandedProperty, value); }
        }
        /// <summary>
        /// Change callback registered for IsBannerExpandedProperty in the static constructor. WPF
        /// runs it for every real change of the value, whether the change comes from code in this
        /// class, from a binding or from XAML, so the visual state always follows the property.
        /// </summary>
        private static void IsBannerExpandedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCBannerToggleButton sib = sender as SiCBannerToggleButton;
            if (sib != null)
            {
                sib.UpdateStates();
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der angibt,  ob das Banner komplett die ganze Zeit ausgefahren werden soll True oder nicht False.
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt,  ob das Banner komplett die ganze Zeit ausgefahren werden soll True oder nicht False.")]
        public bool IsBannerExpandedCompletely
        {
            get { return (bool)this.GetValue(IsBannerExpandedCompletelyProperty); }
            set { this.SetValue(IsBannerExpandedCompletelyProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der angibt, ob der ContentPath zusammen mit den Content angezeigt werden soll True oder nicht False.
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob der ContentPath zusammen mit den Content angezeigt werden soll True oder nicht False.")]
        public bool IsContentVisibleWithContentPath
        {
            get { return (bool)this.GetValue(IsContentVisibleWithContentPathProperty); }
            set { this.SetValue(IsContentVisibleWithContentPathProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt des Fähnchens bei einem Banner. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt den visuellen Inhalt des Fähnchens bei einem Banner. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public Object FlagContent
        {
            get { return (Object)this.GetValue(FlagContentProperty); }
            set { this.SetValue(FlagContentProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property FlagContent leer ist. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property FlagContent leer ist. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public Geometry FlagContentGeometry
        {
            get { return (Geometry)this.GetValue(FlagContentGeometryProperty); }
            set { this.SetValue(FlagContentGeometryProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Breite für die FlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die entsprechende Breite für die FlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public double FlagContentGeometryWidth
        {
            get { return (double)this.GetValue(FlagContentGeometryWidthProperty); }
            set { this.SetValue(FlagContentGeometryWidthProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Höhe für die FlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die entsprechende Höhe für die FlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public double FlagContentGeometryHeight
        {
            get { return (double)this.GetValue(FlagContentGeometryHeightProperty); }
            set { this.SetValue(FlagContentGeometryHeightProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt des Fähnchens bei einem Banner. Wird nur verwendet, wenn StylePattern auf Banner steht. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt den visuellen Inhalt des Fähnchens bei einem Banner. Wird nur verwendet, wenn StylePattern auf Banner steht. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public Object CheckedFlagContent
        {
            get { return (Object)this.GetValue(CheckedFlagContentProperty); }
            set { this.SetValue(CheckedFlagContentProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property CheckedFlagContent leer ist. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property CheckedFlagContent leer ist. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public Geometry CheckedFlagContentGeometry
        {
            get { return (Geometry)this.GetValue(CheckedFlagContentGeometryProperty); }
            set { this.SetValue(CheckedFlagContentGeometryProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Breite für die CheckedFlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die entsprechende Breite für die CheckedFlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public double CheckedFlagContentGeometryWidth
        {
            get { return (double)this.GetValue(CheckedFlagContentGeometryWidthProperty); }
            set { this.SetValue(CheckedFlagContentGeometryWidthProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Höhe für die CheckedFlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt die entsprechende Höhe für die CheckedFlagContentGeometry. Wird nur verwendet, wenn StylePattern auf Banner steht.")]
        public double CheckedFlagContentGeometryHeight
        {
            get { return (double)this.GetValue(CheckedFlagContentGeometryHeightProperty); }
            set { this.SetValue(CheckedFlagContentGeometryHeightProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
        public bool SetFocusSwitch
        {
            get { return (bool)this.GetValue(SetFocusSwitchProperty); }
            set { this.SetValue(SetFocusSwitchProperty, value); }
        }

        /// <summary>
        /// Works as a push switch. WPF calls this only when the value actually changes, so a caller
        /// that wants to focus the button a second time must set the property back to false before
        /// setting it to true again.
        /// </summary>
        private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCBannerToggleButton sbtn = sender as SiCBannerToggleButton;
            // Focus is requested only when the new value is true and the button is enabled and
            // focusable. Setting false, or setting true on a disabled button, does nothing here,
            // yet the value stays true, so a later true assignment will not fire this callback.
            if (sbtn != null && args.NewValue != null && (bool)args.NewValue == true && sbtn.IsEnabled == true && sbtn.Focusable == true)
            {
                sbtn.Focus();
            }
        }

        /// <summary>
        /// Zeigt das Lock Icon im aktuellen Zustand des Parameters. Wenn false, dann wird der anzunehmende Zustand angezeigt.
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Zeigt das Lock Icon im aktuellen Zustand des Parameters. Wenn false, dann wird der anzunehmende Zustand angezeigt.")]
        public bool ShowLockIconCurrentState
        {
            // Like IsSelected, this property is registered without a change callback and is never
            // read in this class, so changing it has effect only through whatever binds to it.
            get { return (bool)GetValue(ShowLockIconCurrentStateProperty); }
            set { SetValue(ShowLockIconCurrentStateProperty, value); }
        }


        /// <summary>
        /// Steuert ob das Button selektiert wird
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Steuert ob das Button selektiert wird")]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Standardkonstruktor des SiCBannerToggleButton.
        /// </summary>
        public SiCBannerToggleButton()
        {
        }

        /// <summary>
        /// Static-Konstruktor des SiCBannerToggleButton.
        /// </summary>
        static SiCBannerToggleButton()
        {
            #region DependencyProperties

            // Among these registrations only IsBannerExpanded and SetFocusSwitch have callbacks.
            // Both banner flags default to false, so a new button starts collapsed and
            // IsBannerExpandedCompletely does not hold it open.
            IsBannerExpandedProperty = DependencyProperty.Register("IsBannerExpanded", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsBannerExpandedChanged)));
            IsBannerExpandedCompletelyProperty = DependencyProperty.Register("IsBannerExpandedCompletely", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false));
            IsContentVisibleWithContentPathProperty = DependencyProperty.Register("IsContentVisibleWithContentPath", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false));
            // Registered without metadata, so FlagContent and the geometry properties below
            // default to null.
            FlagContentProperty = DependencyProperty.Register("FlagContent", typeof(Object), typeof(SiCBannerToggleButton));
            FlagContentGeometryProperty = DependencyProperty.Register("FlagContentGeometry", typeof(Geometry), typeof(SiCBannerToggleButton));
            // The default must be the double literal 15.0, because a dependency property rejects a
            // default whose type differs from the registered type. An int 15 would make this
            // registration throw when the type is first used.
            FlagContentGeometryWidthProperty = DependencyProperty.Register("FlagContentGeometryWidth", typeof(double), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(15.0));
            FlagContentGeometryHeightProperty = DependencyProperty.Register("FlagContentGeometryHeight", typeof(double), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(15.0));
            CheckedFlagContentProperty = DependencyProperty.Register("CheckedFlagContent", typeof(Object), typeof(SiCBannerToggleButton));
            CheckedFlagContentGeometryProperty = DependencyProperty.Register("CheckedFlagContentGeometry", typeof(Geometry), typeof(SiCBannerToggleButton));
            CheckedFlagContentGeometryWidthProperty = DependencyProperty.Register("CheckedFlagContentGeometryWidth", typeof(double), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(15.0));
            CheckedFlagContentGeometryHeightProperty = DependencyProperty.Register("CheckedFlagContentGeometryHeight", typeof(double), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(15.0));
            // BindsTwoWayByDefault lets a binding without an explicit mode write the stored value
            // back to its source. The source therefore sees the switch as still pressed until
            // something resets it to false.
            SetFocusSwitchProperty = DependencyProperty.Register("SetFocusSwitch", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SetFocusSwitchPropertyChanged)));
            ShowLockIconCurrentStateProperty = DependencyProperty.Register("ShowLockIconCurrentState", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false));
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata(false));
            // Overriding the default style key makes WPF look up the theme style keyed by this
            // type instead of the one for the base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCBannerToggleButton), new FrameworkPropertyMetadata((typeof(SiCBannerToggleButton))));

            #endregion
        }
        #endregion

        #region Methoden
        /// <summary>
        /// Aktualisiert den SiCBannerToggleButton.
        /// </summary>
        private void UpdateStates()
        {
            // Transitions are animated. Before a template is applied there are no states to go to,
            // which is why OnApplyTemplate calls this again.
            if (IsBannerExpanded)
            {
                VisualStateManager.GoToState(this, TemplateStateNameExpanded, true);
            }
            else
            {
                VisualStateManager.GoToState(this, TemplateStateNameCollapsed, true);
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der StateIsCHecked Zustand des Buttons sich ändert.
        /// </summary>
        private void CheckedStateChanged()
        {
            // Keeps the banner open while IsBannerExpandedCompletely is set and the button is
            // unchecked; otherwise any change of the checked state collapses an open banner.
            // IsChecked is nullable, so an indeterminate null is not false and takes the collapse
            // branch. Example: with the flag set, unchecking expands the banner and checking
            // collapses it; with the flag cleared, both collapse it.
            if (IsBannerExpandedCompletely && IsChecked == false)
            {
                IsBannerExpanded = true;
            }
            else if (IsBannerExpanded == true)
            {
                IsBannerExpanded = false;
            }
        }

        /// <summary>
        /// Löst das Toggle Verhalten aus. IsBannerExpanded und wenn Banner ausgefahren wird, dann wird IsChecked auf True gesetzt.  
        /// </summary>
        protected override void OnToggle()
        {
            // While AutoToggle is false a click changes nothing, neither the banner nor the
            // checked state. With a collapsed banner the first click only expands it, except in
            // the Fluent style, where the click also toggles at once. With an expanded banner the
            // click toggles normally.
            if (AutoToggle)
            {
                if (!IsBannerExpanded)
                {
                    IsBannerExpanded = true;
                    // If the base toggle changes IsChecked, OnChecked or OnUnchecked runs
                    // CheckedStateChanged before this returns. Example in Fluent: the banner is
                    // collapsed and the button unchecked, so a click sets IsBannerExpanded to
                    // true, and checking then collapses it again; the button ends up checked with
                    // its banner collapsed.
                    if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                    {
                        base.OnToggle();
                    }
                }
                else
                {
                    // In the non-Fluent styles the mouse-enter handler has usually expanded the
                    // banner already, so pointer clicks normally land here. A keyboard toggle
                    // without hovering can still reach the collapsed branch first, and then one
                    // press only expands the banner.
                    base.OnToggle();
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn das IsChecked = False gesetzt wird
        /// </summary>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            // The base call raises the Unchecked event first, so its handlers run before the
            // banner reacts to the new state.
            base.OnUnchecked(e);
            CheckedStateChanged();
        }

        /// <summary>
        /// Wird aufgerufen wenn das IsChecked = True gesetzt wird
        /// </summary>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        protected override void OnChecked(RoutedEventArgs e)
        {
            // Same order as in OnUnchecked: Checked handlers see the banner as it was before this
            // change.
            base.OnChecked(e);
            CheckedStateChanged();
        }

        /// <summary>
        /// Wird aufgerufen wenn der Mauscursor das Element betritt
        /// </summary>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Only the non-Fluent styles open the banner on hover. In Fluent it opens only through
            // OnToggle or through code that sets IsBannerExpanded.
            if (SiCThemeSettings.CurrentControlStyle != EControlStyle.Fluent)
            {
                IsBannerExpanded = true;
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn der Mauscursor das Element verlaesst
        /// </summary>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // An unchecked button with IsBannerExpandedCompletely keeps its banner out when the
            // pointer leaves. In every other case leaving collapses it, including the Fluent style
            // and a null IsChecked.
            if (IsBannerExpandedCompletely && IsChecked == false)
            {
                return;
            }

            IsBannerExpanded = false;
        }

        /// <summary>
        /// Wird aufgerufen wenn das Control das VisualTree geladen hat.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Calling UpdateStates after the base lets the new template's states match an
            // IsBannerExpanded value set before the template existed. Without this call, a banner
            // expanded from XAML would not show as expanded until the value changed again.
            base.OnApplyTemplate();
            //Template wurde geladen
            this.UpdateStates();
        }
        #endregion
    }
}
