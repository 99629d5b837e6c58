/*
 * Gives a SiCStatebar a UI Automation peer reported as a custom control whose class name is the
 * SiCStatebar type name.
 */
using FenraNo.StepMenu;
using System.Windows.Automation.Peers;

namespace FenraNo.Automation
{
  public class SiCStatebarAutomationPeer : FrameworkElementAutomationPeer
  {

    public SiCStatebarAutomationPeer(SiCStatebar statebar) : base(statebar)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
      return typeof(SiCStatebar).Name;
    }

  }
}
