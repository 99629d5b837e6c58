using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// inherit this class to provide an animatable scroll viewer
    /// </summary>
    public class SiCScrollBarScrollViewer : SiCScrollViewerBaseNoButtons
    {
        /// <summary>
        /// get an animatable version of an item, please override this method
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual System.Windows.Media.Animation.Animatable GetItemRepresentation(UInt32 item)
        {
            return null;
        }
    }

}
