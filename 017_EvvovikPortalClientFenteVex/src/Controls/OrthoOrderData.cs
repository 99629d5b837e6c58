/*
 * Defines a ContentControl subclass with no members of its own; its static constructor makes WPF
 * look up a default style keyed by this type instead of ContentControl's.
 */
#region

using System.Windows;
using System.Windows.Controls;
using Evvovik.PortalClient.DataService.Repository;

#endregion

namespace Evvovik.PortalClient.FenteVex.Controls
{
    public class OrthoOrderData : ContentControl
    {
        #region constructors

        static OrthoOrderData()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(OrthoOrderData), new FrameworkPropertyMetadata(typeof(OrthoOrderData)));
        }

        #endregion
    }
}
