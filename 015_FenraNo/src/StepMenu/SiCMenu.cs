using System.Windows;
using System.Windows.Controls;

namespace FenraNo.StepMenu
{
    /// <summary>
    /// Menu of this library; its "Bagel" styles are keyed by this type (see <see cref="SiCResourceKeys"/>).
    /// </summary>
    public class SiCMenu : Menu
    {
        static SiCMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMenu), new FrameworkPropertyMetadata(typeof(SiCMenu)));
        }
    }
}
