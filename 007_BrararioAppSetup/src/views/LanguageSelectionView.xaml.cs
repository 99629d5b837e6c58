/*
 * Code-behind for the language selection page; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for LanguageSelectionView.xaml
    /// </summary>
    public partial class LanguageSelectionView : UserControl
    {
        #region Methods

        public LanguageSelectionView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
