using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Basisklasse für Action-Spalten im DataGrid.
    /// </summary>
    public abstract class SiCDataGridActionColumn : DataGridColumn, SiISortedCommandParameter, SiIDataGridColumn
    {
        #region Public Consts
        public const string PropCommand = "Command";
        public const string PropIsVisible = "IsVisible";
        public const string PropDescription = "Description";
        public const string PropContentGeometry = "ContentGeometry";

        public const string PropCommandBinding = "CommandBinding";
        public const string PropCommandParameterBinding = "CommandParameterBinding";
        public const string PropHasAdditionalActionOnTheRight = "HasAdditionalActionOnTheRight";
        public const string PropIsVisibleBinding = "IsVisibleBinding";
        public const string PropDescriptionBinding = "DescriptionBinding";
        public const string PropContentGeometryBinding = "ContentGeometryBinding";
        public const string PropHasAdditionalActionOnTheRightBinding = "HasAdditionalActionOnTheRightBinding";

        #endregion

        #region Private Fields
        private BindingBase _commandBinding;
        private BindingBase _commandParameterBinding;
        private BindingBase _isVisibleBinding;
        private BindingBase _descriptionBinding;
        private BindingBase _contentGeometryBinding;
        private BindingBase _hasAdditionalActionOnTheRightBinding;

        #endregion

        #region Public Static Fields

        public static readonly DependencyProperty DescriptionProperty;
        public static readonly DependencyProperty ContentGeometryProperty;
        public static readonly DependencyProperty HasAdditionalActionOnTheRightProperty;
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty;

        #endregion

        #region abstract methods

        /// <summary>
        /// Diese Methode muss in den abgeleiteten Klassen implementiert werden und das eigentlich ControlObjekt erzeugen, bzw. zurückliefern.
        /// </summary>
        /// <returns>ControlObjekt in der Spalte.</returns>
        protected abstract FrameworkElement GenerateActionControl();

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public virtual BindingBase CommandBinding
        {
            get { return _commandBinding; }
            set
            {
                if (!ReferenceEquals(_commandBinding, value))
                {
                    BindingBase oldBinding = _commandBinding;
                    _commandBinding = value;

                    OnCommandBindingChanged(oldBinding, _commandBinding);
                }
            }
        }
        /// <inheritdoc />
        public virtual BindingBase CommandParameterBinding
        {
            get { return _commandParameterBinding; }
            set
            {
                if (!ReferenceEquals(_commandParameterBinding, value))
                {
                    BindingBase oldBinding = _commandParameterBinding;
                    _commandParameterBinding = value;

                    OnCommandParameterBindingChanged(oldBinding, _commandParameterBinding);
                }
            }
        }
        /// <inheritdoc />
        public virtual BindingBase IsVisibleBinding
        {
            get { return _isVisibleBinding; }
            set
            {
                if (!ReferenceEquals(_isVisibleBinding, value))
                {
                    BindingBase oldBinding = _isVisibleBinding;
                    _isVisibleBinding = value;

                    OnIsVisibleBindingChanged(oldBinding, _isVisibleBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Beschreibung der Action, die als ToolTip dargestellt werden soll. Wird von DescriptionBinding überschrieben.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Beschreibung der Action, die als ToolTip dargestellt werden soll. Wird von DescriptionBinding überschrieben.")]
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        /// <inheritdoc />
        public virtual BindingBase DescriptionBinding
        {
            get { return _descriptionBinding; }
            set
            {
                if (!ReferenceEquals(_descriptionBinding, value))
                {
                    BindingBase oldBinding = _descriptionBinding;
                    _descriptionBinding = value;

                    OnDescriptionBindingChanged(oldBinding, _descriptionBinding);
                }
            }
        }
        /// <inheritdoc />
        public virtual BindingBase ContentGeometryBinding
        {
            get { return _contentGeometryBinding; }
            set
            {
                if (!ReferenceEquals(_contentGeometryBinding, value))
                {
                    BindingBase oldBinding = _contentGeometryBinding;
                    _contentGeometryBinding = value;

                    OnContentGeometryBindingChanged(oldBinding, _contentGeometryBinding);
                }
            }
        }

        /// <summary>
        /// Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist. Wird von ContentGeometryBinding überschrieben.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist. Wird von ContentGeometryBinding überschrieben.")]
        public Geometry ContentGeometry
        {
            get { return (Geometry)GetValue(ContentGeometryProperty); }
            set { SetValue(ContentGeometryProperty, value); }
        }

        /// <inheritdoc />
        public virtual BindingBase HasAdditionalActionOnTheRightBinding
        {
            get { return _hasAdditionalActionOnTheRightBinding; }
            set
            {
                if (!ReferenceEquals(_hasAdditionalActionOnTheRightBinding, value))
                {
                    BindingBase oldBinding = _hasAdditionalActionOnTheRightBinding;
                    _hasAdditionalActionOnTheRightBinding = value;

                    OnHasAdditionalActionOnTheRightBindingChanged(oldBinding, _hasAdditionalActionOnTheRightBinding);
                }
            }
        }

        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob eine weitere Aktion rechts neben dieser liegt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob eine weitere Aktion rechts neben dieser liegt.")]
        public bool HasAdditionalActionOnTheRight
        {
            get { return (bool)GetValue(HasAdditionalActionOnTheRightProperty); }
            internal set { SetValue(HasAdditionalActionOnTheRightProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible
        {
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        #endregion

        #region Constructors

        static SiCDataGridActionColumn()
        {
            DescriptionProperty = DependencyProperty.Register(PropDescription, typeof(string), typeof(SiCDataGridActionColumn));
            ContentGeometryProperty = DependencyProperty.Register(PropContentGeometry, typeof(Geometry), typeof(SiCDataGridActionColumn));
            HasAdditionalActionOnTheRightProperty = DependencyProperty.Register(PropHasAdditionalActionOnTheRight, typeof(bool), typeof(SiCDataGridActionColumn), new FrameworkPropertyMetadata(false));
            IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(SiCDataGridActionColumn), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Erzeugt eine Instanz der Klasse SiCDataGridActionColumn.
        /// </summary>
        public SiCDataGridActionColumn()
        {
            CanUserReorder = true;
            CanUserResize = false;
            CanUserSort = false;
            MinWidth = 48;
            MaxWidth = 48;

            SetValue(SiCDataGridColumnService.PreventVisualSelectionProperty, true);
        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Überschreibt die DataGrid-Methode.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return GenerateActionControl();
        }

        /// <summary>
        /// Überschreibt die DataGrid-Methode.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateActionControl();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Wird aufgerufen, wenn die IsVisibleBinding-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für IsVisibleBinding.</param>
        /// <param name="newBinding">Neuer Wert für IsVisibleBinding.</param>
        protected virtual void OnIsVisibleBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropIsVisibleBinding);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die CommandBinding-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für CommandBinding.</param>
        /// <param name="newBinding">Neuer Wert für CommandBinding.</param>
        protected virtual void OnCommandBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropCommandBinding);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die CommandParameterBinding-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für CommandParameterBinding.</param>
        /// <param name="newBinding">Neuer Wert für CommandParameterBinding.</param>
        protected virtual void OnCommandParameterBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropCommandParameterBinding);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die DescriptionBinding-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für DescriptionBinding.</param>
        /// <param name="newBinding">Neuer Wert für DescriptionBinding.</param>
        protected virtual void OnDescriptionBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropDescriptionBinding);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die ContentGeometryBinding-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für ContentGeometryBinding.</param>
        /// <param name="newBinding">Neuer Wert für ContentGeometryBinding.</param>
        protected virtual void OnContentGeometryBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropContentGeometryBinding);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die HasAdditionalActionOnTheRight-Property verändert wurde.
        /// </summary>
        /// <param name="oldBinding">Alter Wert für HasAdditionalActionOnTheRight.</param>
        /// <param name="newBinding">Neuer Wert für HasAdditionalActionOnTheRight.</param>
        protected virtual void OnHasAdditionalActionOnTheRightBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            NotifyPropertyChanged(PropHasAdditionalActionOnTheRightBinding);
        }
        #endregion

        #region SiISortedCommandParameter Members

        object SiISortedCommandParameter.Header
        {
            get { return Header; }
        }

        string SiISortedCommandParameter.SortMemberPath
        {
            get { return SortMemberPath; }
        }

        ListSortDirection? SiISortedCommandParameter.SortDirection
        {
            get { return SortDirection; }
            set { SortDirection = value; }
        }

        #endregion
    }
}
