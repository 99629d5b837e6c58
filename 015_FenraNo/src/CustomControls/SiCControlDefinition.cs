using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using FenraNo.Commands;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Common base for all definitions of <c>SiCMessageBoxResult</c> controls.
    /// </summary>
    public abstract class SiCControlDefinition : INotifyPropertyChanged
    {
        #region Fields

        private ICommand _clickCommand;
        private Visibility _visibility;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets an object that identifies this control. When this control is clicked the dialog
        /// will close and set the dialog's <c>MessageBoxResult</c> property to this object.
        /// </summary>
        public object Identifier { get; set; }

        /// <summary>
        /// Gets or sets the content to show in this control.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the visibilty for this control.
        /// </summary>
        public Visibility Visibility
        {
            get
            { return _visibility; }
            set
            {
                _visibility = value;
                NotifyPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Gets or sets a value that will be executed when this control is clicked.
        /// </summary>
        public System.Action<object> ClickAction { get; set; }

        /// <summary>
        /// Gets or sets a delegate to be called to determine wether the <see cref="ClickAction"/> can be executed.
        /// </summary>
        public System.Predicate<object> CanClickActionBeExecuted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating wether the dialog should sets its <c>MessageBoxResult</c> when this control is clicked.
        /// </summary>
        public bool ClosesOnClick { get; set; }

        /// <summary>
        /// Gets the <see cref="ClickAction"/> as a command.
        /// </summary>
        public ICommand ClickCommand
        {
            get
            {
                if (_clickCommand == null)
                {
                    // Write Action as ICommand.
                    _clickCommand = new SiCRelayCommand(new System.Action<object>(ExecuteClickCommand),
                                                           new System.Predicate<object>(CanExecuteClickCommand));
                }
                return _clickCommand;
            }

            set { this._clickCommand = value; }
        }

        #endregion // Properties

        #region CanClickActionExecute Method

        private bool CanExecuteClickCommand(object obj)
        {
            bool result = true;
            if (this.CanClickActionBeExecuted != null)
            {
                result = this.CanClickActionBeExecuted(this);
            }
            return result;
        }

        #endregion // CanClickActionExecute Method

        #region ExecuteClickAction Method

        private void ExecuteClickCommand(object obj)
        {
            if (this.ClickAction != null)
            {
                this.ClickAction(this);
            }
        }

        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //NotifyPropertyChanged
    }

    public class SiCButtonDefinition : SiCControlDefinition
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates wether this definition should be used for the default button on a <c>SiCMessageBoxWindow</c>.
        /// </summary>
        public bool IsDefault { get; set; }

        #endregion //Properties

        #region Constructor

        public SiCButtonDefinition()
        {
            this.ClosesOnClick = true;
        }
        #endregion
    }
    public abstract class SiCToggleButtonDefinition : SiCControlDefinition
    {
        #region Properties
        /// <summary>
        /// Gets or sets a value that indicates if checkbox is checked or not.
        /// </summary>
        public bool IsChecked { get; set; }
        #endregion
    }

    public class SiCCheckBoxDefinition : SiCToggleButtonDefinition
    {
    }

    public class SiCRadioButtonDefinition : SiCToggleButtonDefinition
    {
    }
}
