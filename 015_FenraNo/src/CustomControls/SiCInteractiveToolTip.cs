/*
 * Tooltip content control that turns plain string content into a SiCTextBlock and forwards
 * hyperlink preview-mouse-down events from that block through its own Hyperlink_PreviewMouseDown
 * event. A string assigned to Content is wrapped, and setting Content again re-enters
 * OnPropertyChanged with the new block as NewValue. In that pass a block whose EvaluatedText is
 * non-empty gets subscribed. The static helper attaches tooltip content to any element as a
 * behavior.
 */
namespace FenraNo.CustomControls
{
    #region [Using Directives]
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    #endregion
    public class SiCInteractiveToolTip : ContentControl
    {
        #region [DependencyProperties]

        /// <summary>
        /// Defaults to false; the control's code never reads it.
        /// </summary>
        public static readonly DependencyProperty HasBlurredBackgroundProperty = DependencyProperty.Register("HasBlurredBackground", typeof(bool), typeof(SiCInteractiveToolTip), new FrameworkPropertyMetadata(false));

        #endregion [/DependencyProperties]

        #region [Properties]

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("HasBlurredBackground")]
        public bool HasBlurredBackground
        {
            get => (bool)GetValue(HasBlurredBackgroundProperty);
            set => SetValue(HasBlurredBackgroundProperty, value);
        }

        #endregion [/Properties]

        #region [ctor]

        /// <summary>
        /// Makes the control pick up the default style keyed by its own type, not the one for
        /// ContentControl.
        /// </summary>
        static SiCInteractiveToolTip() => DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCInteractiveToolTip), new FrameworkPropertyMetadata(typeof(SiCInteractiveToolTip)));

        #endregion [/ctor]

        #region [overrides]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ContentProperty)
            {
                // Unsubscribe the replaced block first so it no longer forwards clicks after it
                // leaves Content.
                if (e.OldValue is SiCTextBlock previousTextBlock) previousTextBlock.Hyperlink_PreviewMouseDown -= OnHyperlink_PreviewMouseDown;
                if (e.NewValue is string)
                {
                    SiCTextBlock newTextBlock = new SiCTextBlock();
                    newTextBlock.EvaluatedText = e.NewValue as string;
                    this.Content = newTextBlock;
                }
                else if (e.NewValue is SiCTextBlock)
                {
                    SiCTextBlock newTextBlock = e.NewValue as SiCTextBlock;
                    // Blocks with empty EvaluatedText are not subscribed, so their hyperlinks
                    // raise nothing here.
                    if (!newTextBlock.EvaluatedText.IsNullOrEmpty())
                    {
                        newTextBlock.Hyperlink_PreviewMouseDown += OnHyperlink_PreviewMouseDown;
                    }
                    else
                    {
                        SiCTextBlock oldTextBlock = e.OldValue as SiCTextBlock;
                        if (oldTextBlock != null && !oldTextBlock.EvaluatedText.IsNullOrEmpty()) oldTextBlock.Hyperlink_PreviewMouseDown -= OnHyperlink_PreviewMouseDown;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new behavior to the target's Interaction behaviors each call, so calling twice
        /// attaches two behaviors.
        /// </summary>
        public static Behaviors.SiCInteractiveToolTipBehavior AddInteractiveToolTip(DependencyObject target, object tooltip)
        {
            Behaviors.SiCInteractiveToolTipBehavior behavior = new Behaviors.SiCInteractiveToolTipBehavior();
            behavior.Content = tooltip;
            Interaction.GetBehaviors(target).Add(behavior);
            return behavior;
        }
        #endregion[/overrides]

        #region [events]
        public event EventHandler<EventArgs> Hyperlink_PreviewMouseDown;
        protected virtual void OnHyperlink_PreviewMouseDown(object sender, EventArgs e)
        {
            // Events from any sender other than a SiCHyperlink are dropped.
            if(sender is SiCHyperlink)
            {
                Hyperlink_PreviewMouseDown?.Invoke(sender, e);
            }
        }
        #endregion
    }
}
