using System.Windows.Input;

namespace SiCommonGUI.Commands.WorkflowMessage.Level1
{
    /// <summary>
    /// Workflow commands of the first level: activating one of the workflow tabs.
    /// </summary>
    public static class SiCWFM1
    {
        public static readonly RoutedCommand TabAdministrationActivate = new RoutedCommand("TabAdministrationActivate", typeof(SiCWFM1));
        public static readonly RoutedCommand TabAcquisitionActivate = new RoutedCommand("TabAcquisitionActivate", typeof(SiCWFM1));
        public static readonly RoutedCommand TabMarginActivate = new RoutedCommand("TabMarginActivate", typeof(SiCWFM1));
        public static readonly RoutedCommand TabRestorationActivate = new RoutedCommand("TabRestorationActivate", typeof(SiCWFM1));
        public static readonly RoutedCommand TabMillActivate = new RoutedCommand("TabMillActivate", typeof(SiCWFM1));
    }
}
