/*
 * Code-behind for the license agreement page; its constructor just loads the layout defined in
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using GalaSoft.MvvmLight.Messaging;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for LicenseAgreementView.xaml
    /// </summary>
    public partial class LicenseAgreementView : UserControl
    {
        #region Methods

        public LicenseAgreementView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
