/*
 * A WPF ICommand for a portal step menu item that can always execute. Execute first awaits the
 * optional async delegate with Type and IsSelectable. Then, for CheckClickCount items only, it
 * raises ExecuteCommandWithObject with the command parameter.
 */
using SiCommonPortalInterface;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SiCommonPortalController
{
	public class SiCPortalStepMenuCommand:ICommand
	{
		public SiEPortalStepMenuItemFunction Type { get; set; }

		public bool? IsSelectable { get; set; }

		public event EventHandler CanExecuteChanged;

		public event Action<SiEPortalStepMenuItemFunction, bool?, object> ExecuteCommandWithObject;

		public Func<SiEPortalStepMenuItemFunction, bool?, Task> ExecuteAsyncCommand;

		protected virtual async Task executeAsyncCommand()
		{
			if (ExecuteAsyncCommand != null)
			{
				await ExecuteAsyncCommand(Type, IsSelectable);
			}
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public async void Execute(object parameter)
		{
			if (ExecuteAsyncCommand != null)
			{
				await executeAsyncCommand();
			}

			// Runs after the async delegate has finished, so handlers see its effects.
			if (Type == SiEPortalStepMenuItemFunction.CheckClickCount)
			{
				if (ExecuteCommandWithObject != null)
				{
					ExecuteCommandWithObject(Type, IsSelectable, parameter);
				}
			}
		}
	}
}
