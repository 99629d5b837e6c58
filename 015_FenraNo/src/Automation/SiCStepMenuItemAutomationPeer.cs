using FenraNo.StepMenu;
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
  public class SiCStepMenuItemAutomationPeer : ItemAutomationPeer
  {
    /// <summary>
    /// Creates item automation peer.
    /// </summary>
    /// <param name="item">Corresponding data item.</param>
    /// <param name="stepMenuAutomationPeer">Parent automation peer.</param>
    public SiCStepMenuItemAutomationPeer(object item, SiCStepMenuAutomationPeer stepMenuAutomationPeer) :
      base(item, stepMenuAutomationPeer)
    {
    }

    /// <inheritdoc />
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.MenuItem;
    }

    /// <inheritdoc />
    protected override string GetClassNameCore()
    {
      return typeof(SiCStepMenuItem).Name;
    }
  }
}
