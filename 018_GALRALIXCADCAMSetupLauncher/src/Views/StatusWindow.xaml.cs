using System.Windows;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public partial class StatusWindow : Window
    {
        public StatusWindow()
        {
            InitializeComponent();
        }
    }
}
