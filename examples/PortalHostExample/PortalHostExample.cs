using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SiCommonPortalController;
using SiCommonPortalInterface;
using SiCommonPortalInterface.PortalOrder;

namespace PortalHostExample
{
    /// <summary>
    /// Does what the CAD/CAM host does: points the portal at the DentalPortal server (machine-scope portal setting),
    /// checks and loads the bundled portal client through 013, creates its PortalManagerHub and starts the portal of
    /// the given client type in a panel for an order with a case file. The portal's step menu becomes buttons (SiCPortalStepMenuCommand),
    /// enabled as the portal says.
    /// ORTHO: log in (dentist / secret on the stand-in), the order is created and its case file uploaded, pick a lab
    /// of the ortho lab list, enter the gender: "Submit" is enabled and adds the order to the cart, submits it and lists it.
    /// CerecOverview: log in as overview / secret (a Dentist_V2 account), the order list shows the Submitted orders (set an
    /// order's state at the stand-in's console); open one, go back, edit it and save it with the step menu.
    /// VIPBoxOM, FenteVex: log in as dentist / secret, pick a lab and enter the gender: the complete order is written.
    /// Start: PortalHostExample.exe [case file] [server base address, default http://127.0.0.1:8733/DentalPortal/]
    ///        [client type: ORTHO (default), CerecOverview, VIPBoxOM or FenteVex]
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var caseFile = args.Length > 0 ? args[0] : typeof(Program).Assembly.Location;
            var clientType = args.Length > 2 ? (SiEPortalClientType)Enum.Parse(typeof(SiEPortalClientType), args[2], true) : SiEPortalClientType.ORTHO;
            SiCPortalRegistryHelper.SetConfigString(SiCPortalRegistryHelper.SiERegistryScope.System, "Portal", "WebServiceUrl",
                                                    args.Length > 1 ? args[1] : "http://127.0.0.1:8733/DentalPortal/");

            var manager = SiCPortalAssemblyManager.Instance;
            if (manager.LoadAssembly() != SiCPortalAssemblyManager.LoadAssemblyStates.Successful)
            {
                MessageBox.Show("The portal client could not be loaded.");
                return;
            }
            var portal = (SiIPortalInterface)Activator.CreateInstance(manager.UsedAssembly.GetType(SiCPortalAssemblyManager.PortalManagerHubName));

            var stepMenu = new StackPanel { Orientation = Orientation.Horizontal };
            var portalPanel = new Grid();
            var root = new DockPanel();
            DockPanel.SetDock(stepMenu, Dock.Bottom);
            root.Children.Add(stepMenu);
            root.Children.Add(portalPanel);
            var window = new Window { Title = "Portal host example", Width = 800, Height = 600, Content = root };

            portal.StepMenuDeleted += () => stepMenu.Children.Clear();
            portal.StepMenuItemAdded += (function, text, enabled) => stepMenu.Children.Add(new Button
            {
                Content = text,
                IsEnabled = enabled,
                Command = new SiCPortalStepMenuCommand { Type = function, ExecuteAsyncCommand = portal.DoStepMenuItemFunctionAsync }
            });
            portal.StepMenuItemUpdated += (function, enabled) =>
            {
                foreach (var button in stepMenu.Children.OfType<Button>().Where(button => ((SiCPortalStepMenuCommand)button.Command).Type == function))
                {
                    button.IsEnabled = enabled;
                }
            };
            portal.ClosePortalRequested += disconnect => window.Close();

            window.Loaded += async (sender, e) => await portal.StartAsync(
                clientType,
                new SiCPortalControlData { ComProductInfo = { Product = "CEREC Ortho@FenteVex" } },
                new SiCPortalEnvironmentData { m_sCulture = "en-US" },
                new SiCPortalOrder { m_sPatientName = "Example Patient", m_sDentalCaseFile = caseFile },
                portalPanel);
            new Application().Run(window);
        }
    }
}
