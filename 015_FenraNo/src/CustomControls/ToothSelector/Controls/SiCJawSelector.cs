/*
 * Represents a jaw as a SiCToggleButton-derived selector; like the jaw button, it reports
 * completed clicks to the controller, but it passes true as the third argument. Setting Jaw
 * rebinds DataContext one-way to the controller's Jaws entry for that jaw, so bindings in the
 * template read per-jaw state from the controller. JawGeometry is coerced from application
 * resources. A checked upper or lower jaw maps to a model geometry and an unchecked selector to an
 * add-jaw geometry. Keys that cannot be resolved fall back to the FLAT_Dummy resource. IsVisible
 * and IsChecked changes re-run the coercion.
 */
using FenraNo.CustomControls.ToothSelector.Model;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace FenraNo.CustomControls.ToothSelector.Controls
{
    internal class SiCJawSelector : SiCToggleButton
    {
        #region Field

        // user control state

        public static readonly DependencyProperty SelectionStateProperty;

        /// <summary>
        /// Defaults to SiEToothRestorationType.None.
        /// </summary>
        public static readonly DependencyProperty ToothRestorationTypeProperty;

        /// <summary>
        /// Setting Jaw also replaces the DataContext binding through JawPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty JawProperty;

        /// <summary>
        /// Its effective value always comes from JawGeometryCoerceValue, never from the value set
        /// directly.
        /// </summary>
        public static readonly DependencyProperty JawGeometryProperty;

        /// <summary>
        /// Set when a press starts over the control; cleared on every release.
        /// </summary>
        private bool isMouseButtonDown;

        /// <summary>
        /// Updated by the enter and leave overrides; both press start and click report require it.
        /// </summary>
        private bool isMouseOverButton;
        #endregion

        #region Constructor

        static SiCJawSelector()
        {
            SelectionStateProperty = DependencyProperty.Register("SelectionState", typeof(SiEToothSelectionState), typeof(SiCJawSelector),
                                                new FrameworkPropertyMetadata(SiEToothSelectionState.Ignore));

            ToothRestorationTypeProperty = DependencyProperty.Register("ToothRestorationType", typeof(SiEToothRestorationType),
                                                typeof(SiCJawSelector), new FrameworkPropertyMetadata(SiEToothRestorationType.None));

            // The changed callback fires only on a change away from eVTN_Unknown, so the
            // DataContext binding exists only once Jaw is actually assigned.
            JawProperty = DependencyProperty.Register("Jaw", typeof(SiEVirtualToothNumber), typeof(SiCJawSelector),
                                                            new FrameworkPropertyMetadata(SiEVirtualToothNumber.eVTN_Unknown, JawPropertyChanged));

            JawGeometryProperty = DependencyProperty.Register("JawGeometry", typeof(Geometry), typeof(SiCJawSelector),
                                                new FrameworkPropertyMetadata(null, null, JawGeometryCoerceValue));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCJawSelector),
                     new FrameworkPropertyMetadata(typeof(SiCJawSelector)));

        }

        #endregion

        #region Property Handling
        /// <summary>
        /// Gets a value indicating whether this instance is cerec mode.
        /// </summary>
        /// <value><c>true</c> if this instance is cerec mode; otherwise, <c>false</c>.</value>
        public bool IsCerecMode
        {
            // Reads the controller's static mode on each access; it is a plain property, so
            // bindings get no notification when the mode changes.
            get { return SiCToothSelectorController.ToothSelectorDisplayMode == SiEToothSelectorDisplayMode.CERECMode; }
        }

        #endregion

        #region Mouse Events

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            this.isMouseOverButton = true;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            this.isMouseOverButton = false;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseOverButton && !this.isMouseButtonDown)
            {
                this.isMouseButtonDown = true;
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseButtonDown && this.isMouseOverButton)
            {
                // The third argument is true here, where SiCJawButton passes false; the second is
                // true for a left click.
                SiCToothSelectorController.Instance.NotifyJawClicked((int)this.Jaw, e.ChangedButton.Equals(System.Windows.Input.MouseButton.Left), true);
            }
            // Cleared on every release, so a release after leaving the control reports nothing.
            this.isMouseButtonDown = false;
        }

        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseOverButton && !this.isMouseButtonDown)
            {
                this.isMouseButtonDown = true;
            }
        }

        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseButtonDown && this.isMouseOverButton)
            {
                // ChangedButton is Right here, so the second argument is false.
                SiCToothSelectorController.Instance.NotifyJawClicked((int)this.Jaw, e.ChangedButton.Equals(System.Windows.Input.MouseButton.Left), true);
            }
            this.isMouseButtonDown = false;
        }
        #endregion

        #region Properties

        public SiEToothSelectionState SelectionState
        {
            get { return (SiEToothSelectionState)this.GetValue(SelectionStateProperty); }
            set { this.SetValue(SelectionStateProperty, value); }
        }

        public SiEToothRestorationType ToothRestorationType
        {
            get { return (SiEToothRestorationType)this.GetValue(ToothRestorationTypeProperty); }
            set { this.SetValue(ToothRestorationTypeProperty, value); }
        }

        public SiEVirtualToothNumber Jaw
        {
            get { return (SiEVirtualToothNumber)GetValue(JawProperty); }
            set { SetValue(JawProperty, value); }
        }

        #region Jaw
        /// <summary>
        /// string.Format writes the enum by name, e.g. Jaws[eVTN_UpperJaw], with the controller
        /// instance as source. Each new Jaw value replaces the previous DataContext binding. The
        /// type check guards the cast on the last line.
        /// </summary>
        protected static void JawPropertyChanged(DependencyObject d,
                                    DependencyPropertyChangedEventArgs e)
        {
            if (d is SiCJawSelector)
            {
                var binding = new Binding(string.Format("Jaws[{0}]", e.NewValue))
                {
                    Source = SiCToothSelectorController.Instance,
                    Mode = BindingMode.OneWay
                };
                ((SiCJawSelector)d).SetBinding(SiCJawSelector.DataContextProperty, binding);
            }
        }
        #endregion

        #region JawGeometry
        public Geometry JawGeometry
        {
            get { return (Geometry)GetValue(JawGeometryProperty); }
            set { SetValue(JawGeometryProperty, value); }
        }

        /// <summary>
        /// Example: checked lower jaw gives "FLAT_eMIF_ModelLowerJawCEREC"; checked with an unknown
        /// jaw gives "FLAT_Dummy"; unchecked gives "FLAT_RestorationSelector_AddJaw" for any jaw.
        /// The dummy resource is looked up on every call, before any key is chosen.
        /// </summary>
        private static object JawGeometryCoerceValue(DependencyObject d, object baseValue)
        {
            const string resourceKeyDummy = "FLAT_Dummy";
            object dummyObject = Application.Current.TryFindResource(resourceKeyDummy);
            object result = DependencyProperty.UnsetValue;
            var jawSelector = d as SiCJawSelector;
            if (jawSelector != null)
            {
                string resourceKey;
                string resourceJawVariation = null;
                // define keys to find resources (depending on visible state)
                if (jawSelector.IsChecked == true)
                {
                    switch (jawSelector.Jaw)
                    {
                        case (SiEVirtualToothNumber.eVTN_UpperJaw):
                            resourceJawVariation = "Upper";
                            break;

                        case (SiEVirtualToothNumber.eVTN_LowerJaw):
                            resourceJawVariation = "Lower";
                            break;
                    }

                    // Only the upper and lower jaw values produce a model key; any other Jaw falls
                    // back to the dummy key.
                    if (resourceJawVariation != null)
                    {
                        resourceKey = "FLAT_eMIF_Model" + resourceJawVariation + "JawCEREC";
                    }
                    else
                    {
                        resourceKey = resourceKeyDummy;
                    }
                }
                else
                {
                    resourceKey = "FLAT_RestorationSelector_AddJaw";
                }
                // A missing resource falls back to the dummy geometry; if that is missing too, the
                // result is null.
                result = (Application.Current.TryFindResource(resourceKey) ?? dummyObject);
            }

            return (Geometry)result;
        }

        #endregion
        #endregion

        #region Dependency Properties Changed

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // update visible state
            var property = e.Property;
            // Re-coerces JawGeometry when the checked state or visibility changes, which switches
            // between the add-jaw and model geometries.
            if (property == System.Windows.UIElement.IsVisibleProperty || property == System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty)
            {
                this.CoerceValue(JawGeometryProperty);
            }
        }
        #endregion
    }
}
