/*
 * Represents one jaw as a toggle button and reports completed clicks on it to the shared
 * SiCToothSelectorController instance. A click counts only when both press and release happen
 * while the pointer is over the button, which two private flags track across the mouse overrides.
 * The JawImage value ignores whatever is set. A coerce callback rebuilds it from the controller's
 * static display mode, the Jaw value and, in inLabMode, the checked state, and looks the result up
 * among application resources. Changes to IsVisible or IsChecked re-run that coercion so the image
 * follows the button's state.
 */
using FenraNo.CustomControls.ToothSelector.Model;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FenraNo.CustomControls.ToothSelector.Controls
{
    public class SiCJawButton : ToggleButton
    {
        #region Fields
        /// <summary>
        /// Which jaw this button stands for. Its integer value goes to the controller on click, and
        /// it picks the "OK" or "UK" part of the image resource key.
        /// </summary>
        public static readonly DependencyProperty JawProperty;

        public static readonly DependencyProperty JawImageProperty;

        /// <summary>
        /// Set when a press starts over the control. Cleared on every release, whether or not a
        /// click was reported.
        /// </summary>
        private bool isMouseButtonDown;

        /// <summary>
        /// Maintained by the enter and leave overrides. It gates both the start of a press and the
        /// report on release.
        /// </summary>
        private bool isMouseOverButton;

        #endregion

        #region Constructor
        static SiCJawButton()
        {
            JawProperty = DependencyProperty.Register("Jaw", typeof(SiEVirtualToothNumber), typeof(SiCJawButton));

            // Because of the coerce callback, the effective JawImage always comes from
            // JawImageCoerceValue, whatever value was set.
            JawImageProperty = DependencyProperty.Register("JawImage", typeof(ImageSource), typeof(SiCJawButton),
                                                           new FrameworkPropertyMetadata(null, null, JawImageCoerceValue));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCJawButton),
                                                     new FrameworkPropertyMetadata(typeof(SiCJawButton)));
        }
        #endregion

        #region Mouse Events

        /// <summary>
        /// None of these mouse overrides call the base implementation, so ButtonBase's own press
        /// and click handling does not run for them.
        /// </summary>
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
            // A press is recorded only while the pointer is over the button; a second press during
            // a recorded one leaves the flag unchanged.
            if (this.isMouseOverButton && !this.isMouseButtonDown)
            {
                this.isMouseButtonDown = true;
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseButtonDown && this.isMouseOverButton)
            {
                // The second argument is true for the left button. The third, false, is where
                // SiCJawSelector passes true. Example: left click on the lower jaw gives
                // NotifyJawClicked((int)eVTN_LowerJaw, true, false).
                SiCToothSelectorController.Instance.NotifyJawClicked((int)Jaw, e.ChangedButton.Equals(System.Windows.Input.MouseButton.Left), false);
            }
            // Reset on every release, so releasing outside the button cancels the pending press.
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
                SiCToothSelectorController.Instance.NotifyJawClicked((int)Jaw, e.ChangedButton.Equals(System.Windows.Input.MouseButton.Left), false);
            }
            this.isMouseButtonDown = false;
        }
        #endregion

        #region Properties

        public SiEVirtualToothNumber Jaw
        {
            get { return (SiEVirtualToothNumber)GetValue(JawProperty); }
            set { SetValue(JawProperty, value); }
        }

        public ImageSource JawImage
        {
            get { return (ImageSource)GetValue(JawImageProperty); }
            set { SetValue(JawImageProperty, value); }
        }

        #region JawImage

        /// <summary>
        /// Builds "IDI_" + mode + "_" + jaw + state and looks it up as a ComponentResourceKey owned
        /// by this type. Example: inLabMode, lower jaw, checked gives "IDI_inLabMode_UKSelected";
        /// CERECMode, upper jaw gives "IDI_CERECMode_OK" whether checked or not. An unmatched mode
        /// or jaw yields null, and a non-SiCJawButton yields UnsetValue.
        /// </summary>
        private static object JawImageCoerceValue(DependencyObject d, object baseValue)
        {
            object result = DependencyProperty.UnsetValue;
            var jawButton = d as SiCJawButton;
            if (jawButton != null)
            {
                // define keys to find resources (depending on visible state)
                string resourceSizeKey = null;
                string resourceJawKey = null;
                string resourceStateKey = null;
                string resourceSelectionKey = null;

                // The mode is a static read on the controller, not a dependency property, so
                // nothing in this class re-coerces when it alone changes.
                switch (SiCToothSelectorController.ToothSelectorDisplayMode)
                {
                    case (SiEToothSelectorDisplayMode.CERECMode):
                        resourceSizeKey = "CERECMode";
                        break;

                    case (SiEToothSelectorDisplayMode.inLabMode):
                        resourceSizeKey = "inLabMode";
                        // IsChecked is nullable; only true adds the "Selected" suffix, while false
                        // and null leave it off.
                        if (jawButton.IsChecked == true)
                        {                            
                            resourceStateKey = "Selected";
                        }
                        break;
                }
           

                switch (jawButton.Jaw)
                {
                    case (SiEVirtualToothNumber.eVTN_UpperJaw):
                        resourceJawKey = "OK";
                        break;

                    case (SiEVirtualToothNumber.eVTN_LowerJaw):
                        resourceJawKey = "UK";
                        break;
                }


                if (resourceSizeKey != null && resourceJawKey != null)
                {
                    // A null state key concatenates as empty, which gives the unselected resource
                    // name.
                    resourceSelectionKey = "IDI_" + resourceSizeKey + "_" + resourceJawKey + resourceStateKey;
                    result = Application.Current.TryFindResource(new ComponentResourceKey(typeof(SiCJawButton), resourceSelectionKey));
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        #endregion
        #endregion


        #region Dependency Properties Changed

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // update visible state
            var property = e.Property;
            // Visibility is included so the image is recomputed, with the current display mode,
            // whenever the button is shown or hidden.
            if (property == UIElement.IsVisibleProperty || property == ToggleButton.IsCheckedProperty)
            {
                this.CoerceValue(JawImageProperty);
            }
        }
        #endregion

    }
}
