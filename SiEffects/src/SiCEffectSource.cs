using System.Windows;

namespace SiEffects
{
    /// <summary>
    /// An element whose picture an effect layer shows.
    /// </summary>
    public class SiCEffectSource
    {
        public SiCEffectSource(FrameworkElement sourceFrameworkElement)
        {
            SourceFrameworkElement = sourceFrameworkElement;
        }

        public FrameworkElement SourceFrameworkElement { get; }
    }
}
