using System.Windows;

namespace Brarario.AppSetup.views
{
    /// <summary>
    /// The setup wizard's window: it shows the current page of AppBAViewModel.
    /// </summary>
    public partial class inLabAppWindow : Window
    {
        public inLabAppWindow()
        {
            InitializeComponent();
        }
    }
}
