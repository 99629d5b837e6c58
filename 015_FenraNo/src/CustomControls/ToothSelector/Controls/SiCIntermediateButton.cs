/*
 * A WPF button for an element between two teeth takes its data context from the controller's
 * smarty model and reports its own left and right clicks. Setting ToothNumber rebinds DataContext
 * to the controller's Smarties entry of that number. The mouse overrides track hover and press in
 * two flags, so a click is reported only when a button is pressed and released while the pointer
 * stays over the control. None of the overrides call their base methods, so clicks go to the
 * controller's NotifyElementClicked rather than through ButtonBase's own mouse handling.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using FenraNo.CustomControls.ToothSelector.Model;

namespace FenraNo.CustomControls.ToothSelector.Controls
{
   /// <summary>
   /// Button for an intermediate element (smarty) between two teeth.
   /// </summary>
   public class SiCIntermediateButton : ButtonBase
   {
      #region "DependencyProperty"

      // intermediate smarties and intermediate tooths have rotations
      public static readonly DependencyProperty RotationAngleProperty =
         DependencyProperty.Register("RotationAngle",
                                     typeof (double),
                                     typeof (SiCIntermediateButton),
                                     new FrameworkPropertyMetadata(0.0));

      // the tooth number of an intermediate element 
      public static readonly DependencyProperty ToothNumberProperty =
         DependencyProperty.Register("ToothNumber",
                                     typeof (int),
                                     typeof (SiCIntermediateButton),
                                     new FrameworkPropertyMetadata(0, ToothNumberPropertyChanged));

      #endregion

      #region "Construction"

      static SiCIntermediateButton()
      {
         // Points the default style key at this type, so WPF applies the theme style defined for
         // SiCIntermediateButton rather than the ButtonBase one.
         DefaultStyleKeyProperty.OverrideMetadata(
            typeof (SiCIntermediateButton),
            new FrameworkPropertyMetadata(typeof (SiCIntermediateButton)));
      }

      #endregion

      public double RotationAngle
      {
         get
         {
            return (double)GetValue(RotationAngleProperty);
         }
         set
         {
            SetValue(RotationAngleProperty, value);
         }
      }
      
      public int ToothNumber
      {
         get
         {
            return (int)GetValue(ToothNumberProperty);
         }
         set
         {
            SetValue(ToothNumberProperty, value);
         }
      }

      #region "protected helper members"

      /// <summary>
      /// Callback handling the changes of the toothnumber.
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="eventArgs">eventArgs</param>
      protected static void ToothNumberPropertyChanged(DependencyObject sender,
                                                       DependencyPropertyChangedEventArgs eventArgs)
      {
         var intermediateButton = sender as SiCIntermediateButton;

         if (intermediateButton != null)
         {
            // bind the datacontext to the representation model
            Binding bind = new Binding(string.Format("Smarties[{0}]", eventArgs.NewValue))
                              {
                                 Source = SiCToothSelectorController.Instance,
                                 Mode = BindingMode.OneWay
                              };

            // For example, ToothNumber 1817 gives the path Smarties[1817] on the controller
            // singleton. OneWay means model changes flow to the button but nothing is written
            // back, and each new number replaces the previous binding.
            intermediateButton.SetBinding(DataContextProperty, bind);         
         }
      }

      /// <summary>
      /// helper if a exception happens and no mousebutton up is registered.
      /// </summary>
      private bool isMouseButtonDown;

      /// <summary>
      /// helper if a exception happens and no mousebutton up is registered.
      /// </summary>
      private bool isMouseOverButton;

      #endregion

      #region "overrides for intermediate smarties"

      protected override void OnMouseEnter(MouseEventArgs e)
      {
         isMouseOverButton = true;
      }

      protected override void OnMouseLeave(MouseEventArgs e)
      {
         isMouseOverButton = false;
      }

      protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
      {
         // The press is recorded only while the pointer is inside, so a press that began outside
         // and then moved in is never treated as a click.
         if (isMouseOverButton && !isMouseButtonDown)
         {
            isMouseButtonDown = true;
         }
      }

      protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
      {
         if (isMouseButtonDown && isMouseOverButton)
         {
            // The true argument marks a left click, and a null DataContext is passed on as null.
            SiCToothSelectorController.Instance.NotifyElementClicked((SiCToothSelectorElementRepresentationBase)DataContext, true);
         }
         // Cleared on every release, whether or not a click was reported, so a press that ended
         // outside the control does not carry over. The flag is shared with the right button, so a
         // release of either button clears a press started by the other.
         isMouseButtonDown = false;
      }

      protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
      {
         if (isMouseOverButton && !isMouseButtonDown)
         {
            isMouseButtonDown = true;
         }
      }

      /// <summary>
      /// Mirrors the left release but passes false for the click argument.
      /// </summary>
      protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
      {
         if (isMouseButtonDown && isMouseOverButton)
         {
            SiCToothSelectorController.Instance.NotifyElementClicked((SiCToothSelectorElementRepresentationBase)DataContext, false);
         }
         isMouseButtonDown = false;
      }
      #endregion
   }
}
