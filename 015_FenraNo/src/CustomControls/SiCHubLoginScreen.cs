/*
 * Runs an OpenID Connect hybrid login with form-post response against the hub address inside an
 * embedded ChromiumWebBrowser shown in a floating window. ShowLoginBrowser builds an OidcClient
 * whose browser is a WpfCefBrowser; LoginAsync calls its InvokeAsync, which installs a fresh
 * AuthCefRequestHandler, navigates to the start URL and keeps the browser visible until the
 * handler's task completes. The handler watches navigations, and when one targets the end URL it
 * turns the current page's hidden inputs into a query string that OidcClient then processes. The
 * outcome is stored in LoginResult and reported through LoginSuccessful or LoginFailed.
 * OnApplyTemplate must run before the browser can appear, because it places the browser into the
 * template's content presenter.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;
using CefSharp.Handler;
using CefSharp.Wpf;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using NLog;
using FenraNo.CustomControls.UsersManagement.OnScreenKeyboardSupport;
using Evvovik.Survey;

namespace FenraNo.CustomControls
{
   /// <summary>
   /// Login screen with an integrated CefSharp browser that performs the OpenID Connect login at the hub
   /// </summary>
   [TemplatePart(Name = TemplatePartNameContentPresenter, Type = typeof(ContentPresenter))]
   public class SiCHubLoginScreen : SiCFloatingWindow
   {
      private const string TemplatePartNameContentPresenter = "PART_LoginContent";
      private ChromiumWebBrowser _browser;
      private ContentPresenter _loginContent;
      private OidcClient _client;
      /// <summary>
      /// Passed to OidcClient as the Authority, so it must be a URL the discovery request can
      /// reach, not only a bare address.
      /// </summary>
      private readonly string _hubIP;
      private SiCBrowserKeyboardRequestBridge _keyboardRequestBridge;

      public event EventHandler LoginSuccessful;
      public event EventHandler LoginFailed;

      /// <summary>
      /// Set only after a successful login, before LoginSuccessful is raised, so handlers of that
      /// event can read it.
      /// </summary>
      public LoginResult LoginResult;

      public string LoginScreenHeader
      {
         get => (string)this.GetValue(LoginScreenHeaderProperty);
         set => this.SetValue(LoginScreenHeaderProperty, value);
      }
      public static readonly DependencyProperty LoginScreenHeaderProperty = DependencyProperty.Register(nameof(LoginScreenHeader), typeof(string), typeof(SiCHubLoginScreen), new FrameworkPropertyMetadata(string.Empty));

      public RoutedUICommand CloseCommand
      {
         get;
         private set;
      }
      public string ErrorMessage
      {
         get;
         private set;
      } = string.Empty;

      static SiCHubLoginScreen()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCHubLoginScreen), new FrameworkPropertyMetadata(typeof(SiCHubLoginScreen)));
      }

      /// <summary>
      /// Creates the login screen for the given hub address
      /// </summary>
      public SiCHubLoginScreen(string hubIP)
      {
         // EvvovikSurvey.Initialize runs only when CefSharp has not been initialized yet.
         if(!Cef.IsInitialized)
         {
            EvvovikSurvey.Initialize(typeof(Evvovik.Survey.Data.SurveyData).Assembly);
         }
         _hubIP = hubIP;
         Loaded += this.OnLoaded;
         Unloaded += this.OnUnloaded;
         this.CloseCommand = new RoutedUICommand("CloseCommand", "CloseCommand", typeof(SiCHubLoginScreen));

         this.WindowStyle = WindowStyle.None;
         this.AllowsTransparency = true;

         // The window is owned by the main window and centered on it only when that window exists,
         // is loaded and is not this window; otherwise it is centered on screen and gets its own
         // taskbar entry.
         if(Application.Current?.MainWindow != null && Application.Current.MainWindow != this && Application.Current.MainWindow.IsLoaded)
         {
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
         }
         else
         {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.ShowInTaskbar = true;
         }

         this.ResizeMode = ResizeMode.NoResize;
         this.WindowState = WindowState.Normal;
         this.CanBeMoved = true;
         this.Width = 890;
         this.Height = 639;

         // The browser starts hidden; WpfCefBrowser makes it visible only while a login page is
         // being shown.
         _browser = new ChromiumWebBrowser
         {
            Visibility = Visibility.Hidden
         };
         _keyboardRequestBridge = new SiCBrowserKeyboardRequestBridge(_browser);
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();
         // The template must contain a ContentPresenter named PART_LoginContent; otherwise the
         // cast yields null and the next line throws.
         _loginContent = this.GetTemplateChild(TemplatePartNameContentPresenter) as ContentPresenter;
         _loginContent.Content = this._browser;
      }

      public async void ShowLoginBrowser(string loginScreenHeader)
      {
         LoginScreenHeader = loginScreenHeader;

         // A new client is built for each call, so every login uses the current browser and hub
         // address.
         CreateClient();

         LoginResult result;

         try
         {
            // Adds the front-channel parameter login=login to the authorize request.
            result = await _client.LoginAsync(new LoginRequest { FrontChannelExtraParameters = new System.Collections.Generic.Dictionary<string, string> { { "login", "login" } }});
         }
         catch(Exception e)
         {
            ErrorMessage = e.Message;
            LoginFailed?.Invoke(this, null);
            return;
         }

         if(result.IsError)
         {
            ErrorMessage = result.Error;
            LoginFailed?.Invoke(this, null);
         }
         else
         {
            // The window is hidden before the result is stored and the event is raised, and closed
            // only after all LoginSuccessful handlers have returned.
            Hide();
            LoginResult = result;
            LoginSuccessful?.Invoke(this, new EventArgs());
            Close();
         }
      }

      private void CreateClient()
      {
         var options = new OidcClientOptions
         {
            Authority = _hubIP,
            ClientId = "<client-id>",
            ClientSecret = "<client-secret>",

            Scope = "openid profile roles offline_access Evvovik:Shared.migration Evvovik.Launcher WorkflowManagement:Workflow.read WorkflowManagement:Workflow.write UserManagement:Roles.read UserManagement:Roles.write UserManagement:User.read UserManagement:User.write Storage:Asset.read Storage:Asset.write Evvovik.ServerConfiguration Evvovik.Registration Patient:Public.read Patient:Patient.read Patient:Patient.write Evvovik.LoggingForwarder CadCam:Public.read CadCam:CaseInfo.read CadCam:CaseInfo.write CadCam:CaseAsset.read CadCam:CaseAsset.write Evvovik.EcosystemClient Cam:Cam.read Cam:Cam.write Evvovik.EcosystemClient Evvovik.EcosystemClient ServerConfiguration:ServerConfiguration.read ServerConfiguration:ServerConfiguration.write NotificationCenter:Notification.read NotificationCenter:Notification.write",
            RedirectUri = "https://localhost:5000/signin-oidc",
            PostLogoutRedirectUri = "https://localhost:5000/signout-callback-oidc",
            ResponseMode = OidcClientOptions.AuthorizeResponseMode.FormPost,
            Flow = OidcClientOptions.AuthenticationFlow.Hybrid,
            Browser = new WpfCefBrowser(this._browser, "https://localhost:5000/signout-callback-oidc"),
            BackchannelHandler = new WinHttpHandler
            {
               ServerCertificateValidationCallback = (message, certificate, chain, errors) => true
            },
            Policy = new Policy
            {
               Discovery = new IdentityModel.Client.DiscoveryPolicy
               {
                  ValidateIssuerName = false
               }
            }
         };
         // The options are read when the client is created, so the browser and handler settings
         // above are fixed for this login.
         _client = new OidcClient(options);
      }

      private void OnUnloaded(object sender, RoutedEventArgs e)
      {
         this.CommandBindings.Remove(new CommandBinding(this.CloseCommand, this.DoCloseCommand, this.CanDoCloseCommand));
         _keyboardRequestBridge.Disable();
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         this.CommandBindings.Add(new CommandBinding(this.CloseCommand, this.DoCloseCommand, this.CanDoCloseCommand));
         // Keyboard requests from the browser are handled only while the window is loaded;
         // OnUnloaded disables the bridge again.
         _keyboardRequestBridge.Enable();
      }

      private void CanDoCloseCommand(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = true;
      }

      private void DoCloseCommand(object sender, ExecutedRoutedEventArgs e)
      {
         this.Close();
      }
   }

   public class WpfCefBrowser : IdentityModel.OidcClient.Browser.IBrowser
   {
      private readonly ChromiumWebBrowser _chromiumWebBrowser;
      private readonly string _postLogoutRedirectUri;

      public WpfCefBrowser(ChromiumWebBrowser chromiumWebBrowser, string postLogoutRedirectUri)
      {
         _chromiumWebBrowser = chromiumWebBrowser;
         _postLogoutRedirectUri = postLogoutRedirectUri;
      }

      public async Task<BrowserResult> InvokeAsync(BrowserOptions options, System.Threading.CancellationToken cancellationToken = default)
      {
         // A new handler per invocation gives each login attempt its own TaskCompletionSource, so
         // a result from an earlier attempt cannot complete a later one.
         var handler = new AuthCefRequestHandler(options.EndUrl, _postLogoutRedirectUri);
         _chromiumWebBrowser.RequestHandler = handler;
         _chromiumWebBrowser.Address = options.StartUrl;
         _chromiumWebBrowser.Visibility = Visibility.Visible;

         try
         {
            // Completes when the handler sees the navigation to the end URL; nothing in this
            // method cancels or times out the wait.
            return await  handler.GetAuthResultAsync();
         }
         finally
         {
            // Runs on success and on exception alike, so the browser is hidden again whenever the
            // login page is left.
            _chromiumWebBrowser.Visibility = Visibility.Hidden;
         }
      }
   }

   public class AllowAllHandler : DefaultRequestHandler
   {
      public override bool OnCertificateError(IWebBrowser browserControl, CefSharp.IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo,
                                              IRequestCallback callback)
      {
         if(IsCertificateValid(errorCode, sslInfo.X509Certificate))
         {
            callback.Continue(true);
            return true;
         }
         return base.OnCertificateError(browserControl, browser, errorCode, requestUrl, sslInfo, callback);
      }

      private bool IsCertificateValid(CefErrorCode errorCode, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
      {
         return true;
      }
   }

   public class AuthCefRequestHandler : AllowAllHandler
   {
      private readonly string _redirectUrl;
      /// <summary>
      /// Completed once per handler: with the parsed form-post data, with null for the post-logout
      /// redirect, or with an exception.
      /// </summary>
      private readonly TaskCompletionSource<BrowserResult> _tcs;
      private readonly string _postLogoutRedirectUri;

      public AuthCefRequestHandler(string redirectUrl, string postLogoutRedirectUri)
      {
         _redirectUrl = redirectUrl;
         _tcs = new TaskCompletionSource<BrowserResult>();
         _postLogoutRedirectUri = postLogoutRedirectUri;
      }

      public override bool OnBeforeBrowse(IWebBrowser browserControl, CefSharp.IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
      {
         // Returning true from OnBeforeBrowse cancels the navigation, so the browser never loads
         // the redirect URI; the data is taken from the page that posts to it.
         if(this.BrowserIsNavigatingToRedirectUri(request.Url))
         {
            // If the intercepted URL also starts with the post-logout address, the task completes
            // with null instead of form data.
            if(request.Url.StartsWith(_postLogoutRedirectUri, StringComparison.OrdinalIgnoreCase))
            {
               _tcs.SetResult(null);
               return true;
            }
            this.FetchResponseDataFromFormPostPage(browser);
            return true;
         }
         return base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect);
      }

      private bool BrowserIsNavigatingToRedirectUri(string currentUrl)
      {
         return currentUrl.StartsWith(_redirectUrl, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// async void: the caller in OnBeforeBrowse returns at once and the result arrives later
      /// through the TaskCompletionSource.
      /// </summary>
      private async void FetchResponseDataFromFormPostPage(CefSharp.IBrowser browser)
      {
         try
         {
            // Reads the page that is posting to the redirect URI; the hidden inputs of its form
            // carry the authorization response.
            var content = await browser.MainFrame.GetSourceAsync().ConfigureAwait(false);

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(content);

            // HtmlAgilityPack returns null when no node matches, so a page without hidden inputs
            // makes the loop throw, and the catch forwards that as the task's exception.
            var inputs = doc.DocumentNode.SelectNodes("//input[@type='hidden']");

            string responseData = "?";

            // For inputs code=abc and id_token=xyz the loop builds ?code=abc&id_token=xyz&, and
            // the trim below drops the last ampersand. Names and values are appended as they are,
            // without URL encoding.
            foreach(var input in inputs)
            {
               responseData = responseData + input.Attributes["name"].Value + "=";
               responseData = responseData + input.Attributes["value"].Value + "&";
            }

            responseData = responseData.TrimEnd('&');

            // TrySetResult leaves the task unchanged if it was already completed by an earlier
            // navigation.
            _tcs.TrySetResult(new BrowserResult
            {
               Response = responseData,
               ResultType = BrowserResultType.Success
            });
         }
         catch(Exception ex)
         {
            _tcs.TrySetException(ex);
         }
      }

      /// <summary>
      /// Returns the same task on every call, so all callers observe the single result of this
      /// handler.
      /// </summary>
      public Task<BrowserResult> GetAuthResultAsync()
      {
         return _tcs.Task;
      }
   }
}
