/*
 * Shows the outcome of an install on the result dialog, reading ResultCode and IsRestartNeeded
 * from the shared AppBAModel that the progress dialog filled in. On load it makes exactly one of
 * the success, error or restart panels visible and sets the button caption to match, then fills
 * all localized texts. The start-app checkbox switches the button and step text between start and
 * close. The button command optionally launches the installed application before asking the view
 * to close through the messenger. Texts are refreshed whenever an updateResources notification
 * arrives.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Brarario.AppSetup.models;
using Brarario.AppSetup.resources;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Brarario.AppSetup.events;

namespace Brarario.AppSetup.viewmodels
{
	using System.IO;
	using enums;

	public class ResultViewModel : ViewModelBase, IDialogViewModelBase
	{
		#region fields

		private string labelText = string.Empty;
		private string stepText  = string.Empty;
		private string installSuccessText = string.Empty;
		private string startAppCheckBoxText = string.Empty;
		private string installFailedText = string.Empty;
		private string restartText = string.Empty;
		private string button1Content    = string.Empty;
		private bool   button1IsEnabled = true;

		/// <summary>
		/// Panel visibilities start collapsed; onLoaded makes one of the three visible.
		/// </summary>
		private Visibility  successVisibility = Visibility.Collapsed;
		private Visibility  errorVisibility = Visibility.Collapsed;
		private Visibility  restartVisibility = Visibility.Collapsed;

		/// <summary>
		/// Backing field of StartAppIsChecked, read by nextDialog to decide whether to launch the
		/// app.
		/// </summary>
		private bool   startAppCheckBoxIsChecked;

		#endregion fields

		#region properties

		public string DialogName { get; } = "Result";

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

		#region StepText

		public string StepText
		{
			get { return this.stepText; }
			set
			{
				if (this.stepText != value)
				{
					this.stepText = value;
					this.RaisePropertyChanged("StepText");
				}
			}
		}
		#endregion StepText

		#region InstallSuccessText

		public string InstallSuccessText
		{
			get { return this.installSuccessText; }
			set
			{
				if (this.installSuccessText != value)
				{
					this.installSuccessText = value;
					this.RaisePropertyChanged("InstallSuccessText");
				}
			}
		}		
		#endregion InstallSuccessText

		#region StartAppCheckBoxText

		public string StartAppCheckBoxText
		{
			get { return this.startAppCheckBoxText; }
			set
			{
				if (this.startAppCheckBoxText != value)
				{
					this.startAppCheckBoxText = value;
					this.RaisePropertyChanged("StartAppCheckBoxText");
				}
			}
		}
		#endregion StartAppCheckBoxText

		#region InstallFailedText

		public string InstallFailedText
		{
			get { return this.installFailedText; }
			set
			{
				if (this.installFailedText != value)
				{
					this.installFailedText = value;
					this.RaisePropertyChanged("InstallFailedText");
				}
			}
		}
		#endregion InstallFailedText

		#region RestartText

		public string RestartText
		{
			get { return this.restartText; }
			set
			{
				if (this.restartText != value)
				{
					this.restartText = value;
					this.RaisePropertyChanged("RestartText");
				}
			}
		}
		#endregion RestartText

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

		#region StartAppIsChecked

		public bool StartAppIsChecked
		{
			get { return this.startAppCheckBoxIsChecked; }
			set
			{
				if (this.startAppCheckBoxIsChecked != value)
				{
					this.startAppCheckBoxIsChecked = value;
					this.RaisePropertyChanged("StartAppIsChecked");
				}
			}
		}
		#endregion StartAppIsChecked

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

		#region RestartVisibility

		public Visibility RestartVisibility
		{
			get { return this.restartVisibility; }
			set
			{
				if (this.restartVisibility != value)
				{
					this.restartVisibility = value;
					this.RaisePropertyChanged("RestartVisibility");
				}
			}
		}

		#endregion RestartVisibility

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
			// A ResultCode of 0 counts as success; any other value shows the error panel with that
			// code written into InstallFailedText.
			if (this.appBAModel.ResultCode == 0)
			{
				if (this.appBAModel.IsRestartNeeded)
				{
					this.RestartVisibility = Visibility.Visible;
					this.Button1Content    = global::Brarario.AppSetup.resources.AppBA.RESTART_BUTTONCONTENT;
					this.StepText          = global::Brarario.AppSetup.resources.AppBA.RESULT_RESTART_STEPTEXT;
				}
				else
				{
					this.SuccessVisibility = Visibility.Visible;
					this.Button1Content    = global::Brarario.AppSetup.resources.AppBA.CLOSE_BUTTONCONTENT;
				}
			}
			else
			{
				this.ErrorVisibility = Visibility.Visible;
				this.Button1Content  = global::Brarario.AppSetup.resources.AppBA.CLOSE_BUTTONCONTENT;
			}
			// Runs after the panel choice; for a successful install that needs a restart it sets
			// the restart step text again, and in every other case the general result step text.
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

		#region CheckboxCommand

		private ICommand checkboxCommand;
		public ICommand CheckboxCommand
		{
			get
			{
				if (this.checkboxCommand == null)
				{
					// The view passes the checkbox state as the bool parameter.
					this.checkboxCommand = new RelayCommand<bool>((p) => { this.handleCheckboxCommand(p); });
				}
				return this.checkboxCommand;
			}
		}
		#endregion CheckboxCommand

		#endregion properties

		#region constructor

		public ResultViewModel()
		{
			this.appBAModel  = ServiceLocator.Current.GetInstance<AppBAModel>();

			Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);
		}

		#endregion constructor

		#region methods

		/// <summary>
		/// Swaps the button caption and step text to match whether the app will be started when the
		/// button is pressed.
		/// </summary>
		private void handleCheckboxCommand(bool isChecked)
		{
			if (isChecked)
			{
				this.Button1Content = global::Brarario.AppSetup.resources.AppBA.START_BUTTONCONTENT;
				this.StepText = global::Brarario.AppSetup.resources.AppBA.RESULT_START_STEPTEXT;
			}
			else
			{
				this.Button1Content = global::Brarario.AppSetup.resources.AppBA.CLOSE_BUTTONCONTENT;
				this.StepText = global::Brarario.AppSetup.resources.AppBA.RESULT_STEPTEXT;
			}
		}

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
			if (this.StartAppIsChecked)
			{
				// Launch comes before the close message, and launchApp catches its own exceptions,
				// so the dialog closes even if starting the app fails.
				this.launchApp();
			}

			// The view listening for CloseView ends the setup UI; this dialog does not step to
			// another dialog in the list.
			Messenger.Default.Send<NotificationMessage>(new NotificationMessage("CloseView"));
		}

		/// <summary>
		/// Rebuilds every text from resources. It does not touch Button1Content, and it sets
		/// StepText from the result state alone, so a start step text set by the checkbox is
		/// replaced on a resource refresh.
		/// </summary>
		private void updateResources()
		{
			string bundleName = this.appBAModel.BundleDisplayName;

			this.LabelText            = global::Brarario.AppSetup.resources.AppBA.RESULT_LABELTEXT;
			this.StepText             = (this.appBAModel.ResultCode == 0 && this.appBAModel.IsRestartNeeded) ? global::Brarario.AppSetup.resources.AppBA.RESULT_RESTART_STEPTEXT : global::Brarario.AppSetup.resources.AppBA.RESULT_STEPTEXT;
			this.InstallSuccessText   = string.Format(global::Brarario.AppSetup.resources.AppBA.RESULT_INSTALLSUCCESSTEXT, bundleName);
			this.StartAppCheckBoxText = global::Brarario.AppSetup.resources.AppBA.RESULT_STARTAPP_CHECKBOXTEXT;
			// The numeric ResultCode is inserted into the failure text, so the user sees the
			// status the engine returned.
			this.InstallFailedText    = string.Format(global::Brarario.AppSetup.resources.AppBA.RESULT_INSTALLFAILEDTEXT, this.appBAModel.ResultCode);
			this.RestartText          = global::Brarario.AppSetup.resources.AppBA.RESULT_RESTARTTEXT;
		}

		private void launchApp()
		{
			try
			{
				string appFilename = string.Empty;

				// Maps the app type to its executable in the install folder; any other type leaves
				// appFilename empty and nothing is started.
				switch (this.appBAModel.AppType)
				{
					case Apps.inLabModel:
						appFilename = Path.Combine(this.appBAModel.InstallFolder, "inLabModel.exe");
						break;
					case Apps.inLabPartialFramework:
						appFilename = Path.Combine(this.appBAModel.InstallFolder, "inLabPartialFramework.exe");
						break;
					case Apps.inLabSplint:
						appFilename = Path.Combine(this.appBAModel.InstallFolder, "inLabSplint.exe");
						break;
				}

				if (!string.IsNullOrEmpty(appFilename))
				{
					Process extLink           = new Process();
					// The executable path is passed as the argument of explorer.exe rather than
					// started directly, with the install folder as the working directory.
					extLink.StartInfo.FileName = "explorer.exe";
					extLink.StartInfo.WorkingDirectory    = this.appBAModel.InstallFolder;
					extLink.StartInfo.Arguments = appFilename;
					extLink.Start();
				}
			}
			catch {}
		}

		#endregion methods
	}
}
