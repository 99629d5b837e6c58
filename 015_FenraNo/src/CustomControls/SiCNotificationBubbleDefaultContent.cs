using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
   /// <summary>
   /// Content control used within the <see cref="SiCNotificationBubbleBase"/>
   /// </summary>
   public class SiCNotificationBubbleDefaultContent : System.Windows.Controls.Control
   {
      #region DependencyProperties
      /// <summary>
      /// <see cref="ContentText"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty ContentTextProperty = DependencyProperty.Register("ContentText", typeof(string), typeof(SiCNotificationBubbleDefaultContent), new FrameworkPropertyMetadata(string.Empty));
      #endregion

      /// <summary>
      /// Text is displayed within the inner area of the NotificationBubble.
      /// </summary>
      [Browsable(true), Category("Evvovik")]
      [Description("Gibt den Text zurück, der innerhalb der NotificationBubble angezeigt werden soll.")]
      public string ContentText
      {
         get => (string)this.GetValue(ContentTextProperty);
         set => this.SetValue(ContentTextProperty, value);
      }

      #region Buttons
      /// <summary>
      /// <see cref="Buttons"/> dependency property.
      /// </summary>
      private static readonly DependencyPropertyKey ButtonsPropertyKey = DependencyProperty.RegisterReadOnly("Buttons", typeof(ObservableCollection<SiCButtonDefinition>), typeof(SiCNotificationBubbleDefaultContent), new FrameworkPropertyMetadata(null));
      /// <summary>
      /// <see cref="Buttons"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty ButtonsProperty = ButtonsPropertyKey.DependencyProperty;

      /// <summary>
      /// Buttons are displayed at the bottom of a NotificationBubble.
      /// </summary>
      public ObservableCollection<SiCButtonDefinition> Buttons
      {
         get => (ObservableCollection<SiCButtonDefinition>)this.GetValue(ButtonsProperty);
         private set => this.SetValue(ButtonsPropertyKey, value);
      }
      #endregion

      #region CheckBoxes
      /// <summary>
      /// <see cref="CheckBoxes"/> dependency property.
      /// </summary>
      private static readonly DependencyPropertyKey CheckBoxesPropertyKey = DependencyProperty.RegisterReadOnly("CheckBoxes", typeof(ObservableCollection<SiCCheckBoxDefinition>), typeof(SiCNotificationBubbleDefaultContent), new FrameworkPropertyMetadata(null));
      /// <summary>
      /// <see cref="CheckBoxes"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty CheckBoxesProperty = CheckBoxesPropertyKey.DependencyProperty;

      /// <summary>
      /// Check boxes displayed within a NotificationBubble.
      /// </summary>
      public ObservableCollection<SiCCheckBoxDefinition> CheckBoxes
      {
         get => (ObservableCollection<SiCCheckBoxDefinition>)this.GetValue(CheckBoxesProperty);
         private set => this.SetValue(CheckBoxesPropertyKey, value);
      }
      #endregion

      #region Radio Buttons
      /// <summary>
      /// <see cref="RadioButtons"/> dependency property.
      /// </summary>
      private static readonly DependencyPropertyKey RadioButtonsPropertyKey = DependencyProperty.RegisterReadOnly("RadioButtons", typeof(ObservableCollection<SiCRadioButtonDefinition>), typeof(SiCNotificationBubbleDefaultContent), new FrameworkPropertyMetadata(null));
      /// <summary>
      /// <see cref="RadioButtons"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty RadioButtonsProperty = RadioButtonsPropertyKey.DependencyProperty;

      /// <summary>
      /// Radio buttons displayed within a NotificationBubble.
      /// </summary>
      public ObservableCollection<SiCRadioButtonDefinition> RadioButtons
      {
         get => (ObservableCollection<SiCRadioButtonDefinition>)this.GetValue(RadioButtonsProperty);
         private set => this.SetValue(RadioButtonsPropertyKey, value);
      }
      #endregion

      /// <summary>
      /// The static constructor of the <see cref="SiCNotificationBubbleDefaultContent"/> class.
      /// It overrides the default style key dependency property.
      /// </summary>
      static SiCNotificationBubbleDefaultContent()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCNotificationBubbleDefaultContent), new FrameworkPropertyMetadata(typeof(SiCNotificationBubbleDefaultContent)));
      }

      public SiCNotificationBubbleDefaultContent()
      {
         this.Buttons = new ObservableCollection<SiCButtonDefinition>();
         this.RadioButtons = new ObservableCollection<SiCRadioButtonDefinition>();
         this.CheckBoxes = new ObservableCollection<SiCCheckBoxDefinition>();
      }
   }
}
