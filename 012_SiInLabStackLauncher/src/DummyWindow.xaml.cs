/*
 * Window whose constructor starts the given process, so building it launches the main application.
 */
using System.Diagnostics;
using System.Windows;


namespace SiInLabStackLauncher
{
	public partial class DummyWindow : Window
    {
        public DummyWindow(Process appProcess)
        {
            InitializeComponent();
            appProcess.Start(); // JIRA CAM-1313: work around of infinite execution
        }
    }
}
