using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums;
using Evvovik.PortalClient.Domain.Model.Results;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.NavigationService.Commands;
using Evvovik.PortalClient.NavigationService.ViewModels;
using Evvovik.PortalClient.NavigationService.ViewModels.Helper.Interfaces;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.FenteVex.Repository;
using Microsoft.Practices.Unity;

namespace Evvovik.PortalClient.FenteVex.ViewModels
{
	/// <summary>
	///     Login view model. Specializing the login view model for FenteVex-Login.
	/// </summary>
	/// <seealso cref="T:Evvovik.PortalClient.NavigationService.ViewModels.ViewModelBase" />
	/// <seealso cref="T:Evvovik.PortalClient.NavigationService.ViewModels.Interfaces.ILoginViewModel" />
	[Export(typeof (ILoginViewModel))]
	public class LoginViewModel : ViewModelBase, ILoginViewModel
	{
		#region Fields

		protected string currentUiCulture = string.Empty;
		protected string dentistRegistrationAddress = string.Empty;
		protected string labRegistrationAddress = string.Empty;
		protected string forgotPasswordAddress = string.Empty;
		private readonly IAuthenticationData authenticationRuntimeData;
		private readonly IFloatingControlHelper floatingControlHelper;

		/// <summary>
		///     The UsernameHasInitialFocus property
		/// </summary>
		/// <value>Behavior after the first login</value>
		public static readonly DependencyProperty UsernameHasInitialFocusProperty =
			DependencyProperty.Register(
				name: "UsernameHasInitialFocus",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: false)
				);

