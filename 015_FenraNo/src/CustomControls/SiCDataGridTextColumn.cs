namespace FenraNo.CustomControls {
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Eine DataGridTextColumnklasse welche die Parent Konzepte einhält und neue Funktionalität ermöglicht
    /// </summary>
    public class SiCDataGridTextColumn : DataGridTextColumn, SiIColumnComparer, SiISortedCommandParameter, SiIDataGridColumn {

        #region  - Properties

        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(SiCDataGridTextColumn), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible {
            get { return (bool)this.GetValue(IsGripperHitTestVisibleProperty); }
            set { this.SetValue(IsGripperHitTestVisibleProperty, value); }
        }

        public static readonly DependencyProperty CurrentColumnComparerProperty = DependencyProperty.Register("CurrentColumnComparer", typeof(IComparer), typeof(SiCDataGridTextColumn));
        /// <summary>
        /// Gibt zurück oder setzt einen entsprecheneden IComparer mit dem eine Spalte individuell sortiert werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen entsprecheneden IComparer mit dem eine Spalte individuell sortiert werden kann.")]
        public IComparer CurrentColumnComparer {
            get { return (IComparer)this.GetValue(CurrentColumnComparerProperty); }
            set { this.SetValue(CurrentColumnComparerProperty, value); }
        }

        public static readonly DependencyProperty ComparePropertyNameProperty = DependencyProperty.Register("ComparePropertyName", typeof(string), typeof(SiCDataGridTextColumn));
        /// <summary>
        /// Gibt zurück oder setzt den Namen der Property auf deren Basis sortiert werden soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Namen der Property auf deren Basis sortiert werden soll.")]
        public string ComparePropertyName {
            get { return (string)this.GetValue(ComparePropertyNameProperty); }
            set { this.SetValue(ComparePropertyNameProperty, value); }
        }

        public BindingBase CompareBindingBase {
            get { return this.Binding; }
        }
        #endregion

        #region Konstruktoren
        public SiCDataGridTextColumn() { }
        #endregion //Konstruktoren

        #region - Methods

        private void SyncProperties(FrameworkElement element) {
            SiCDataGridHelper.SyncColumnProperty(this, element, TextElement.FontFamilyProperty, DataGridTextColumn.FontFamilyProperty);
            SiCDataGridHelper.SyncColumnProperty(this, element, TextElement.FontSizeProperty, DataGridTextColumn.FontSizeProperty);
            SiCDataGridHelper.SyncColumnProperty(this, element, TextElement.FontStyleProperty, DataGridTextColumn.FontStyleProperty);
            SiCDataGridHelper.SyncColumnProperty(this, element, TextElement.FontWeightProperty, DataGridTextColumn.FontWeightProperty);
            SiCDataGridHelper.SyncColumnProperty(this, element, TextElement.ForegroundProperty, DataGridTextColumn.ForegroundProperty);
        }

        #endregion //Methoden

        #region - V5 ++

        protected override
        FrameworkElement GenerateElement(DataGridCell cell, object dataItem) {

            SiCTextBlock textBlock = new SiCTextBlock();
            textBlock.Name = "DataGridTextColumn";
            textBlock.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            SyncProperties(textBlock);

            SiCDataGridHelper.ApplyStyle(false, false, textBlock, EditingElementStyle, ElementStyle);
            SiCDataGridHelper.ApplyBinding(textBlock, TextBlock.TextProperty, this.Binding);

            //Binding als Die da fontfamily gebunden etc wird setzte ich einen zusätzlichen Binding auf die Foreground damit 
            //die Textblöcke die Farbe von ihren Parent erben wenn sie kein eigenen binding haben. Dies ist dann wichtig wen die Parentstyles nachträglich ändern.
            //Bsp. CB Selected VS. MouseOver die Hintergrundfarbe der Schrift muss immer geupdatet werden.
            Binding binding = new Binding(TextElement.ForegroundProperty.Name);
            binding.Mode = BindingMode.OneWay;
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            SiCDataGridHelper.ApplyBinding(textBlock, TextBlock.ForegroundProperty, binding);

            return textBlock;
        }

        protected override
        FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) {
            SiCTextBox textBox = new SiCTextBox();
            textBox.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            textBox.StylePattern = SiEStylePatternTextBox.BevelSmall;
            textBox.Margin = new Thickness(5, 0, 5, 0);

            SyncProperties(textBox);

            SiCDataGridHelper.ApplyStyle(true, false, textBox, EditingElementStyle, ElementStyle);

            SiCDataGridHelper.ApplyBinding(textBox, TextBox.TextProperty, this.Binding);

            return textBox;
        }
        #endregion

        #region - Interface Implementations

        object SiISortedCommandParameter.Header {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath {
            get { return this.SortMemberPath; }
        }

        ListSortDirection? SiISortedCommandParameter.SortDirection {
            get { return this.SortDirection; }
            set { this.SortDirection = value; }
        }
        #endregion
    }
}
