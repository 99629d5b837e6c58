/*
 * Hosts an empty WPF window whose construction starts the prepared application process.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace BelreTro
{
	public partial class DummyWindow : Window
	{
		public DummyWindow( Process appProcess )
		{
			this.InitializeComponent();

			appProcess.Start();
		}
	}
}
