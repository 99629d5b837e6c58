/*
 * Example: a host of FenraNo's controls (WPF, Windows). Like the product GUI, it selects the colour scheme from its
 * command line and starts a SiCCommonApp, which merges the base resources of that scheme into the application
 * resources before the window is made. The window shows the step menu (one optional step, folded until "Optional
 * steps" is checked), the tooth selector, the calendar, a button, a toggle button, a check box and the data grid.
 * A click on a tooth, smarty or jaw is written to the console; a left click selects the tooth, a right click
 * deselects it.
 * Start: FenraNoControls.exe [-colorscheme:dark]
 */
using System;
using System.Windows;
using FenraNo;
using FenraNo.CustomControls.ToothSelector.Model;
using SiCommonGUI;
using VelleVan.Consts;

namespace FenraNoControls
{
    public partial class ExampleWindow : Window
    {
        public ExampleWindow()
        {
            InitializeComponent();
            CaseGrid.ItemsSource = new[]
            {
                new { Patient = "Example Patient", Restoration = "Crown 16", Date = DateTime.Today },
                new { Patient = "Second Patient", Restoration = "Bridge 24-26", Date = DateTime.Today.AddDays(-1) },
                new { Patient = "Third Patient", Restoration = "Inlay 36", Date = DateTime.Today.AddDays(-7) }
            };

            SiCToothSelectorController controller = SiCToothSelectorController.Instance;
            controller.ElementClicked += (sender, e) =>
            {
                Console.WriteLine("Element {0} clicked ({1} button)", e.ToothNumber, e.IsLeftButton ? "left" : "right");
                if (controller.Tooths.TryGetValue(e.ToothNumber, out SiCToothRepresentation tooth))
                {
                    tooth.SelectionState = e.IsLeftButton ? SiEToothSelectionState.Selected : SiEToothSelectionState.Default;
                }
            };
            controller.JawClicked += (sender, e) => Console.WriteLine("Jaw {0} clicked ({1} button)", (SiEVirtualToothNumber)e.ToothNumber, e.IsLeftButton ? "left" : "right");
        }

        private void ClearCalendar(object sender, RoutedEventArgs e)
        {
            DateCalendar.ClearSelectedDates();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SiCControlsColorSchemeSelector.SelectColorScheme(args, SiCControlsColorSchemeSelector.EColorSchemes.Default);
            var app = new SiCCommonApp(EProduct.Ph81, null, 0);
            app.Startup += (sender, e) => new ExampleWindow().Show();
            app.Run();
        }
    }
}
