using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Implementiert einen CheckBox-Container für ein DataGrid auf Basis des Frameworks.
    /// </summary>
    public class SiCDataGridCheckBoxColumn : DataGridCheckBoxColumn, SiISortedCommandParameter, SiIDataGridColumn
    {
        #region Properties

        /// <summary>
        /// Gibt an, ob der Gripper für eine Column hitTestVisible sein darf oder nicht
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(SiCDataGridCheckBoxColumn),
            new FrameworkPropertyMetadata(true)
            );

        ///<summary>
        ///Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.
        ///</summary>
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        public bool IsGripperHitTestVisible
        {
            get { return (bool)GetValue(IsGripperHitTestVisibleProperty); }
            set { SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der FenraNo.CustomControls.SiCDataGridCheckBoxColumn-Klasse.
        /// </summary>
        public SiCDataGridCheckBoxColumn()
        {
        }

        #endregion Constructor

        private SiCCheckBox GenerateCheckBox(bool isEditing, DataGridCell cell)
        {
            SiCCheckBox oSiCCB = (cell != null && cell.Content is SiCCheckBox) ? (SiCCheckBox)cell.Content : null;
            if (oSiCCB == null)
            {
                oSiCCB = new SiCCheckBox();
            }

            oSiCCB.Name = "DataGridCheckBoxColumn";
            oSiCCB.IsThreeState = IsThreeState;
            oSiCCB.IsContentQuadratic = true;
            oSiCCB.StylePattern = SiEStylePatternCheckBox.BevelSmall;
            oSiCCB.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);

            SiCDataGridHelper.ApplyStyle(isEditing, true, oSiCCB, EditingElementStyle, ElementStyle);
            SiCDataGridHelper.ApplyBinding(oSiCCB, SiCCheckBox.IsCheckedProperty, Binding);

            return oSiCCB;
        }

        /// <summary>
        /// Ruft GenerateCheckBox() für das Standardverhalten nicht editierbarer Zellen auf.<br />
        /// Gebe einen SiCCheckBox-Container für das DataGrid zurück.
        /// </summary>
        /// <param name="cell">Die Zelle, deren vorhandene SiCCheckBox wiederverwendet wird.</param>
        /// <param name="dataItem">Unbenutzt.</param>
        /// <returns>Einen SiCCheckBox-Container für das DataGrid</returns>
        protected override System.Windows.FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return GenerateCheckBox(false, cell);
        }

        /// <summary>
        /// Ruft GenerateCheckBox() for das Standardverhalten editierbarer Zellen auf.<br />
        /// Gebe einen editierbaren SiCCheckBox-Container für das DataGrid zurück.
        /// </summary>
        /// <param name="cell">Die Zelle, deren vorhandene SiCCheckBox wiederverwendet wird.</param>
        /// <param name="dataItem">Unbenutzt.</param>
        /// <returns>Einen editierbaren SiCCheckBox-Container für das DataGrid.</returns>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateCheckBox(true, cell);
        }

        object SiISortedCommandParameter.Header
        {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath
        {
            get { return this.SortMemberPath; }
        }

        ListSortDirection? SiISortedCommandParameter.SortDirection
        {
            get { return base.SortDirection; }
            set { base.SortDirection = value; }
        }
    }
}
