/*
 * Drives the progress dialog of the setup bundle. When the view loads, it picks texts for install,
 * uninstall or reinstall and asks AppBAViewModel to run the engine plan. It then follows the
 * bootstrapper's events to update the bound Progress, Message and label properties. Cache and
 * execute percentages are kept in two properties and combined under a lock into one overall value.
 * When apply completes, the restart need and status are stored on the shared AppBAModel. The
 * dialog then either moves to the next entry of AppBAViewModel.Dialogs or quits the engine when
 * the display mode is neither full nor passive.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Brarario.AppSetup.models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brarario.AppSetup.resources;
using Brarario.AppSetup.events;

namespace Brarario.AppSetup.viewmodels
{
	using System.Windows;

	public class ProgressViewModel : ViewModelBase, IDialogViewModelBase
	{
		#region fields

		private string      labelText      = string.Empty;
		private string      stepText       = string.Empty;
		private string      message        = string.Empty;
		/// <summary>
		/// Starts at -1 and stays there until onLoaded sets 0 for install or uninstall; other
		/// launch actions keep -1 until the first cache or execute event arrives.
		/// </summary>
		private int         progress       = -1;
		private Visibility  button1Visibility;

		#endregion fields

		#region properties

		public string DialogName { get; } = "Progress";
		/// <summary>
		/// Number of apply phases reported by ApplyPhaseCount; it is the divisor that turns the
		/// summed cache and execute percentages into one overall percentage.
		/// </summary>
		private int  progressPhases   { get; set; } = -1;

		private AppBAModel    appBAModel    { get; set; }
		private AppBAViewModel appBAViewModel { get; set; }

		/// <summary>
		/// Latest cache percentage, from 0 to 100, read together with executeProgress whenever
		/// either one changes.
		/// </summary>
		private int cacheProgress   { get; set; }
		private int executeProgress { get; set; }

		#region LabelText

		/// <summary>
		/// Like every bindable property here, the setter raises PropertyChanged only when the value
		/// actually changes, so repeated identical assignments from engine events cause no UI
		/// update.
		/// </summary>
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
		#region Message

		public string Message
		{
			get { return this.message; }
			set
			{
				if (this.message != value)
				{
					this.message = value;
					this.RaisePropertyChanged("Message");
				}
			}
		}
		#endregion Message

		#region Progress

		public int Progress
		{
			get { return this.progress; }
			set
			{
				if (this.progress != value)
				{
					this.progress = value;
					this.RaisePropertyChanged("Progress");
				}
			}
		}
		#endregion Progress

		#region Button1Visibility

		public Visibility Button1Visibility
		{
			get { return this.button1Visibility; }
			set
			{
				if (this.button1Visibility != value)
				{
					this.button1Visibility = value;
					this.RaisePropertyChanged("Button1Visibility");
				}
			}
		}

		#endregion Button1Visibility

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

		#endregion LoadedCommand

		#endregion properties

		#region constructor

		/// <summary>
		/// Handlers are attached here, before onLoaded starts the engine plan, so no plan or apply
		/// event raised after ExecuteEnginePlan is missed.
		/// </summary>
		public ProgressViewModel()
		{
			this.appBAModel  = ServiceLocator.Current.GetInstance<AppBAModel>();

			Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);

			this.appBAModel.AppBA.PlanBegin               += this.planBegin;
			this.appBAModel.AppBA.PlanPackageComplete     += this.planPackageComplete;
			this.appBAModel.AppBA.ApplyPhaseCount         += this.applyPhaseCount;
			this.appBAModel.AppBA.CacheAcquireProgress    += this.cacheAcquireProgress;
			this.appBAModel.AppBA.CacheComplete           += this.cacheComplete;
			this.appBAModel.AppBA.ExecuteMsiMessage       += this.executeMsiMessage;
			this.appBAModel.AppBA.ExecuteProgress         += this.applyExecuteProgress;
			this.appBAModel.AppBA.ApplyComplete           += this.applyComplete;
		}

		#endregion constructor

		#region methods

		private void onLoaded()
		{
			// Tells the hosting view to hide its close button while the engine runs; Button1 is
			// hidden for the same span.
			Messenger.Default.Send<NotificationMessage>(new NotificationMessage("hideCloseButton"));
			this.Button1Visibility = Visibility.Hidden;

			// Sets the generic label and step text first; the Uninstall case below then overwrites
			// them, while Install keeps them.
			updateResources();

			switch (this.appBAModel.AppBA.Command.Action)
			{
				case LaunchAction.Uninstall:
					LabelText = global::Brarario.AppSetup.resources.AppBA.PROGRESS_UNINSTALL_LABELTEXT;
					StepText  = global::Brarario.AppSetup.resources.AppBA.PROGRESS_UNINSTALL_STEPTEXT;
					Message   = global::Brarario.AppSetup.resources.AppBA.PROGRESS_UNINSTALL_TEXT;
					Progress  = 0;
					break;
				case LaunchAction.Install:
					Message = global::Brarario.AppSetup.resources.AppBA.PROGRESS_INSTALL_TEXT;
					Progress = 0;
					break;
			}

			// Checked after the switch so the reinstall message wins over the install text.
			if (this.appBAModel.IsReinstall)
			{
				Message = global::Brarario.AppSetup.resources.AppBA.PROGRESS_REINSTALL_TEXT;
			}

			this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();
			// Starts the engine only after all texts and Progress are set, so the first events
			// update an already initialised dialog.
			this.appBAViewModel.ExecuteEnginePlan();
		}

		// handles messages received on the messenger
		private void handleMessage(NotificationMessage message)
		{
			string notification = message.Notification;

			// Reapplies the generic label and step text; during an uninstall this replaces the
			// uninstall-specific label and step text set in onLoaded.
			if (notification == "updateResources")
			{
				this.updateResources();
			}
		}

		private void nextDialog()
		{
			this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

			var list  = this.appBAViewModel.Dialogs as List<IDialogViewModelBase>;
			// Finds this dialog by reference. If it is the last entry nothing changes; if it is
			// absent, FindIndex gives -1 and Dialogs[0] becomes current.
			var index = list.FindIndex(dialog => 
				                      {
					                      return dialog == this;
				                      }
									  );

			if (index < list.Count - 1)
			{
				this.appBAViewModel.CurrentDialogViewModel  = this.appBAViewModel.Dialogs[index + 1];
			}
		}

		private void updateResources()
		{
			LabelText   = global::Brarario.AppSetup.resources.AppBA.PROGRESS_LABELTEXT;
			StepText    = global::Brarario.AppSetup.resources.AppBA.PROGRESS_STEPTEXT;
		}

		private void planBegin(object sender, PlanBeginEventArgs e)
		{
		}

		private void planPackageComplete(object sender, PlanPackageCompleteEventArgs e)
		{
		}

		private void applyPhaseCount(object sender, ApplyPhaseCountArgs e)
		{
			this.progressPhases = e.PhaseCount;
		}

		private void cacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
		{
			// The lock makes the write of one percentage and the read of both happen as one step
			// across the cache and execute handlers.
			lock (this)
			{
				this.cacheProgress = e.OverallPercentage;
				// Integer average over the phases: with 2 phases, cache 100 and execute 40 give
				// (100 + 40) / 2 = 70.
				this.Progress      = (this.cacheProgress + this.executeProgress) / this.progressPhases;
			}
		}

		private void cacheComplete(object sender, CacheCompleteEventArgs e)
		{
			lock (this)
			{
				// Caching is finished, so its share is pinned to 100 even if the last acquire
				// event reported less.
				this.cacheProgress = 100;
				this.Progress      = (this.cacheProgress + this.executeProgress) / this.progressPhases;
			}
		}

		private void executeMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
		{
			lock (this)
			{
				// Only ActionStart messages change the text, and always to the same formatted line
				// with the app folder name; other MSI messages leave Message untouched.
				if (e.MessageType == InstallMessage.ActionStart)
				{
					Message = string.Format(global::Brarario.AppSetup.resources.AppBA.PROGRESS_INSTALL_MESSAGETEXT, appBAModel.AppFolderName);
				}
			}
		}

		private void applyExecuteProgress(object sender, ExecuteProgressEventArgs e)
		{
			lock (this)
			{
				this.executeProgress = e.OverallPercentage;
				this.Progress        = (this.cacheProgress + this.executeProgress) / this.progressPhases;
			}
		}

		private void applyComplete(object sender, ApplyCompleteEventArgs e)
		{
			// Restart values other than None and RestartRequired leave IsRestartNeeded as it was
			// and e.Result unchanged.
			switch (e.Restart)
			{
				case ApplyRestart.None:
					this.appBAModel.IsRestartNeeded = false;
					break;
				case ApplyRestart.RestartRequired:
					this.appBAModel.IsRestartNeeded = true;
					// Tells the engine to restart; the model flag also lets the result dialog show
					// its restart panel.
					e.Result                        = Result.Restart;
					break;
			}

			this.appBAModel.ResultCode = e.Status;

			// With a visible UI, the next dialog shows the result; otherwise the engine quits with
			// the apply status as its exit code.
			if (this.appBAModel.AppBA.Command.Display == Display.Full || this.appBAModel.AppBA.Command.Display == Display.Passive)
			{
				this.nextDialog();
			}
			else
			{

				this.appBAModel.AppBA.Engine.Quit(this.appBAModel.ResultCode);
			}
		}

		#endregion methods
	}
}
