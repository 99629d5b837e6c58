using System.Windows;

namespace Brarario.Setup.Launcher.Views
{
    public partial class Splash : Window
    {
        public Splash()
        {
            InitializeComponent();
        }
    }
}
