/*
 * Code-behind for the setup configuration page; its constructor just loads the layout defined in
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// Interaction logic for SetupConfigurationView.xaml
    /// </summary>
    public partial class SetupConfigurationView : UserControl
    {
        #region Methods

        public SetupConfigurationView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
