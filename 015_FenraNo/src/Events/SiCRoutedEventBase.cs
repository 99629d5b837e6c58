/*
 * Registers one bubbling routed event, RequestFocus, with a plain RoutedEventHandler signature, so
 * an element can raise it and its ancestors can handle it.
 */
using System.Windows;

namespace FenraNo.Events
{
    public static class SiCRoutedEventBase
    {
        public static readonly RoutedEvent RequestFocusEvent = EventManager.RegisterRoutedEvent("RequestFocus",
                                                           RoutingStrategy.Bubble,
                                                           typeof(RoutedEventHandler),
                                                           typeof(SiCRoutedEventBase));
    }
}
