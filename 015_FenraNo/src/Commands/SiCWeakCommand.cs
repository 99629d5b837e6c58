/*
 * Wraps another ICommand through weak references, so the wrapper keeps neither that command nor
 * the key gesture that triggers it alive. Each call reads the weak target afresh: once the inner
 * command has been collected, CanExecute returns false and Execute does nothing, and IsAlive lets
 * an owner find such dead wrappers and drop them. While the gesture is still alive, each execution
 * first records the shortcut with the analytics logger and then forwards the call.
 */
using System;
using System.Windows.Input;

using FenraNo.Diagnostics;

namespace FenraNo.Commands
{
	#region using ////////////////////////////////////////////////////////////

	

	#endregion using

	/// <summary>Provides an ICommand implementation which weakly 
	/// references a handler. Contrary to <see cref="SiCRelayCommand"/> we do not
	/// keep a strong reference to the handler here, so it can be collected.
	/// <para /><para />Best practice: General commands are implemented in mvvm with weak references</summary>
	public class SiCWeakCommand : ICommand
	{
		#region Properties ///////////////////////////////////////////////////////

		private WeakReference _weakCommandReference;
		private WeakReference _weakBindingReference;

		private ICommand WeakCommand
		{
			get
			{
				// If the target is collected between the IsAlive test and the Target read, Target
				// yields null and so does this property.
				ICommand result = null;

				if ((null != _weakCommandReference) && _weakCommandReference.IsAlive)
				{
					result = _weakCommandReference.Target as ICommand;
				}

				return result;
			}
		}

		private SiCKeyGesture WeakBinding
		{
			get
			{
				SiCKeyGesture result = null;

				if ((null != _weakBindingReference) && _weakBindingReference.IsAlive)
				{
					result = _weakBindingReference.Target as SiCKeyGesture;
				}

				return result;
			}
		}

		#endregion Properties

		#region Construction / Destruction & Initlization ////////////////////////

		public SiCWeakCommand(ICommand command, SiCKeyGesture gesture)
		{
			// A null command or gesture is accepted and behaves exactly like one that has already
			// been collected.
			_weakBindingReference = new WeakReference(gesture);
			_weakCommandReference = new WeakReference(command);
		}

		#endregion Construction / Destruction & Initlization

		#region ICommand implementations /////////////////////////////////////////

		/// <summary>Verifies that the weak command is still holding a live reference to the inner ICommand
		/// or that the inner ICommand weak reference has been garbage collected.</summary>
		/// <returns><c>True</c> if the inner ICommand still holds a strong or weak reference</returns>
		/// <remarks>This flag is designed to be checked by an external cleanup operation, in order to remove this
		/// dead WeakCommand eventually from the main binding list. Beeing done, the lifetime of this object
		/// should also terminate accordingly.</remarks>
		public bool IsAlive()
		{
			return (null != WeakCommand);
		}

		/// <summary>Compares the ICommand inside the wrapper with a supplied one. This property can be used for
		/// clean up or look up operations.</summary>
		/// <param name="command">The ICommand instance to compare with the weak referenced ICommand</param>
		/// <returns><c>True</c> if the provided ICommand is the same as the weak refernced one</returns>
		public bool CompareCommand(ICommand command)
		{
			// A collected command reads as null, so passing null here returns true for a wrapper
			// whose command is gone.
			return command == WeakCommand;
		}

		#endregion ICommand implementations

		#region ICommand members /////////////////////////////////////////////////

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>Implements <see cref="ICommand.CanExecute"/> by calling the command's CanExecute</summary>
		public bool CanExecute(object parameter)
		{
			var result = false;
			// The target is read once into a local, so the null test and the call use the same
			// strong reference, and that reference keeps the command alive during the call.
			var inner = WeakCommand;

			if (null != inner)
			{
				result = inner.CanExecute(parameter);
			}

			return result;
		}

		/// <summary>Implements <see cref="ICommand.Execute"/> by calling the command's Execute</summary>
		public void Execute(object parameter)
		{
			var inner = WeakCommand;
			var gesture  = WeakBinding;

			if (null != inner)
			{
				// Logging happens only while the gesture is alive. A null analytics logger skips
				// it, and a null product state logs a null subsystem.
				if (gesture != null)
				{
					SiCLogger.AnalyticsLogger?.LogToAnalytics("application", "shortcut", new
					{
						name = gesture.ToString(),
						subsystem = SiCLogger.ProductState?.ActiveSubSystem
					});
				}
				
				inner.Execute(parameter);
			}
		}

		#endregion ICommand members
	}
}
