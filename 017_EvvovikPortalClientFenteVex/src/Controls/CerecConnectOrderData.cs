/*
 * Content control whose default style key is its own type, so WPF applies a theme style keyed by
 * this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.PortalClient.FenteVex.Controls
{
    public class CerecConnectOrderData : ContentControl
    {
        static CerecConnectOrderData()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CerecConnectOrderData),
                new FrameworkPropertyMetadata(typeof(CerecConnectOrderData)));
        }
    }
}
