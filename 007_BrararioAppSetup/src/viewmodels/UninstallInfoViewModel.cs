/*
 * Backs the information dialog shown before an uninstall. It displays the bundle display name and
 * a localized explanation, and its button moves to the next dialog in AppBAViewModel.Dialogs. All
 * texts come from updateResources, which runs when the view loads and again on each
 * updateResources notification, so the dialog follows a change of resources. The button starts
 * enabled and nothing here disables it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Brarario.AppSetup.models;
using Brarario.AppSetup.resources;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Brarario.AppSetup.events;

namespace Brarario.AppSetup.viewmodels
{
	public class UninstallInfoViewModel : ViewModelBase, IDialogViewModelBase
	{
		#region fields

		private string labelText  = string.Empty;
		private string stepText   = string.Empty;
		private string displayNameText = string.Empty;		
		private string uninstallInfoText = string.Empty;
		private string button1Content = string.Empty;
		/// <summary>
		/// Starts true so the Next button is usable from the moment the dialog appears.
		/// </summary>
		private bool   button1IsEnabled = true;

		#endregion fields

		#region properties

		public string DialogName { get; } = "UninstallInfo";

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
		#region DisplayNameText

		public string DisplayNameText
		{
			get { return this.displayNameText; }
			set
			{
				if (this.displayNameText != value)
				{
					this.displayNameText = value;
					this.RaisePropertyChanged("DisplayNameText");
				}
			}
		}		
		#endregion DisplayNameText

		#region UninstallInfoText

		public string UninstallInfoText
		{
			get { return this.uninstallInfoText; }
			set
			{
				if (this.uninstallInfoText != value)
				{
					this.uninstallInfoText = value;
					this.RaisePropertyChanged("UninstallInfoText");
				}
			}
		}		
		#endregion UninstallInfoText		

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


		#endregion properties

		#region constructor

		public UninstallInfoViewModel()
		{
			this.appBAModel  = ServiceLocator.Current.GetInstance<AppBAModel>();

			// Registering on the default messenger ties this instance to the updateResources
			// broadcast for as long as it stays registered.
			Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);
		}

		#endregion constructor

		#region methods

		private void onLoaded()
		{
			// Texts are filled on load rather than in the constructor, so they use the resources
			// current when the dialog is shown.
			this.updateResources();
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
			this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

			var list  = this.appBAViewModel.Dialogs as List<IDialogViewModelBase>;
			// Locates this dialog by reference. When it is the last entry nothing happens; when it
			// is absent the index is -1, so Dialogs[0] becomes current.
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
			// The label is cleared, so this dialog shows no heading text.
			this.LabelText         = string.Empty;
			this.StepText          = global::Brarario.AppSetup.resources.AppBA.UNINSTALL_INFO_STEPTEXT;
			// Read from the model on every refresh, so a changed BundleDisplayName appears after
			// the next updateResources.
			this.DisplayNameText   = this.appBAModel.BundleDisplayName;
			this.UninstallInfoText = global::Brarario.AppSetup.resources.AppBA.UNINSTALL_INFO_TEXT;

			this.Button1Content   = global::Brarario.AppSetup.resources.AppBA.NEXT_BUTTONCONTENT;
		}



		#endregion methods
	}
}
