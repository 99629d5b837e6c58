using SiCommonPortalInterface.PortalOrder;

namespace SiCommonPortalController
{
    using SiCommonPortalInterface;

    /// <summary>
    /// Represents the portalz client initialize data
    /// </summary>
    public class SiCPortalClientData
    {
        /// <summary>
        /// Gets or sets the protal client
        /// </summary>
        public SiIPortalInterface PortalClient { get; set; }

        /// <summary>
        /// Gets or sets the control data
        /// </summary>
        public SiCPortalControlData ControlData { get; set; }

        /// <summary>
        /// Gets or sets the environment data
        /// </summary>
        public SiCPortalEnvironmentData EnvironmentData { get; set; }

        /// <summary>
        /// Gets or sets the order
        /// </summary>
        public SiCPortalOrder Order { get; set; }

        /// <summary>
        /// Gets or sets the gui control
        /// </summary>
        public object GuiControl { get; set; }

        /// <summary>
        /// Get or sets the client Id
        /// </summary>
        public string PortalClientId { get; set; }

        /// <summary>
        /// Get or sets the portal client typ
        /// </summary>
        public SiEPortalClientType ClientType { get; set; }

        /// <summary>
        /// Gets or sets a value indication if the portal is in background
        /// </summary>
        public bool IsInBackground { get; set; }
    }
}
