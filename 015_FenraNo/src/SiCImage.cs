/*
 * An Image that lets HitTestRequired subscribers decide the result of point and geometry hit
 * tests. The base result is computed first and passed in SiCHitTestEventArgs. Whatever
 * HitTestResult the handlers leave in the args is returned. With no subscribers, the base result
 * is returned unchanged.
 */
namespace FenraNo
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class SiCImage : System.Windows.Controls.Image, SiIHitTestCallback
    {
        /// <summary>
        /// See IHitTestCallback
        /// </summary>
        public event EventHandler<SiCHitTestEventArgs> HitTestRequired;

        /// <summary>
        /// Initializes the <see cref="SiCImage"/> class.
        /// </summary>
        static SiCImage()
        {
        }

        protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
        {
            // For geometry tests, the result left by the handlers must be null or a
            // GeometryHitTestResult, or this cast throws InvalidCastException.
            return (GeometryHitTestResult)this.OnHitTestRequired(hitTestParameters, base.HitTestCore(hitTestParameters));
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return this.OnHitTestRequired(hitTestParameters, base.HitTestCore(hitTestParameters));
        }

        private HitTestResult OnHitTestRequired(HitTestParameters hitTestParameters, HitTestResult hitTestResult)
        {
            if (this.HitTestRequired != null)
            {
                SiCHitTestEventArgs args = new SiCHitTestEventArgs(hitTestParameters, hitTestResult);
                // Handlers run synchronously in subscription order. The result that counts is the
                // value in args after the last handler has run.
                this.HitTestRequired(this, args);
                return args.HitTestResult;
            }

            return hitTestResult;
        }
    }
}
