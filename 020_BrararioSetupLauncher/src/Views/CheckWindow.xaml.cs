using System.Windows;

namespace Brarario.Setup.Launcher.Views
{
    public partial class CheckWindow : Window
    {
        public CheckWindow()
        {
            InitializeComponent();
        }

        private void exitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
