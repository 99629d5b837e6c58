/*
 * Gives a SiCStepMenu a UI Automation peer reported as a menu; each item of the menu gets a
 * SiCStepMenuItemAutomationPeer that has this peer as its owner.
 */
using System.Windows.Automation.Peers;
using FenraNo.StepMenu;

namespace FenraNo.Automation
{
  public class SiCStepMenuAutomationPeer : ItemsControlAutomationPeer
  {
    public SiCStepMenuAutomationPeer(SiCStepMenu stepMenu) : base(stepMenu)
    {
    }

    protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
    {
      return new SiCStepMenuItemAutomationPeer(item,this);
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.Menu;
    }

    protected override string GetClassNameCore()
    {
      return typeof(SiCStepMenu).Name;
    }

  }
}
