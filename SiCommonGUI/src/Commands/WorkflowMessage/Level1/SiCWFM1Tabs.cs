using System.Windows.Input;

namespace SiCommonGUI.Commands.WorkflowMessage.Level1
{
    /// <summary>
    /// Shortcuts of the workflow tabs, Ctrl+1 to Ctrl+5 in the order of the workflow.
    /// </summary>
    public static class SiCWFM1Tabs
    {
        public static readonly SiCShortcut AdministrationActivate = new SiCShortcut(SiCWFM1.TabAdministrationActivate, new KeyGesture(Key.D1, ModifierKeys.Control));
        public static readonly SiCShortcut AcquisitionActivate = new SiCShortcut(SiCWFM1.TabAcquisitionActivate, new KeyGesture(Key.D2, ModifierKeys.Control));
        public static readonly SiCShortcut MarginActivate = new SiCShortcut(SiCWFM1.TabMarginActivate, new KeyGesture(Key.D3, ModifierKeys.Control));
        public static readonly SiCShortcut RestorationActivate = new SiCShortcut(SiCWFM1.TabRestorationActivate, new KeyGesture(Key.D4, ModifierKeys.Control));
        public static readonly SiCShortcut MillActivate = new SiCShortcut(SiCWFM1.TabMillActivate, new KeyGesture(Key.D5, ModifierKeys.Control));
    }
}
