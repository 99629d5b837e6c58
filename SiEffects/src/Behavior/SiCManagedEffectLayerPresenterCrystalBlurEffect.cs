using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SiEffects.Behavior
{
    /// <summary>
    /// Effect layer that shows a blurred ("crystal") picture of what lies behind it: its <see cref="SiCEffectLayer.Sources"/>,
    /// or else the source registered under the inherited <see cref="SiCManagedEffectLayerPresenter.EffectSourcesProperty"/>.
    /// </summary>
    public class SiCManagedEffectLayerPresenterCrystalBlurEffect : SiCEffectLayer
    {
        public SiCManagedEffectLayerPresenterCrystalBlurEffect()
        {
            Effect = new BlurEffect { Radius = 20, RenderingBias = RenderingBias.Performance };
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The blur needs hardware rendering (render tier 2).
        /// </summary>
        public static bool IsCrystalBlurEffectEnabled => (RenderCapability.Tier >> 16) >= 2;

        protected override IEnumerable<FrameworkElement> GetSourceElements()
        {
            if (Sources != null && Sources.Count > 0)
            {
                return base.GetSourceElements();
            }
            return new[] { SiCEffectLayerManager.GetSource(SiCManagedEffectLayerPresenter.GetEffectSources(this)) };
        }
    }
}
