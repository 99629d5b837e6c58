/*
 * Code-behind for the progress page; the constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressView : UserControl
    {
        #region Methods

        public ProgressView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
