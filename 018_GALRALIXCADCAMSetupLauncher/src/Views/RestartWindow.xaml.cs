using System.Windows;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public partial class RestartWindow : Window
    {
        public RestartWindow()
        {
            InitializeComponent();
        }
    }
}
