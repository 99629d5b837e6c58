using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FenraNo.StepMenu
{
        public class SiCStepMenuExpanderToggle : ToggleButton
    {
        private const int _touchTolerance = 10; //Required for interpreting the swipe gesture
        private TouchPoint _startSwipePoint;

        static SiCStepMenuExpanderToggle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStepMenuExpanderToggle), new FrameworkPropertyMetadata(typeof(SiCStepMenuExpanderToggle)));
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);
            _startSwipePoint = e.GetTouchPoint(Application.Current.MainWindow); //the user starts a touch
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            base.OnPreviewTouchMove(e);
            TouchPoint currentPoint = e.GetTouchPoint(Application.Current.MainWindow); //the user is moving on the screen

            if (_startSwipePoint != null)
            {
                //The following conditions are too check the correct behavior of the toggle button for the swipe gesture
                if ((IsChecked == true && (_startSwipePoint.Position.X - currentPoint.Position.X) > _touchTolerance) ||
                    (IsChecked == false && (currentPoint.Position.X - _startSwipePoint.Position.X) > _touchTolerance))
                {
                    ToggleButtonAutomationPeer tp = new ToggleButtonAutomationPeer(this);
                    IToggleProvider prov = tp.GetPattern(PatternInterface.Toggle) as IToggleProvider;
                    prov.Toggle();
                }
            }
        }
    }
}
