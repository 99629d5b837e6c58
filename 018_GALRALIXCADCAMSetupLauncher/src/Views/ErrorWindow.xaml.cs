using System.Windows;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            InitializeComponent();
        }
    }
}
