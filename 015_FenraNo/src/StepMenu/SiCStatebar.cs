using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using FenraNo.Automation;

namespace FenraNo.StepMenu
{
    /// <summary>
    /// The state bar of a step: shows its <see cref="SiEStatebarStates"/> through the visual state of the same name.
    /// </summary>
    public class SiCStatebar : Control
    {
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(SiEStatebarStates), typeof(SiCStatebar), new FrameworkPropertyMetadata(SiEStatebarStates.Neutral, StatePropertyChanged));

        static SiCStatebar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStatebar), new FrameworkPropertyMetadata(typeof(SiCStatebar)));
        }

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt den Zustand der Statusleiste.")]
        public SiEStatebarStates State
        {
            get { return (SiEStatebarStates)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisualStateManager.GoToState(this, State.ToString(), false);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SiCStatebarAutomationPeer(this);
        }

        private static void StatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var statebar = (SiCStatebar)sender;
            VisualStateManager.GoToState(statebar, args.NewValue.ToString(), true);
        }
    }
}