		/// <summary>
		///     The PasswordHasInitialFocus property
		/// </summary>
		/// <value>Behavior after the first login</value>
		public static readonly DependencyProperty PasswordHasInitialFocusProperty =
			DependencyProperty.Register(
				name: "PasswordHasInitialFocus",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: false)
				);

		/// <summary>
		///     The RememberPassword property
		/// </summary>
		/// <value>Indicates if the Username and the password are stored in the registry after a successful login</value>
		public static readonly DependencyProperty RememberPasswordProperty =
			DependencyProperty.Register(
				name: "RememberPassword",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: false)
				);

		/// <summary>
		///     The AreControlsEnabled property
		/// </summary>
		/// <value>Indicates if the Controls in LoginView are enabled</value>
		public static readonly DependencyProperty AreControlsEnabledProperty =
			DependencyProperty.Register(
				name: "AreControlsEnabled",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: false)
				);

		/// <summary>
		///     The PortalClientType property
		/// </summary>
		/// <value>Selected PortalClientType of the Client</value>
		public static readonly DependencyProperty PortalClientTypeProperty =
			DependencyProperty.Register(
				name: "PortalClientType",
				propertyType: typeof (PortalClientType),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: PortalClientType.Lab)
				);

		/// <summary>
		///     The FloatingLocationProperty property
		/// </summary>
		/// <value>Define the Position for the floating board connect window by framework element</value>
		public static readonly DependencyProperty FloatingLocationProperty =
			DependencyProperty.Register(
				name: "FloatingLocation",
				propertyType: typeof (Point?),
				ownerType: typeof (LoginViewModel),
				typeMetadata:
					new FrameworkPropertyMetadata(defaultValue: null, propertyChangedCallback: onFloatingLocationChanged));

		/// <summary>
		///     The FloatingSize property
		/// </summary>
		/// <value>Define the Size for the floating board window by frameworkelement</value>
		public static readonly DependencyProperty FloatingSizeProperty =
			DependencyProperty.Register(
				name: "FloatingSize",
				propertyType: typeof (Size?),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new FrameworkPropertyMetadata(defaultValue: null, propertyChangedCallback: onFloatingSizeChanged));

		/// <summary>
		///     The IsFloating property
		/// </summary>
		/// <value>Defines if the current window is floating in the portal</value>
		public static readonly DependencyProperty IsFloatingProperty =
			DependencyProperty.Register(
				name: "IsFloating",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata:
					new FrameworkPropertyMetadata(
						defaultValue: false,
						flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
						)
				);

		/// <summary>
		///     The Server Address property
		/// </summary>
		/// <value>Defines the address of the Connect server</value>
		public static readonly DependencyProperty ServerAddressProperty =
			DependencyProperty.Register(
				name: "ServerAddress",
				propertyType: typeof (string),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: "")
				);

		/// <summary>
		///     The WaitingIndicatorVisible property
		/// </summary>
		/// <value>Defines if the loading spinner for waiting is visible</value>
		public static readonly DependencyProperty WaitingIndicatorVisibleProperty =
			DependencyProperty.Register(
				name: "WaitingIndicatorVisible",
				propertyType: typeof (bool),
				ownerType: typeof (LoginViewModel),
				typeMetadata: new PropertyMetadata(defaultValue: false)
				);

		private const string regDefaultUsername = "DefaultUsername";
		private const string regDefaultPassword = "DefaultPassword";
		private const string regLastUsername = "LastUsername";
		private const string regAutoLogon = "AutoLogon";

		/// <summary>
		///     The Usermame property
		/// </summary>
		/// <value>Username the User wants to login with</value>
		public static readonly DependencyProperty UsernameProperty =
			DependencyProperty.Register(
				name: "Username",
				propertyType: typeof (string),
				ownerType: typeof (LoginViewModel),
				typeMetadata:
					new PropertyMetadata(defaultValue: string.Empty,
						propertyChangedCallback: usernameChangedCallback)
				);

		private const string passwordForView = "******";

		/// <summary>
		///     The Password (for Ui) property
		/// </summary>
		/// <value>Password the User entered in password textbox (PasswordBox not bindable)</value>
		public static readonly DependencyProperty PasswordForUiProperty =
			DependencyProperty.Register(
				name: "PasswordForUi",
				propertyType: typeof (string),
				ownerType: typeof (LoginViewModel),
				typeMetadata:
					new PropertyMetadata(
						defaultValue: null,
						propertyChangedCallback: passwordForUiChangedCallback
						)
				);

		private ICommand loginCommand;
		private ICommand cancelCommand;
		private ICommand forgotPasswordCommand;
		private ICommand registerCommand;
		private ICommand minimizeDockCommand;
		private bool isInLabHost;
		protected bool useSavedPassword;

		#endregion

		#region Bindings

		/// <summary>
		///     Gets or sets a value indicating whether this instance [username has initial focus].
		/// </summary>
		/// <value><c>true</c> if [username has initial focus]; otherwise, <c>false</c>.</value>
		public bool UsernameHasInitialFocus
		{
			get { return (bool) GetValue(UsernameHasInitialFocusProperty); }
			set { SetValue(dp: UsernameHasInitialFocusProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance [password has initial focus].
		/// </summary>
		/// <value><c>true</c> if [password has initial focus]; otherwise, <c>false</c>.</value>
		public bool PasswordHasInitialFocus
		{
			get { return (bool) GetValue(PasswordHasInitialFocusProperty); }
			set { SetValue(dp: PasswordHasInitialFocusProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance [remember password].
		/// </summary>
		/// <value><c>true</c> if [remember password]; otherwise, <c>false</c>.</value>
		public bool RememberPassword
		{
			get { return (bool) GetValue(RememberPasswordProperty); }
			set { SetValue(dp: RememberPasswordProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether [are controls enabled].
		/// </summary>
		/// <value><c>true</c> if [are controls enabled]; otherwise, <c>false</c>.</value>
		public bool AreControlsEnabled
		{
			get { return (bool) GetValue(AreControlsEnabledProperty); }
			set { SetValue(dp: AreControlsEnabledProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the type of the portal client.
		/// </summary>
		/// <value>The type of the portal client.</value>
		public PortalClientType PortalClientType
		{
			get { return (PortalClientType) GetValue(PortalClientTypeProperty); }
			set { SetValue(dp: PortalClientTypeProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the floating location.
		/// </summary>
		/// <value>The floating location.</value>
		public Point? FloatingLocation
		{
			get { return (Point?) GetValue(FloatingLocationProperty); }
			set { SetValue(dp: FloatingLocationProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the size of the floating.
		/// </summary>
		/// <value>The size of the floating.</value>
		public Size? FloatingSize
		{
			get { return (Size?) GetValue(FloatingSizeProperty); }
			set { SetValue(dp: FloatingSizeProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance is floating.
		/// </summary>
		/// <value><c>true</c> if this instance is floating; otherwise, <c>false</c>.</value>
		public bool IsFloating
		{
			get { return (bool) GetValue(IsFloatingProperty); }
			set { SetValue(dp: IsFloatingProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the server address.
		/// </summary>
		/// <value>The server address.</value>
		public string ServerAddress
		{
			get { return (string) GetValue(ServerAddressProperty); }
			set { SetValue(dp: ServerAddressProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance [waiting indicator visible].
		/// </summary>
		/// <value><c>true</c> if [waiting indicator visible]; otherwise, <c>false</c>.</value>
		public bool WaitingIndicatorVisible
		{
			get { return (bool) GetValue(WaitingIndicatorVisibleProperty); }
			set { SetValue(dp: WaitingIndicatorVisibleProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the username.
		/// </summary>
		/// <value>The username.</value>
		public string Username
		{
			get { return (string) GetValue(UsernameProperty); }
			set { SetValue(dp: UsernameProperty, value: value); }
		}

		/// <summary>
		///     Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password { get; set; }

		/// <summary>
		///     Gets or sets the password for UI. PasswordBox is not Bindable.
		/// </summary>
		/// <value>The password for user interface.</value>
		public string PasswordForUi
		{
			get { return (string) GetValue(PasswordForUiProperty); }
			set { SetValue(dp: PasswordForUiProperty, value: value); }
		}

		#endregion


		/// <summary>
		///     Gets the minimize dock command.
		/// </summary>
		/// <value>The minimize dock command.</value>
		public ICommand MinimizeDockCommand
		{
			get { return minimizeDockCommand ?? (minimizeDockCommand = new AsyncRelayCommand(minimizeDockAsync)); }
		}

		/// <summary>
		///     Gets the login command.
		/// </summary>
		/// <value>The login command.</value>
		public ICommand LoginCommand
		{
			get
			{
				return loginCommand ??
				       (loginCommand = new AsyncRelayCommand(execute: callLoginAsync, canExecute: canCallLogin));
			}
		}

		/// <summary>
		///     Gets the cancel command.
		/// </summary>
		/// <value>The cancel command.</value>
		public ICommand CancelCommand
		{
			get { return cancelCommand ?? (cancelCommand = new AsyncRelayCommand(execute: callCancelLoginAsync)); }
		}

		/// <summary>
		///     Gets the forgot password command.
		/// </summary>
		/// <value>The forgot password command.</value>
		public ICommand ForgotPasswordCommand
		{
			get { return forgotPasswordCommand ?? (forgotPasswordCommand = new RelayCommand(execute: ForgotPassword)); }
		}

		/// <summary>
		///     Gets the register command.
		/// </summary>
		/// <value>The register command.</value>
		public ICommand RegisterCommand
		{
			get { return registerCommand ?? (registerCommand = new RelayCommand(execute: Register)); }
		}

		/// <summary>
		///     Gets the Title of the login view. (FenteVex)
		/// </summary>
		/// <value>The Title of the window.</value>
		public override string Product
		{
			get { return "CEREC Ortho@FenteVex"; }
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="LoginViewModel" /> class.
		/// </summary>
		/// <param name="runtimeData">The runtime data.</param>
		/// <param name="messageHandler">The message handler.</param>
		/// <param name="authenticationRuntimeData">The authentication runtime data.</param>
		/// <param name="floatingControlHelper">The floating control helper.</param>
		[ImportingConstructor]
		public LoginViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler,
			IAuthenticationData authenticationRuntimeData, IFloatingControlHelper floatingControlHelper)
			: base(runtimeData, messageHandler)
		{
			this.authenticationRuntimeData = authenticationRuntimeData;
			this.floatingControlHelper = floatingControlHelper;
			getServerAddressAndUrls();
			SetFloatingLocation();
			SetFloatingSize();
			EnableControls(false);
		}

		/// <summary>
		///     Username changed callback.
		/// </summary>
		/// <param name="dependencyObject">The dependency object.</param>
		/// <param name="e">Event arguments.</param>
		private static void usernameChangedCallback(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs e)
		{
			var loginViewModel = (ILoginViewModel) dependencyObject;

			if (e.OldValue != e.NewValue)
			{
				// clear the password
				loginViewModel.Password = string.Empty;
				loginViewModel.PasswordForUi = string.Empty;
			}
		}

		/// <summary>
		///     Floatings the location changed.
		/// </summary>
		/// <param name="d">The dependency object.</param>
		/// <param name="e">The dependency property.</param>
		private static void onFloatingLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var loginViewModel = d as LoginViewModel;
			if (loginViewModel != null && e.NewValue != null)
			{
				loginViewModel.FloatingLocationChanged((Point) e.NewValue);
			}
		}

		/// <summary>
		///     Floatings the size changed.
		/// </summary>
		/// <param name="d">The dependency object.</param>
		/// <param name="e">The dependency property.</param>
		private static void onFloatingSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var loginViewModel = d as LoginViewModel;
			if (loginViewModel != null && e.NewValue != null)
			{
				loginViewModel.floatingSizeChanged((Size) e.NewValue);
			}
		}

		/// <summary>
		///     Floatings the size changed.
		/// </summary>
		/// <param name="floatingSize">Size of the floating.</param>
		private void floatingSizeChanged(Size floatingSize)
		{
			floatingControlHelper.SaveFloatingSize(size: floatingSize);
		}

		/// <summary>
		///     Floatings the location changed.
		/// </summary>
		/// <param name="floatingLocation">The floating location.</param>
		private void FloatingLocationChanged(Point floatingLocation)
		{
			floatingControlHelper.SaveFloatingLocation(location: floatingLocation);
		}

		/// <summary>
		///     Gets the server address and urls.
		/// </summary>
		private void getServerAddressAndUrls()
		{
			try
			{
				ServerAddress = runtimeData.NovaConfigurationManager.CallGetPortalConfigString(
					configScope: ConfigScope.Machine,
					subKey: PortalClientConstants.WebServiceUrlKey,
					defaultValue: PortalClientConstants.WcfServiceDefaultBaseUrl);
			}
			catch (Exception)
			{
				messageHandler.LogWarn("ConfigString could not be retreived from Nova");
			}
			if (!string.IsNullOrWhiteSpace(runtimeData.ServerUrlForgotPassword))
			{
				forgotPasswordAddress = runtimeData.ServerUrlForgotPassword;
			}
			if (!string.IsNullOrWhiteSpace(runtimeData.ServerUrlCreateLabAccount))
			{
				labRegistrationAddress = runtimeData.ServerUrlCreateLabAccount;
			}
			if (!string.IsNullOrWhiteSpace(runtimeData.ServerUrlCreateDentistAccount))
			{
				dentistRegistrationAddress = runtimeData.ServerUrlCreateDentistAccount;
			}
		}

		/// <summary>
		///     Calls the cancel login asynchronous.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>Task.</returns>
		private async Task callCancelLoginAsync(object parameter)
		{
			await CancelLoginAsync();
		}

		/// <summary>
		///     Calls the login asynchronous.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>Task.</returns>
		private async Task callLoginAsync(object parameter)
		{
			await loginRequestedAsync();
		}

		/// <summary>
		///     Checks if the login can be called. Supports the LoginCommand.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>true if the LoginCommand can be called</returns>
		private bool canCallLogin(object parameter)
		{
			return !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(PasswordForUi);
		}

		/// <summary>
		///     Calls Login. Requests the StateMachineAction for the StateMachine. Supports LoginCommand.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task loginRequestedAsync()
		{
			EnableControls(false);
			await requestStateMachineActionAsync(action: StateMachineActionRequest.Login);
		}

		/// <summary>
		///     Calls the minimize dock asynchronous.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>Task.</returns>
		private async Task minimizeDockAsync(object parameter)
		{
			await requestStateMachineActionAsync(action: StateMachineActionRequest.BringPortalToFront);
		}

		/// <summary>
		///     Sets automatically login and notify the registry if remember password is set to false
		/// </summary>
		/// <param name="value">True if remember password is checked</param>
		private void rememberPasswordChanged(bool value)
		{
			RememberPassword = value;
			if (!value)
			{
				try
				{
					runtimeData.NovaConfigurationManager.CallSetPortalConfigBool(
						configScope: ConfigScope.User,
						subKey: regAutoLogon,
						value: false
						);
				}
				catch
				{
					messageHandler.LogInfo("Could not write AutoLogon Value to Registry.");
				}
			}
		}

		/// <summary>
		///     Sets the session culture for the webservice after login.
		/// </summary>
		/// <param name="sessionCulture">The session culture.</param>
		/// <returns>
		///     Task
		/// </returns>
		private async Task setSessionCultureAsync(string sessionCulture)
		{
			if (!string.IsNullOrEmpty(value: sessionCulture))
			{
				try
				{
					await authenticationRuntimeData.SetSessionCultureAsync(culture: sessionCulture);
				}
				catch (Exception exception)
				{
					messageHandler.HandleException(
						exception: exception,
						showMessageBox: true,
						type: PortalMessageBoxType.Error,
						caption: SiEStringResource.Warning,
						message: SiEStringResource.Error_CouldNotSetSessionCulture,
						logException: true,
						retryAction: true,
						logType: LogType.Exception
						);
				}
			}
		}

		/// <summary>
		///     Counts the string parameters for url.
		/// </summary>
		/// <param name="parametrizedString">The parametrized string.</param>
		/// <returns>
		///     int
		/// </returns>
		private int countStringParameters(string parametrizedString)
		{
			// counts the numbered placeholders of the url
			var counter = 0;
			var segments = parametrizedString.Split(new[] {'{'});
			foreach (var segment in segments)
			{
				if (segment.IndexOf('}') == 1 && "0123456789".Contains(segment.First()))
				{
					counter++;
				}
			}
			return counter;
		}

		/// <summary>
		///     Opens the given http or https address with the default browser.
		/// </summary>
		/// <param name="target">The address to open.</param>
		/// <param name="action">The name of the action for logging.</param>
		private void openWebAddress(string target, string action)
		{
			Uri uri;
			if (Uri.TryCreate(target, UriKind.Absolute, out uri) &&
			    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(fileName: uri.AbsoluteUri);
			}
			else
			{
				messageHandler.LogWarn("Could not execute " + action + " action: address is not a web address");
			}
		}

		/// <summary>
		///     Password for ui changed callback.
		/// </summary>
		/// <param name="dependencyObject">The dependency object.</param>
		/// <param name="e">Event arguments.</param>
		private static void passwordForUiChangedCallback(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs e)
		{
			var loginViewModel = (LoginViewModel) dependencyObject;
			loginViewModel.useSavedPassword = false;
		}

		/// <summary>
		///     Gets the FenteVex AuthenticationRuntimeData
		/// </summary>
		protected virtual IAuthenticationData getFenteVexAuthenticationData()
		{
			return new AuthenticationData(
				authenticationRepository: new AuthenticationRepository(
					authenticationWcfClient: ClientFactory.GetAuthenticationClient(
						runtimeData: runtimeData,
						messageHandler: messageHandler),
					messageHandler: messageHandler,
					runtimeData: runtimeData),
				runtimeData: runtimeData,
				messageHandler: messageHandler);
		}

		/// <summary>
		///     This function hashes a given string with SHA1.
		/// </summary>
		/// <param name="textToCrypt">The text to hash.</param>
		/// <returns>
		///     The hash as hexadecimal text.
		/// </returns>
		/// <remarks>
		///     Sample code from http://msdn.microsoft.com/en-us/library/system.security.cryptography.sha1.aspx.
		/// </remarks>
		protected virtual string encryptText(string textToCrypt)
		{
			var sha1CryptoService = new SHA1CryptoServiceProvider();
			string resultingText = null;
			var textToCryptAsBytes = Encoding.UTF8.GetBytes(s: textToCrypt);
			var hashValue = sha1CryptoService.ComputeHash(buffer: textToCryptAsBytes);
			foreach (var item in hashValue)
			{
				resultingText += item.ToString("X2");
			}

			return resultingText;
		}

		/// <summary>
		///     Protects the password hash for the current Windows user before it is stored.
		/// </summary>
		protected virtual string protectText(string textToProtect)
		{
			return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(textToProtect), null, DataProtectionScope.CurrentUser));
		}

		/// <summary>
		///     Reads a password hash stored by protectText; none (an empty text) if nothing, or something else, was stored.
		/// </summary>
		protected virtual string unprotectText(string protectedText)
		{
			try
			{
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedText), null, DataProtectionScope.CurrentUser));
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		///     Raises the dependency changed event and handles changes of the RememberPassword property.
		/// </summary>
		/// <param name="e">The DependencyPropertyChangedEventArgs</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property.Name.Equals("RememberPassword"))
			{
				rememberPasswordChanged(value: (bool) e.NewValue);
			}
		}

			#region ILoginViewModel


		/// <summary>
		///     Cancels the login asynchronous.
		/// </summary>
		/// <returns>
		///     Task
		/// </returns>
		public async Task CancelLoginAsync()
		{
			await requestStateMachineActionAsync(action: StateMachineActionRequest.CancelLogin);
		}

		/// <summary>
		///     Opens the registration page for the current host type with the default browser.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void Register(object parameter)
		{
			try
			{
				if (isInLabHost)
				{
					openWebAddress(target: GetLabAccountString(), action: "Register");
				}
				else
				{
					openWebAddress(target: GetDentistAccountString(), action: "Register");
				}
			}
			catch (Exception exception)
			{
				messageHandler.LogWarn("Could not execute Register action: " + exception.Message);
			}
		}

		/// <summary>
		///     Opens the forgot password page with the user culture as query with the default browser.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void ForgotPassword(object parameter)
		{
			try
			{
				var target = GetForgotPasswordString();
				openWebAddress(target: target, action: "ForgotPassword");
			}
			catch (Exception exception)
			{
				messageHandler.LogWarn("Could not execute ForgotPassword action: " + exception.Message);
			}
		}

		/// <summary>
		///     Opens the reset password page with the hash and the culture as query with the default
		///     browser.
		/// </summary>
		public virtual void ResetPassword(string url, string hash)
		{
			try
			{
				var target = GetResetPasswordString(url: url, hashValue: hash);
				if (!string.IsNullOrWhiteSpace(target))
				{
					openWebAddress(target: target, action: "ResetPassword");
				}
			}
			catch (Exception exception)
			{
				messageHandler.LogWarn("Could not execute ResetPassword action: " + exception.Message);
			}
		}

		/// <summary>
		///     Creates a string from a given url with the L parameter which represents the user culture.
		/// </summary>
		/// <returns></returns>
		public string GetDentistAccountString()
		{
			var baseUrl = !string.IsNullOrWhiteSpace(dentistRegistrationAddress) && countStringParameters(dentistRegistrationAddress) == 1
				? dentistRegistrationAddress
				: "https://portal.example/ConnectPortal4/customer/Customer/CreateDentist/?culture={0}";
			var l = !string.IsNullOrWhiteSpace(currentUiCulture)
				? currentUiCulture
				: "en-US";
			return string.Format(baseUrl, l);
		}

		/// <summary>
		///     Creates a string from a given url with the L parameter which represents the user culture.
		/// </summary>
		/// <returns></returns>
		public string GetLabAccountString()
		{
			var baseUrl = !string.IsNullOrWhiteSpace(labRegistrationAddress) && countStringParameters(labRegistrationAddress) == 1
				? labRegistrationAddress
				: "https://portal.example/ConnectPortal4/customer/Customer/CreateLab/?culture={0}";
			var l = !string.IsNullOrWhiteSpace(currentUiCulture)
				? currentUiCulture
				: "en-US";
			return string.Format(baseUrl, l);
		}

		/// <summary>
		///     Creates a string from a given url with the L parameter which represents the user culture.
		/// </summary>
		/// <returns></returns>
		public string GetForgotPasswordString()
		{
			var baseUrl = !string.IsNullOrWhiteSpace(forgotPasswordAddress) && countStringParameters(forgotPasswordAddress) == 1
				? forgotPasswordAddress
				: "https://portal.example/ConnectPortal4/customer/Authentication/ForgotPassword/?culture={0}";
			var l = !string.IsNullOrWhiteSpace(currentUiCulture)
				? currentUiCulture
				: "en-US";
			return string.Format(baseUrl, l);
		}

		/// <summary>
		///     Creates a string from a given url with the L parameter which represents the user culture.
		/// </summary>
		/// <returns></returns>
		public string GetResetPasswordString(string url, string hashValue)
		{
			var baseUrl = !string.IsNullOrWhiteSpace(url) && countStringParameters(url) == 2
				? url
				: "https://portal.example/ConnectPortal4/customer/ResetExpiredPassword/{0}/?culture={1}";
			var l = !string.IsNullOrWhiteSpace(currentUiCulture)
				? currentUiCulture
				: "en-US";
			var hash = !string.IsNullOrWhiteSpace(hashValue)
				? hashValue
				: string.Empty;
			return string.Format(baseUrl, hash, l);
		}

		/// <summary>
		///     Sets the floating location.
		/// </summary>
		public void SetFloatingLocation()
		{
			IsFloating = true;
			FloatingLocation = floatingControlHelper.GetFloatingLocation(floatingLocation: FloatingLocation);
		}

		/// <summary>
		///     Sets the size of the floating.
		/// </summary>
		public void SetFloatingSize()
		{
			IsFloating = true;
			FloatingSize = floatingControlHelper.GetFloatingSize(floatingSize: FloatingSize);
		}

		/// <summary>
		///     Shows the waiting indicator.
		/// </summary>
		public override void ShowWaitingIndicator()
		{
			WaitingIndicatorVisible = true;
		}

		/// <summary>
		///     Hides the waiting indicator.
		/// </summary>
		public override void HideWaitingIndicator()
		{
			WaitingIndicatorVisible = false;
		}

		/// <summary>
		///     Initializes the specified client type.
		/// </summary>
		/// <param name="clientType">The client type.</param>
		/// <param name="userChangeRequired">If true, the userinfo does not have to be restored.</param>
		public void Initialize(PortalClientType clientType, bool userChangeRequired)
		{
			PortalClientType = clientType;
			EnableControls(true);
			currentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
			isInLabHost = runtimeData.ControlData.ComProductInfo.Product.ToLower().Contains("inlab");
			Password = string.Empty;
			PasswordForUi = string.Empty;
			Username = string.Empty;
			if (!userChangeRequired)
			{
				try
				{
					UsernameHasInitialFocus = true;
					PasswordHasInitialFocus = false;

					var lastUserName =
						runtimeData.NovaConfigurationManager.CallGetPortalConfigString(
							configScope: ConfigScope.User,
							subKey: regLastUsername,
							defaultValue: string.Empty);

					if (!string.IsNullOrWhiteSpace(lastUserName))
					{
						Username = lastUserName;
						UsernameHasInitialFocus = false;
						PasswordHasInitialFocus = true;
					}

					var autoLogon =
						runtimeData.NovaConfigurationManager.CallGetPortalConfigBool(
							configScope: ConfigScope.User,
							subKey: regAutoLogon,
							defaultValue: false);
					rememberPasswordChanged(value: autoLogon);
					if (RememberPassword)
					{
						var defaultUserName =
							runtimeData.NovaConfigurationManager.CallGetPortalConfigString(configScope: ConfigScope.User,
								subKey: regDefaultUsername, defaultValue: string.Empty);

						if (defaultUserName != string.Empty && lastUserName == string.Empty)
						{
							Username = defaultUserName;
						}
						if (lastUserName.Trim() == defaultUserName.Trim() &&
						    !string.IsNullOrEmpty(unprotectText(
								runtimeData.NovaConfigurationManager.CallGetPortalConfigString(configScope: ConfigScope.User,
									subKey: regDefaultPassword, defaultValue: string.Empty))))
						{
							PasswordForUi = passwordForView;
							useSavedPassword = true;
						}
					}
				}
				catch
				{
					rememberPasswordChanged(value: false);
				}
			}
		}

		/// <summary>
		///     Logs into the portal.
		/// </summary>
		/// <returns>
		///     Evvovik.PortalClient.Domain.Model.Results.UserLoginResult
		/// </returns>
		public virtual async Task<UserLoginResult> Login()
		{
			EnableControls(false);

			// try to login
			if (string.IsNullOrEmpty(Password))
			{
				if (useSavedPassword)
				{
					Password = unprotectText(
						runtimeData.NovaConfigurationManager.CallGetPortalConfigString(
							configScope: ConfigScope.User,
							subKey: regDefaultPassword,
							defaultValue: string.Empty));
				}
				else
				{
					Password = encryptText(textToCrypt: PasswordForUi);
				}
			}

			var result = new UserLoginResult();
			try
			{
				result = await getFenteVexAuthenticationData().CryptedUserLoginAsync(
					username: Username.Trim(),
					password: Password,
					clientType: PortalClientType);
			}
			catch (Exception exception)
			{
				// this may happen if the connection aborts etc.
				messageHandler.HandleException(
					exception: exception,
					showMessageBox: true,
					type: PortalMessageBoxType.Error,
					caption: SiEStringResource.Warning,
					message: SiEStringResource.Error_LoginError,
					logException: true,
					retryAction: true,
					logType: LogType.Exception);
			}

			// evaluate and store data in Registry, resulting command is not started
			if (result.Status != UserLoginResultCode.Ok)
			{
				Password = string.Empty;
			}
			try
			{
				switch (result.Status)
				{
					case UserLoginResultCode.Ok:
						runtimeData.AnalyticsEnabled = result.User.Customer.AnalyticsEnabled;
						// store last user name
						runtimeData.NovaConfigurationManager.CallSetPortalConfigString(
							configScope: ConfigScope.User,
							subKey: regLastUsername,
							value: Username);
						// store username and password
						if (RememberPassword)
						{
							try
							{
								runtimeData.NovaConfigurationManager.CallSetPortalConfigString(
									configScope: ConfigScope.User,
									subKey: regDefaultUsername,
									value: Username.Trim());
								if (!useSavedPassword)
								{
									runtimeData.NovaConfigurationManager.CallSetPortalConfigString(
										configScope: ConfigScope.User,
										subKey: regDefaultPassword,
										value: protectText(Password));
								}
							}
							catch
							{
								rememberPasswordChanged(value: false);
							}
						}
						else
						{
							runtimeData.NovaConfigurationManager.CallSetPortalConfigString(
								configScope: ConfigScope.User,
								subKey: regDefaultUsername,
								value: string.Empty);
							runtimeData.NovaConfigurationManager.CallSetPortalConfigString(
								configScope: ConfigScope.User,
								subKey: regDefaultPassword,
								value: string.Empty);
						}
						// store auto logon
						runtimeData.NovaConfigurationManager.CallSetPortalConfigBool(
							configScope: ConfigScope.User,
							subKey: regAutoLogon,
							value: RememberPassword);
						await setSessionCultureAsync(result.User.Culture);
						break;

					case UserLoginResultCode.ResetPassword:
						if (result.Hash != null)
						{
							ResetPassword(url: result.Hash.ActivationUrl, hash: result.Hash.HashValue);
						}
						EnableControls(true);
						break;

					case UserLoginResultCode.UsernameMissing:
					case UserLoginResultCode.PasswordMissing:
					case UserLoginResultCode.UserNotActive:
					case UserLoginResultCode.UserDisabled:
					case UserLoginResultCode.UserLocked:
					case UserLoginResultCode.InvalidLicense:
					case UserLoginResultCode.LicenseExpired:
						Username = string.Empty;
						PasswordForUi = string.Empty;
						EnableControls(true);
						break;

					default:
						EnableControls(true);
						break;
				}
			}
			catch (Exception exception)
			{
				messageHandler.LogWarn("Error during Login: " + exception.Message);
				throw;
			}

			return result;
		}

		/// <summary>
		///     Enables or disables the controls on the view. "Enable": User input is allowed
		/// </summary>
		/// <param name="enable">Flag if controls are enabled</param>
		public void EnableControls(bool enable)
		{
			AreControlsEnabled = enable;
		}

		#endregion

	}
}
