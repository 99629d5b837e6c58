/*
 * Calls AutoPlay on a SiCMediaElement as soon as its MediaOpened event fires. The handler is
 * hooked on attach and unhooked on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FenraNo.CustomControls;

namespace FenraNo.Behaviors
{
    public class SiCMediaElementAutoPlayBehavior : Behavior<SiCMediaElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MediaOpened += SiCMediaElement_AutoPlay;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MediaOpened -= SiCMediaElement_AutoPlay;
        }

        private void SiCMediaElement_AutoPlay(object sender, RoutedEventArgs e)
        {
            // Acts only when both the sender and the event's OriginalSource are SiCMediaElement
            // instances. Otherwise the event is ignored.
            if (sender is SiCMediaElement && e.OriginalSource is SiCMediaElement)
            {
                (sender as SiCMediaElement).AutoPlay();
            }
        }
    }
}
