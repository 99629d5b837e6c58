using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Evvovik.PortalClient.FenteVex.Views
{
    // The plug-in's views: each shows its lookless control (style in Themes/Generic.xaml) on the view model in its DataContext.

    public class CerecConnectOrderDataView : ContentControl
    {
        public CerecConnectOrderDataView()
        {
            Content = new Controls.CerecConnectOrderData();
        }
    }

    public class CerecConnectOrderListView : ContentControl
    {
        public CerecConnectOrderListView()
        {
            Content = new Controls.CerecConnectOrderList();
        }
    }

    public class OrthoOrderDataView : ContentControl
    {
        public OrthoOrderDataView()
        {
            Content = new Controls.OrthoOrderData();
        }
    }
}
