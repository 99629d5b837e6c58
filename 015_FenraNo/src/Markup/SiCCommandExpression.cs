/*
 * Turns a markup expression into a WPF command. Derived classes supply CanExecute and Execute, the
 * explicit ICommand members forward to them, and the target object and property come from the
 * adapter base.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// An expression to create a command from a callback
    /// </summary>
    public abstract class SiCCommandExpression<TObject> : SiCAdapterExpression<TObject>,
                                                          ICommand
    {
        protected abstract bool CanExecute(object parameter);
        protected abstract void Execute(object parameter);

        protected SiCCommandExpression(TObject targetObject, DependencyProperty targetProperty) : base(targetObject, targetProperty)
        {
        }

        /// <summary>
        /// Subscriptions go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
        /// own requery cycles rather than on any event raised by this class.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #region Explicit implementation of interface ICommand

        bool ICommand.CanExecute(object parameter) { return this.CanExecute(parameter); }
        void ICommand.Execute(object parameter) { this.Execute(parameter); }
        #endregion // Explicit implementation of interface ICommand
    }
}
