using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Implementiert eine <see cref="T:System.Windows.Controls.DataGridCell" /> auf Basis des Frameworks.
    /// </summary>
    public class SiCDataGridCell : DataGridCell
    {
        /// <summary>
        /// Instanziiert eine neue SiCDataGridCell
        /// </summary>
        public SiCDataGridCell()
        {
        }

        static SiCDataGridCell()
        {
            // Laut MSDN sollen statische Propertys im static-ctor gesetzt werden.
            // Microsoft, bitte setzt es in eurem ctor oder behandelt es als read-only. Nun muessen wir mit der Situation klay werden.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGridCell), new FrameworkPropertyMetadata(typeof(SiCDataGridCell)));
        }
    }
}
