/*
 * Code-behind for the uninstall result page; the constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for UninstallResultView.xaml
    /// </summary>
    public partial class UninstallResultView : UserControl
    {
        #region Methods

        public UninstallResultView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
