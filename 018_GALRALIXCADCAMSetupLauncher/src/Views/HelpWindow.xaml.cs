using System.Windows;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}
