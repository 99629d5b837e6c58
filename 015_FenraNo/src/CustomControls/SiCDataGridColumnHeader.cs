using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using FenraNo.CustomControls.Primitives;


namespace FenraNo.CustomControls
{
    /// <summary>
    /// Der ColumnHeader dient der Datenpräsentation des Spaltenkopfes im <code>DataGrid</code>.
    /// </summary>
    [TemplatePart(Name = TemplatePartNameRightHeaderGripper, Type = typeof(SiCThumb))]//BUG 49399
    public class SiCDataGridColumnHeader : System.Windows.Controls.Primitives.DataGridColumnHeader
    {
        #region TemplateParts
        //BUG 49399
        private const string TemplatePartNameRightHeaderGripper = "PART_RightHeaderGripper";

        /// <summary>
        /// Dieser Part ist der rechte Gripper im Header.
        /// </summary>
        private SiCThumb _rightHeaderGripper;
        #endregion TemplateParts

        #region Properties

        /// <summary>
        /// Child-Element kann auf die vorherige Spalte zugreifen.
        /// </summary>
        public static readonly DependencyProperty PreviousColumnProperty = DependencyProperty.Register("PreviousColumn", typeof(SiIDataGridColumn), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// Gibt zurück oder setzt (internal) die vorherige Spalte.
        /// </summary>
        [System.ComponentModel.Description("Gibt zurück oder setzt (internal) die vorherige Spalte.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public SiIDataGridColumn PreviousColumn
        {
            get { return (SiIDataGridColumn)GetValue(PreviousColumnProperty); }
            internal set { SetValue(PreviousColumnProperty, value); }
        }


        /// <summary>
        /// Child-Element kann auf die nächste Spalte zugreifen.
        /// </summary>
        public static readonly DependencyProperty NextColumnProperty = DependencyProperty.Register("NextColumn", typeof(SiIDataGridColumn), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// Gibt zurück oder setzt (internal) die nächste Spalte.
        /// </summary>
        [System.ComponentModel.Description("Gibt zurück oder setzt (internal) die nächste Spalte.")] 
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public SiIDataGridColumn NextColumn
        {
            get { return (SiIDataGridColumn)GetValue(NextColumnProperty); }
            internal set { SetValue(NextColumnProperty, value); }
        }


        /// <summary>
        /// Child-Element kann erkennen, ob es sich um die erste Spalte handelt.
        /// </summary>
        public static readonly DependencyProperty IsFirstItemProperty = DependencyProperty.Register("IsFirstItem", typeof(bool), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(false)
            );
        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob diese Column die Erste in der Liste ist
        /// </summary>
        [System.ComponentModel.Description("Gibt einen Wert zurück, der festlegt, ob diese Column die Erste in der Liste ist")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsFirstItem
        {
            get { return (bool)GetValue(IsFirstItemProperty); }
            internal set { SetValue(IsFirstItemProperty, value); }
        }


        /// <summary>
        /// Child-Element kann erkennen, ob es sich um die letzte Spalte handelt.
        /// </summary>
        public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.Register("IsLastItem", typeof(bool), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(false)
            );
        
        /// <summary>
        /// Gibt einen Wert zurück, der festlegt, ob diese Column die Letzte in der Liste ist
        /// </summary>
        [System.ComponentModel.Description("Gibt einen Wert zurück, der festlegt, ob diese Column die Letzte in der Liste ist")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsLastItem
        {
            get { return (bool)GetValue(IsLastItemProperty); }
            internal set { SetValue(IsLastItemProperty, value); }
        }


        //BUG 49428/50800
        /// <summary>
        /// Child-Element kann erkennen, ob es sich um die letzte nicht leere Spalte-Header handelt.
        /// </summary>
        public static readonly DependencyProperty IsLastItemWithContentProperty = DependencyProperty.Register("IsLastItemWithContent", typeof(bool), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(false)
            );

        /// <summary>
        /// Gibt an, ob es sich um den letzten Spalten-Header handelt, wessen Content nicht null ist.
        /// </summary>
        [System.ComponentModel.Description("Gibt an, ob es sich um den letzten Spalten-Header handelt, wessen Content nicht null ist.")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsLastItemWithContent
        {
            get { return (bool)GetValue(IsLastItemWithContentProperty); }
            set { SetValue(IsLastItemWithContentProperty, value); }
        }



        /// <summary>
        /// Child-Element kann erkennen, ob der Header ein Pflichtfeld ist.
        /// </summary>
        public static readonly DependencyProperty IsMandatoryProperty = DependencyProperty.Register("IsMandatory", typeof(bool), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(false)
            );

        /// <summary>
        /// Header als Pflichtfeld markieren
        /// </summary>
        [System.ComponentModel.Description("Header als Pflichtfeld markieren")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsMandatory
        {
            get { return (bool)GetValue(IsMandatoryProperty); }
            set { SetValue(IsMandatoryProperty, value); }
        }



        /// <summary>
        /// Child-Element kann erkennen, ob es sich um Icon handelt.
        /// </summary>
        public static readonly DependencyProperty IsIconProperty = DependencyProperty.Register("IsIcon", typeof(bool), typeof(SiCDataGridColumnHeader),
            new FrameworkPropertyMetadata(false)
            );
        
        /// <summary>
        /// Gibt zurück ob der Header ein Icon ist
        /// </summary>
        [System.ComponentModel.Description("Gibt zurück ob der Header ein Icon ist")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsIcon
        {
            get { return (bool)GetValue(IsIconProperty); }
            set { SetValue(IsIconProperty, value); }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der FenraNo.CustomControls.SiCDataGridColumnHeader-Klasse.
        /// </summary>
        public SiCDataGridColumnHeader()
        {
        }

        static SiCDataGridColumnHeader()
        {
            // Laut MSDN sollen statische Propertys im static-ctor gesetzt werden.
            // Microsoft, bitte setzt es in eurem ctor oder behandelt es als read-only. Nun muessen wir mit der Situation klay werden.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGridColumnHeader), new FrameworkPropertyMetadata(typeof(SiCDataGridColumnHeader)));
        }

        #endregion Constructor
        
        #region Overrides

        /// <summary>
        /// Greift auf die Objekte im Template zu und setzt globale Eigenschaften.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _rightHeaderGripper = this.GetTemplateChild(TemplatePartNameRightHeaderGripper) as SiCThumb;
            if (_rightHeaderGripper != null)
            {
                _rightHeaderGripper.PreviewMouseDoubleClick += HeaderGripper_PreviewMouseDoubleClick;
            }
        }
        #endregion Overrides

        #region Event-Handlers
        //BUG 49399
        /// <summary>
        /// EventHandler für Behandlung eines Doppelklicks auf dem Gripper. 
        /// Wenn der Gripper der letzten Spalte ist und die Eigenschaft PreventDoubleClickOnLastColumn auf "True" steht, so wird der DoubleClick nicht weiter bearbeitet.
        /// </summary>
        /// <param name="sender">Das Object, von welchem der aufgerufen Event-Handler abstammt.</param>
        /// <param name="e">Die Informationen über den ausgeführten RoutedEvent.</param>
        void HeaderGripper_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            object preventDoubleClick = GetValue(SiCDataGrid.PreventDoubleClickOnLastColumnProperty);
            if (IsLastItem && preventDoubleClick is bool && (bool)preventDoubleClick)
            {
                e.Handled = true;
            }
        }
        #endregion Event-Handlers
    }
}
