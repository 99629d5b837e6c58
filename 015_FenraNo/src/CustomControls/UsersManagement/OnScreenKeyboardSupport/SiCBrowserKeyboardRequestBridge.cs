/*
 * Shows or hides the system touch keyboard whenever a ChromiumWebBrowser asks for a virtual
 * keyboard. Enable and Disable attach and detach two browser events. Once the browser reports it
 * is initialized, a TouchKeyboardEventManager is created for the browser host's window handle, and
 * later keyboard requests go through its input pane.
 */
using System.Windows;
using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;
using FenraNo.CustomControls.OnScreenKeyboardSupport;

namespace FenraNo.CustomControls.UsersManagement.OnScreenKeyboardSupport
{
    public class SiCBrowserKeyboardRequestBridge
    {
        /// <summary>
        /// The manager is created only when initialization turns true and disposed when it turns
        /// false, so keyboard requests depend on that handler having run first.
        /// </summary>
        private TouchKeyboardEventManager _touchKeyboardEventManager;
        private ChromiumWebBrowser _browser;

        public SiCBrowserKeyboardRequestBridge(ChromiumWebBrowser browser)
        {
            _browser = browser;
        }

        public void Enable()
        {
            this._browser.VirtualKeyboardRequested += this.OnVirtualKeyboardRequestedEvent;
            this._browser.IsBrowserInitializedChanged += this.OnIsBrowserInitializedChangedEvent;
        }

        public void Disable()
        {
            this._browser.VirtualKeyboardRequested -= this.OnVirtualKeyboardRequestedEvent;
            this._browser.IsBrowserInitializedChanged -= this.OnIsBrowserInitializedChangedEvent;
        }

        private void OnVirtualKeyboardRequestedEvent(
          object sender,
          VirtualKeyboardRequestedEventArgs e)
        {
            if (!this._touchKeyboardEventManager.TouchkeyboardSupported)
                return;
            var inputPane = this._touchKeyboardEventManager.GetInputPane();
            // TextInputMode.None means the focused page element takes no text, so the pane is
            // hidden; any other mode shows it.
            if (e.TextInputMode == TextInputMode.None)
            {
                inputPane.TryHide();
            }
            else
            {
                inputPane.TryShow();
            }
        }

        private void OnIsBrowserInitializedChangedEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                IBrowserHost browserHost = _browser.GetBrowserHost();
                this._touchKeyboardEventManager = new TouchKeyboardEventManager(browserHost.GetWindowHandle());
            }
            else
            {
                if (_touchKeyboardEventManager == null)
                    return;
                this._touchKeyboardEventManager.Dispose();
            }
        }
    }
}
