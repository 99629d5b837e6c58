/*
 * Adds a public Result field to a standard Button, holding the answer that a click reports.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TorsaZo
{
    public class SiCMessageBoxButton : Button
    {
        public EMessageBoxResult Result = EMessageBoxResult.eMBR_Ok;
    }
}
