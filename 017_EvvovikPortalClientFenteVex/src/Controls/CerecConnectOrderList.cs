/*
 * Plain control whose default style key is its own type, so its template comes from a theme style
 * keyed by this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.PortalClient.FenteVex.Controls
{
    public class CerecConnectOrderList: Control
    {
        static CerecConnectOrderList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CerecConnectOrderList),
                new FrameworkPropertyMetadata(typeof(CerecConnectOrderList)));
        }
    }
}
