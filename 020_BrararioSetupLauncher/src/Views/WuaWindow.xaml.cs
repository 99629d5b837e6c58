using System.Windows;

namespace Brarario.Setup.Launcher.Views
{
    public partial class WuaWindow : Window
    {
        public WuaWindow()
        {
            InitializeComponent();
        }
    }
}
