using System.Windows;

namespace Brarario.Setup.Launcher.Views
{
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            InitializeComponent();
        }

        private void exitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
