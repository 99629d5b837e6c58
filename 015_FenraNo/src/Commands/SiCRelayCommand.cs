/*
 * Wraps a pair of delegates as an ICommand and keeps strong references to both. A missing
 * canExecute predicate means the command is always executable. Availability is requeried through
 * WPF's CommandManager rather than raised by the command itself.
 */
using System;
using System.Windows.Input;

namespace FenraNo.Commands
{
	#region using ////////////////////////////////////////////////////////////

	#endregion

	public class SiCRelayCommand : ICommand
	{
		public Action<object> ExecuteHandler { get; private set; }
		public Predicate<object> CanExecuteHandler { get; private set; }
	
		public SiCRelayCommand(Action<object> execute, Predicate<object> canExecute = null)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			ExecuteHandler = execute;
			CanExecuteHandler = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return CanExecuteHandler == null || CanExecuteHandler(parameter);
		}

		public void Execute(object parameter)
		{
			ExecuteHandler(parameter);
		}
	}
}
