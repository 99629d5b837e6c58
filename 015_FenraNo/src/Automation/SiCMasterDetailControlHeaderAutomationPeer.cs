using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using FenraNo.CustomControls;

namespace FenraNo.Automation
{
	/// <summary>
	/// Stellt den Header des MasterDetailControls über die UI Automation-Schnittstelle bereit.
	///</summary>
	public class SiCMasterDetailControlHeaderAutomationPeer : ItemsControlAutomationPeer
	{
        public SiCMasterDetailControlHeaderAutomationPeer(FenraNo.CustomControls.SiCMasterDetailControlHeader currentMasterDetailControlHeader): base(currentMasterDetailControlHeader)
        {
        }

        #region ItemsControlAutomationPeer

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new SiCMasterDetailControlHeaderItemAutomationPeer(item, this);
        }
        #endregion

        #region Pattern Interfaces
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.List;
        }

        /// <summary>
        /// Provides a string that uniquely identifies the control that is associated with this automation peer.
        /// This method provides a value for AutomationProperties.ClassName property of the automation peer.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(CustomControls.SiCMasterDetailControlHeader).Name;
        }

        #endregion
    }
}
