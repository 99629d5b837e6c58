/*
 * A templated control that only carries the state an add-on indicator needs: which SiEAddOn to
 * show, whether it is the small variant, a progress value and a count. It has no logic of its own.
 * Each value is a plain dependency property with a default (SiEAddOn.None, false, 0.0 and 0), so a
 * template can bind to it and callers can set each one on its own. The static constructor points
 * the default style key at this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    public class SiCAddOn : Control
    {
        #region Properties

        /// <summary>
        ///     Gibt zurück oder setzt das AddOn, welches zusätzlich an diesem Control dargestellt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(
            "Gibt zurück oder setzt das AddOn, welches zusätzlich an diesem Control dargestellt werden soll.")]
        public SiEAddOn CurrentAddOn
        {
            get => (SiEAddOn) GetValue(CurrentAddOnProperty);
            set => SetValue(CurrentAddOnProperty, value);
        }

        /// <summary>
        ///     Gibt zurück ob es sich beim CurrentAddon um ein Small-AddOn handelt.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück ob es sich beim CurrentAddon um ein Small-AddOn handelt.")]
        public bool IsCurrentAddOnSmall
        {
            get => (bool) GetValue(IsCurrentAddOnSmallProperty);
            set => SetValue(IsCurrentAddOnSmallProperty, value);
        }

        /// <summary>
        ///     Gibt zurück oder setzt den Progress für SiEAddOn.Progress und SiEAddOn.ErrorProgress.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(
            "Gibt zurück oder setzt den Progress für SiEAddOn.Progress und SiEAddOn.ErrorProgress.")]
        public double Progress
        {
            get => (double) GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        ///     Gibt zurück oder setzt den Zahlenwert für SiEAddOn.Count und SiEAddOn.CountFlat.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(
            "Gibt zurück oder setzt den Zahlenwert für SiEAddOn.Count und SiEAddOn.CountFlat.")]
        public int Count
        {
            get => (int) GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        #endregion

        #region Registrations

        /// <summary>
        /// Defaults to SiEAddOn.None, so an instance where nothing is set shows that value until a
        /// binding or setter changes it.
        /// </summary>
        public static readonly DependencyProperty CurrentAddOnProperty = DependencyProperty.Register(
            nameof(CurrentAddOn), typeof(SiEAddOn), typeof(SiCAddOn),
            new FrameworkPropertyMetadata(SiEAddOn.None));

        /// <summary>
        /// This flag is independent: nothing here derives it from CurrentAddOn, so callers must
        /// keep the two consistent.
        /// </summary>
        public static readonly DependencyProperty IsCurrentAddOnSmallProperty = DependencyProperty.Register(
            nameof(IsCurrentAddOnSmall), typeof(bool), typeof(SiCAddOn), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// No validation or coercion callback is registered, so any double is stored as given,
        /// including negative values or NaN. Any range limit is left to the template or to the
        /// caller.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            nameof(Progress), typeof(double), typeof(SiCAddOn), new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Count is stored the same way, without checks, and starts at 0.
        /// </summary>
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register(
            nameof(Count), typeof(int), typeof(SiCAddOn), new FrameworkPropertyMetadata(0));

        #endregion

        #region Constructor

        static SiCAddOn()
        {
            // Needed so that a theme style keyed to SiCAddOn is applied instead of the plain
            // Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCAddOn),
                new FrameworkPropertyMetadata(typeof(SiCAddOn)));
        }

        #endregion
    }
}
