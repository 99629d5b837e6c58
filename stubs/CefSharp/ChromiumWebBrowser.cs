// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a plain WPF control that keeps its address and request handler
// but hosts no Chromium browser, so it never reports itself initialized and shows nothing.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser));

        public static readonly DependencyProperty IsBrowserInitializedProperty =
            DependencyProperty.Register("IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false,
                (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public event EventHandler<VirtualKeyboardRequestedEventArgs> VirtualKeyboardRequested;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool IsBrowserInitialized => (bool)GetValue(IsBrowserInitializedProperty);

        public IRequestHandler RequestHandler { get; set; }

        /// <summary>The host of the native browser; <c>null</c> while none is initialized (always, in this stand-in).</summary>
        public IBrowserHost GetBrowserHost()
        {
            return null;
        }
    }
}
