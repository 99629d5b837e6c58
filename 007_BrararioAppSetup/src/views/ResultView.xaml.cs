/*
 * Code-behind for the install result page; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for ResultView.xaml
    /// </summary>
    public partial class ResultView : UserControl
    {
        #region Methods

        public ResultView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
