using System;
using System.Threading.Tasks;
using SiCommonPortalInterface.PortalOrder;

namespace SiCommonPortalInterface
{
    /// <summary>
    /// The portal client as the CAD/CAM host sees it.
    /// </summary>
    public interface SiIPortalInterface
    {
        /// <summary>
        /// The portal adds a step-menu item (function, text, enabled); the host shows it and calls DoStepMenuItemFunctionAsync when it is clicked.
        /// </summary>
        event Action<SiEPortalStepMenuItemFunction, string, bool> StepMenuItemAdded;

        /// <summary>
        /// The portal enables (true) or disables (false) a step-menu item it added.
        /// </summary>
        event Action<SiEPortalStepMenuItemFunction, bool> StepMenuItemUpdated;

        event Action StepMenuDeleted;

        /// <summary>
        /// The portal asks the host to close it; the flag tells whether to disconnect from the server.
        /// </summary>
        event Action<bool> ClosePortalRequested;

        /// <summary>
        /// Starts the portal client of the given type in the host's gui control (a Panel) for the given order.
        /// </summary>
        Task<bool> StartAsync(SiEPortalClientType clientType, SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, SiCPortalOrder order, object guiControl);

        Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction function, bool? isSelectable);

        Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData);
    }
}
