// Stand-in for CefSharp (CefSharp.Common): the Chromium engine is not rebuilt here. It only holds the state that
// FenraNo reads; no page is loaded or rendered.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>Global state of the engine.</summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }
    }

    /// <summary>Start settings of the engine.</summary>
    public class CefSettings
    {
    }

    public enum CefErrorCode
    {
        None = 0,
        CertCommonNameInvalid = -200,
        CertDateInvalid = -201,
        CertAuthorityInvalid = -202
    }

    public interface IWebBrowser
    {
        string Address { get; }
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IFrame
    {
        Task<string> GetSourceAsync();
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IRequestCallback
    {
        void Continue(bool allow);
    }

    public interface ISslInfo
    {
        X509Certificate2 X509Certificate { get; }
    }

    public interface IBrowserHost
    {
        IntPtr GetWindowHandle();
    }

    /// <summary>Decides on navigations and certificate errors of a browser.</summary>
    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);

        bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
    }

    /// <summary>Raised when a page element asks for (or no longer needs) a virtual keyboard.</summary>
    public class VirtualKeyboardRequestedEventArgs : EventArgs
    {
        public VirtualKeyboardRequestedEventArgs(Enums.TextInputMode textInputMode)
        {
            TextInputMode = textInputMode;
        }

        public Enums.TextInputMode TextInputMode { get; }
    }
}

namespace CefSharp.Enums
{
    public enum TextInputMode
    {
        None,
        Default,
        Text,
        Numeric,
        Email
    }
}

namespace CefSharp.Handler
{
    /// <summary>Request handler that lets every navigation through and cancels requests with certificate errors.</summary>
    public class DefaultRequestHandler : IRequestHandler
    {
        public virtual bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        public virtual bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return false;
        }
    }
}
