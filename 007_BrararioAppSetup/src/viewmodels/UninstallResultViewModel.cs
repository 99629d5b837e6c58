/*
 * Shows the outcome of an uninstall, using the ResultCode that the progress dialog stored on the
 * shared AppBAModel. On load it makes either the success or the error panel visible, then fills
 * the localized texts. These texts are refilled on each updateResources notification. Its only
 * button reads Close and, through NextDialogCommand, sends CloseView on the messenger so the view
 * can close the setup UI. It has no restart or start-app handling.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Brarario.AppSetup.models;
using Brarario.AppSetup.resources;
using System.Windows;
using System.Windows.Input;
using Brarario.AppSetup.events;

namespace Brarario.AppSetup.viewmodels
{
	using Brarario.AppSetup.enums;

	public class UninstallResultViewModel : ViewModelBase, IDialogViewModelBase
	{
		#region fields

		private string labelText = string.Empty;
		private string uninstallSuccessText = string.Empty;
		private string uninstallFailedText  = string.Empty;
		private string button1Content       = string.Empty;
		private bool   button1IsEnabled      = true;

		/// <summary>
		/// Both panels start collapsed; onLoaded makes exactly one of them visible.
		/// </summary>
		private Visibility  successVisibility = Visibility.Collapsed;
		private Visibility  errorVisibility   = Visibility.Collapsed;

		#endregion fields

		#region properties

		public string DialogName { get; } = "UninstallResult";

		private AppBAModel    appBAModel    { get; set; }
		private AppBAViewModel appBAViewModel { get; set; }

		#region LabelText

		public string LabelText
		{
			get { return this.labelText; }
			set
			{
				if (this.labelText != value)
				{
					this.labelText = value;
					this.RaisePropertyChanged("LabelText");
				}
			}
		}

		#endregion LabelText

		#region UninstallSuccessText

		public string UninstallSuccessText
		{
			get { return this.uninstallSuccessText; }
			set
			{
				if (this.uninstallSuccessText != value)
				{
					this.uninstallSuccessText = value;
					this.RaisePropertyChanged("UninstallSuccessText");
				}
			}
		}

		#endregion UninstallSuccessText

		#region UninstallFailedText

		public string UninstallFailedText
		{
			get { return this.uninstallFailedText; }
			set
			{
				if (this.uninstallFailedText != value)
				{
					this.uninstallFailedText = value;
					this.RaisePropertyChanged("UninstallFailedText");
				}
			}
		}

		#endregion UninstallFailedText

		#region Button1Content

		public string Button1Content
		{
			get { return this.button1Content; }
			set
			{
				if (this.button1Content != value)
				{
					this.button1Content = value;
					this.RaisePropertyChanged("Button1Content");
				}
			}
		}

		#endregion Button1Content

		#region Button1IsEnabled

		public bool Button1IsEnabled
		{
			get { return this.button1IsEnabled; }
			set
			{
				if (this.button1IsEnabled != value)
				{
					this.button1IsEnabled = value;
					this.RaisePropertyChanged("Button1IsEnabled");
				}
			}
		}

		#endregion Button1IsEnabled

		#region SuccessVisibility

		public Visibility SuccessVisibility
		{
			get { return this.successVisibility; }
			set
			{
				if (this.successVisibility != value)
				{
					this.successVisibility = value;
					this.RaisePropertyChanged("SuccessVisibility");
				}
			}
		}

		#endregion SuccessVisibility

		#region ErrorVisibility

		public Visibility ErrorVisibility
		{
			get { return this.errorVisibility; }
			set
			{
				if (this.errorVisibility != value)
				{
					this.errorVisibility = value;
					this.RaisePropertyChanged("ErrorVisibility");
				}
			}
		}

		#endregion ErrorVisibility

		#region LoadedCommand

		private ICommand loadedCommand;
		public ICommand LoadedCommand
		{
			get
			{
				if (this.loadedCommand == null)
				{
					this.loadedCommand = new RelayCommand(this.onLoaded);
				}
				return this.loadedCommand;
			}
		}

		private void onLoaded()
		{
			// Zero means success. Any other code shows the error panel and is written into
			// UninstallFailedText, so a status of 5 appears as 5 in that text.
			if (this.appBAModel.ResultCode == 0)
			{
				this.SuccessVisibility = Visibility.Visible;
			}
			else
			{
				this.ErrorVisibility = Visibility.Visible;
			}
			// Runs after the panel choice, so both texts are filled whichever panel is shown.
			this.updateResources();
		}

		#endregion LoadedCommand

		#region NextDialogCommand

		private ICommand nextDialogCommand;
		public ICommand NextDialogCommand
		{
			get
			{
				if (this.nextDialogCommand == null)
				{
					this.nextDialogCommand = new RelayCommand(this.nextDialog);
				}
				return this.nextDialogCommand;
			}
		}
		#endregion NextDialogCommand

		#endregion properties

		#region constructor

		public UninstallResultViewModel()
		{
			this.appBAModel  = ServiceLocator.Current.GetInstance<AppBAModel>();

			Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);
		}

		#endregion constructor

		#region methods

		// handles messages received on the messenger
		private void handleMessage(NotificationMessage message)
		{
			string notification = message.Notification;

			if (notification == "updateResources")
			{
				this.updateResources();
			}
		}

		private void nextDialog()
		{
			// Does not step through the dialog list; closing is left to whatever view handles
			// CloseView.
			Messenger.Default.Send<NotificationMessage>(new NotificationMessage("CloseView"));
		}

		private void updateResources()
		{
			// Read on each refresh, so the success text uses the model's current display name.
			string bundleName = this.appBAModel.BundleDisplayName;
			
			this.UninstallSuccessText = string.Format(global::Brarario.AppSetup.resources.AppBA.UNINSTALL_RESULT_UNINSTALLSUCCESSTEXT, bundleName);
			this.UninstallFailedText = string.Format(global::Brarario.AppSetup.resources.AppBA.UNINSTALL_RESULT_UNINSTALLFAILEDTEXT, this.appBAModel.ResultCode);
			
			// The caption is fixed to Close, since the button's only action is to send CloseView.
			this.Button1Content   = global::Brarario.AppSetup.resources.AppBA.CLOSE_BUTTONCONTENT;			
		}


		#endregion methods
	}
}
