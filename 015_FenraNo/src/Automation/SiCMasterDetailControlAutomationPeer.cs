/*
 * Exposes the master-detail control to UI Automation as a list. Each data item is wrapped in a
 * SiCMasterDetailControlItemAutomationPeer, and the child list is extended with a header peer and
 * an expander peer when the control has those parts.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo.Automation
{
	/// <summary>
	/// Stellt das MasterDetailControl über die UI Automation-Schnittstelle bereit.
	///</summary>
	public class SiCMasterDetailControlAutomationPeer : ItemsControlAutomationPeer
	{
        public SiCMasterDetailControlAutomationPeer(FenraNo.CustomControls.SiCMasterDetailControl currentMasterDetailControl) : base(currentMasterDetailControl)
        {
        }

        #region ItemsControlAutomationPeer

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Called by the base class for each data item, and this peer is passed along with the
            // item.
            return new SiCMasterDetailControlItemAutomationPeer(item, this);
        }


        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base result may be null. It is replaced with an empty list so that the header
            // and expander peers can still be appended.
            var peers = base.GetChildrenCore();

            if (peers == null)
            {
                peers = new List<AutomationPeer>();
            }


            // Header and expander peers are added after the item peers, so they come last in child
            // order. New peer objects are created on every call.
            if (Owner is CustomControls.SiCMasterDetailControl)
            {
                var mdc = Owner as CustomControls.SiCMasterDetailControl;
                if (mdc.Header != null)
                {
                    peers.Add(new SiCMasterDetailControlHeaderAutomationPeer(mdc.Header));
                }
                if (mdc.ContentExpander != null)
                {
                    peers.Add(new System.Windows.Automation.Peers.ExpanderAutomationPeer(mdc.ContentExpander));
                }
            }

            return peers;
        }
        #endregion

        #region Pattern Interfaces
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a List, the same as the header peer.
            return AutomationControlType.List;
        }

        /// <summary>
        /// Provides a string that uniquely identifies the control that is associated with this automation peer.
        /// This method provides a value for AutomationProperties.ClassName property of the automation peer.
        /// </summary>
        protected override string GetClassNameCore()
        {
            // Fixed to the control's type name, so subclasses report this same class name.
            return typeof(CustomControls.SiCMasterDetailControl).Name;
        }

        #endregion
    }
}
