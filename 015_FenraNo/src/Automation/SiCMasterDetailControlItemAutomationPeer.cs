/*
 * Exposes each data item of a master-detail control to UI Automation as a list item, named by the
 * SiCMasterDetailControlItem type; the parent control peer is passed in as the owner of the item.
 */
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
  public class SiCMasterDetailControlItemAutomationPeer : ItemAutomationPeer
  {
    /// <summary>
    /// Creates item automation peer.
    /// </summary>
    /// <param name="item">Corresponding data item.</param>
    /// <param name="currentMasterDetailControlAutomationPeer">Parent automation peer.</param>
    public SiCMasterDetailControlItemAutomationPeer(object item, SiCMasterDetailControlAutomationPeer currentMasterDetailControlAutomationPeer) :
      base(item, currentMasterDetailControlAutomationPeer)
    {
    }

    /// <inheritdoc />
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.ListItem;
    }

    /// <inheritdoc />
    protected override string GetClassNameCore()
    {
      // Only the simple type name is reported, without its namespace.
      return typeof(FenraNo.CustomControls.SiCMasterDetailControlItem).Name;
    }
  }
}
