/*
 * Extends the stock WPF hyperlink column without changing how its cells are generated. It adds a
 * gripper hit-test flag, a custom comparer and the name of a property to compare on, all as
 * dependency properties, so they can be set in XAML or through bindings. Through
 * SiISortedCommandParameter it passes out the inherited header and sort path, and reads and writes
 * the sort direction. CompareBindingBase is always null here, so no cell binding is offered for
 * comparison.
 */
namespace FenraNo.CustomControls {
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    public class SiCDataGridHyperlinkColumn : DataGridHyperlinkColumn, SiIColumnComparer, SiISortedCommandParameter, SiIDataGridColumn {

        #region  - Properties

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

        /// <summary>
        /// Registered without metadata, so the comparer is null until one is assigned.
        /// </summary>
        public static readonly DependencyProperty CurrentColumnComparerProperty = DependencyProperty.Register("CurrentColumnComparer", typeof(IComparer), typeof(SiCDataGridHyperlinkColumn));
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

        /// <summary>
        /// Defaults to null, which means no property name is given.
        /// </summary>
        public static readonly DependencyProperty ComparePropertyNameProperty = DependencyProperty.Register("ComparePropertyName", typeof(string), typeof(SiCDataGridHyperlinkColumn));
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
            // Always returns null, so this column never supplies a binding for comparison.
            get { return null; }
        }

        /// <summary>
        /// Defaults to true. The field is declared after the property that uses it, which is fine
        /// because the property reads it only at run time, after all static fields have been
        /// initialised.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(SiCDataGridHyperlinkColumn), new FrameworkPropertyMetadata(true));
        #endregion

        #region Konstruktoren
        public SiCDataGridHyperlinkColumn() { }
        #endregion //Konstruktoren

        #region - Interface Implementations

        /// <summary>
        /// Forwards to the inherited Header.
        /// </summary>
        object SiISortedCommandParameter.Header {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath {
            get { return this.SortMemberPath; }
        }

        /// <summary>
        /// Writes go straight to the column's SortDirection, so a sort command setting it here
        /// changes the column itself.
        /// </summary>
        ListSortDirection? SiISortedCommandParameter.SortDirection {
            get { return this.SortDirection; }
            set { this.SortDirection = value; }
        }
        #endregion
    }
}
