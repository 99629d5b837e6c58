/*
 * Code-behind for the uninstall information page; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for UninstallInfoView.xaml
    /// </summary>
    public partial class UninstallInfoView : UserControl
    {
        #region Methods

        public UninstallInfoView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
