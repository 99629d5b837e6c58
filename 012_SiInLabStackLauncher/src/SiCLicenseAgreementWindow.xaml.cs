/*
 * Asks for the licence agreement: Accept closes with DialogResult true, Decline or closing the
 * window gives false.
 */
using System.Windows;

namespace SiInLabStackLauncher
{
    public partial class SiCLicenseAgreementWindow : Window
    {
        public SiCLicenseAgreementWindow()
        {
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
