/*
 * Hands out ComponentResourceKey objects that XAML and code use to find shared styles, templates,
 * images and icons in theme resource dictionaries. Each property reads its private static backing
 * field and, on the first read only, builds a key from an owning type and a string id, stores it,
 * and returns that same instance on every later read. The owning type is SiCStepMenu in the
 * StepMenu region, SiCMenu in the SiCMenu region, and this class itself in the other regions.
 * Together with the id, that type decides which resource a lookup matches. No getter depends on
 * another, so keys can be read in any order.
 */
using FenraNo.StepMenu;
using System;
using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// SiCResourceKeys defines some commonly used ResourceKeys.
    /// </summary>
    /// <remarks>
    /// Control ResourceKeys should be defined within the Control
    /// Single resourcekeys or grouped resourcekeys belonging to multiple independent controls should be defined in this class
    /// </remarks>
    public static class SiCResourceKeys
    {
        #region StepMenu

        /// <summary>
        /// Backing fields for the StepMenu keys. Each stays null until its property is first read,
        /// then holds the one instance handed out from then on. Nothing resets them, so a key, once
        /// built, lives as long as the static class.
        /// </summary>
        private static ComponentResourceKey _StepMenuNextContentButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuNextButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuBackButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuBackContentButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuControlButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuNotificationStyleResourceKey;
        private static ComponentResourceKey _StepMenuProminentButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuProgressBarStyleResourceKey;
        private static ComponentResourceKey _StepMenuContentButtonStyleResourceKey;
        private static ComponentResourceKey _StepMenuContentOkCancelFrameStyleResourceKey;
        private static ComponentResourceKey _StepMenuContentScanFrameStyleResourceKey;
        private static ComponentResourceKey _StepMenuContentOkCancelStyleResourceKey;
        private static ComponentResourceKey _ContentDynamicUpBottomStyleResourceKey;
        /// <summary>
        /// The selector id is ItemTemplateSelector without the StepMenu prefix of the property
        /// name. A XAML resource must be declared with SiCStepMenu as type and exactly this id to
        /// be found through this key.
        /// </summary>
        private static ComponentResourceKey _StepMenuItemTemplateSelectorResourceKey;

        /// <summary>
        /// Key to identify resource SiCStepMenu.NextContentButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuNextContentButtonStyleResourceKey
        {
            get
            {
                // The null test limits construction to the first read. Later reads go straight to
                // the return. ComponentResourceKey equality compares the owning type and the id,
                // so a second instance with the same pair would still match the same resource. The
                // cache saves allocations; it is not what makes lookups succeed.
                if (_StepMenuNextContentButtonStyleResourceKey == null)
                {
                    // SiCStepMenu becomes the key's TypeInTargetAssembly, so WPF looks for the
                    // resource in the theme dictionaries of the assembly that defines SiCStepMenu.
                    // The string must equal the ResourceId used in XAML character for character,
                    // including case.
                    _StepMenuNextContentButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "NextContentButtonStyle");
                }
                return _StepMenuNextContentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.NextButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuNextButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuNextButtonStyleResourceKey == null)
                {
                    // Same pattern as above. Only the id differs, so the next-button and
                    // next-content-button styles stay separate resources even though both are
                    // owned by SiCStepMenu.
                    _StepMenuNextButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "NextButtonStyle");
                }
                return _StepMenuNextButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.BackButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuBackButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuBackButtonStyleResourceKey == null)
                {
                    _StepMenuBackButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "BackButtonStyle");
                }
                return _StepMenuBackButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.BackContentButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuBackContentButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuBackContentButtonStyleResourceKey == null)
                {
                    _StepMenuBackContentButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "BackContentButtonStyle");
                }
                return _StepMenuBackContentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.ControlButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuControlButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuControlButtonStyleResourceKey == null)
                {
                    _StepMenuControlButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ControlButtonStyle");
                }
                return _StepMenuControlButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.NotificationStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuNotificationStyleResourceKey
        {
            get
            {
                if (_StepMenuNotificationStyleResourceKey == null)
                {
                    // The resource behind this id is a style, like the others in this region. What
                    // it targets is decided in XAML, not here.
                    _StepMenuNotificationStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "NotificationStyle");
                }
                return _StepMenuNotificationStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.ProminentButtonStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuProminentButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuProminentButtonStyleResourceKey == null)
                {
                    _StepMenuProminentButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ProminentButtonStyle");
                }
                return _StepMenuProminentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Key to identify resource SiCStepMenu.StepMenuProgressBarStyle.
        /// </summary>
        public static ComponentResourceKey StepMenuProgressBarStyleResourceKey
        {
            get
            {
                if (_StepMenuProgressBarStyleResourceKey == null)
                {
                    // This id keeps the StepMenu prefix, unlike the other ids in this region. A
                    // XAML entry named plain ProgressBarStyle under SiCStepMenu would therefore
                    // not match. It also differs from ProgressBarStyleResourceKey further down,
                    // which has both another id and another owning type.
                    _StepMenuProgressBarStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "StepMenuProgressBarStyle");
                }
                return _StepMenuProgressBarStyleResourceKey;
            }
        }

        /// <summary>
        /// Key for the ContentButtonStyle resource owned by SiCStepMenu. It is public, while the
        /// five keys after it are internal, so code outside this assembly can reference this one
        /// but not those.
        /// </summary>
        public static ComponentResourceKey StepMenuContentButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuContentButtonStyleResourceKey == null)
                {
                    _StepMenuContentButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ContentButtonStyle");
                }
                return _StepMenuContentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Internal key for the ContentOkCancelFrameStyle resource under SiCStepMenu. It is built
        /// lazily in the same way as the public keys.
        /// </summary>
        internal static ComponentResourceKey StepMenuContentOkCancelFrameStyleResourceKey
        {
            get
            {
                if (_StepMenuContentOkCancelFrameStyleResourceKey == null)
                {
                    _StepMenuContentOkCancelFrameStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ContentOkCancelFrameStyle");
                }
                return _StepMenuContentOkCancelFrameStyleResourceKey;
            }
        }

        /// <summary>
        /// Internal key for ContentScanFrameStyle under SiCStepMenu. The pair (SiCStepMenu,
        /// ContentScanFrameStyle) is what the XAML declaration has to repeat.
        /// </summary>
        internal static ComponentResourceKey StepMenuContentScanFrameStyleResourceKey
        {
            get
            {
                if (_StepMenuContentScanFrameStyleResourceKey == null)
                {
                    _StepMenuContentScanFrameStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ContentScanFrameStyle");
                }
                return _StepMenuContentScanFrameStyleResourceKey;
            }
        }

        /// <summary>
        /// Internal key for ContentOkCancelStyle. It is a different id from
        /// ContentOkCancelFrameStyle above, so the two keys never compare equal and may name
        /// different resources.
        /// </summary>
        internal static ComponentResourceKey StepMenuContentOkCancelStyleResourceKey
        {
            get
            {
                if (_StepMenuContentOkCancelStyleResourceKey == null)
                {
                    _StepMenuContentOkCancelStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ContentOkCancelStyle");
                }
                return _StepMenuContentOkCancelStyleResourceKey;
            }
        }

        /// <summary>
        /// The property name drops the StepMenu prefix, yet the key is still owned by SiCStepMenu.
        /// The matching resource must be declared with that type and the id
        /// ContentDynamicUpBottomStyle.
        /// </summary>
        internal static ComponentResourceKey ContentDynamicUpBottomStyleResourceKey
        {
            get
            {
                if (_ContentDynamicUpBottomStyleResourceKey == null)
                {
                    _ContentDynamicUpBottomStyleResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ContentDynamicUpBottomStyle");
                }
                return _ContentDynamicUpBottomStyleResourceKey;
            }
        }

        /// <summary>
        /// Internal key for the ItemTemplateSelector resource under SiCStepMenu. It is created on
        /// first read and cached like the others.
        /// </summary>
        internal static ComponentResourceKey StepMenuItemTemplateSelectorResourceKey
        {
            get
            {
                if (_StepMenuItemTemplateSelectorResourceKey == null)
                {
                    _StepMenuItemTemplateSelectorResourceKey = new ComponentResourceKey(typeof(SiCStepMenu), "ItemTemplateSelector");
                }
                return _StepMenuItemTemplateSelectorResourceKey;
            }
        }

        #endregion StepMenu

        #region SelectionListBubble

        /// <summary>
        /// Backing fields for the SelectionListBubble keys. This region and the two after it use
        /// SiCResourceKeys itself as the owning type. Their resources are therefore searched in the
        /// theme dictionaries of the assembly that defines this class.
        /// </summary>
        private static ComponentResourceKey _SelectionListBubbleStyleResourceKey;
        private static ComponentResourceKey _SelectionListBubbleItemTemplateSelectorResourceKey;

        public static ComponentResourceKey SelectionListBubbleStyleResourceKey
        {
            get
            {
                if (_SelectionListBubbleStyleResourceKey == null)
                {
                    // Example: the style must be declared in XAML with the pair (SiCResourceKeys,
                    // SelectionListBubbleStyle). A resource keyed with (SiCStepMenu,
                    // SelectionListBubbleStyle) compares unequal and would not be returned for
                    // this key.
                    _SelectionListBubbleStyleResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SelectionListBubbleStyle");
                }
                return _SelectionListBubbleStyleResourceKey;
            }
        }

        public static ComponentResourceKey SelectionListBubbleItemTemplateSelectorResourceKey
        {
            get
            {
                if (_SelectionListBubbleItemTemplateSelectorResourceKey == null)
                {
                    // The id here is the full SelectionListBubbleItemTemplateSelector. It is
                    // distinct from the StepMenu id ItemTemplateSelector both by id and by owning
                    // type.
                    _SelectionListBubbleItemTemplateSelectorResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SelectionListBubbleItemTemplateSelector");
                }
                return _SelectionListBubbleItemTemplateSelectorResourceKey;
            }
        }

        #endregion SelectionListBubble

        #region FenraNoCore

        /// <summary>
        /// Backing fields for the image and icon keys. Each property's id equals its name without
        /// the ResourceKey suffix, for example SiROkImage for SiROkImageResourceKey.
        /// </summary>
        private static ComponentResourceKey _SiRCancelImageResourceKey;
        private static ComponentResourceKey _SiROkImageResourceKey;
        private static ComponentResourceKey _SiRCancelIconResourceKey;
        private static ComponentResourceKey _SiROkIconResourceKey;
        private static ComponentResourceKey _SiLevelUpIconResourceKey;

        public static ComponentResourceKey SiRCancelImageResourceKey
        {
            get
            {
                if (_SiRCancelImageResourceKey == null)
                {
                    // Image and icon keys for the same meaning use different ids, SiRCancelImage
                    // here and SiRCancelIcon below. The two therefore resolve to separate
                    // resources.
                    _SiRCancelImageResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SiRCancelImage");
                }
                return _SiRCancelImageResourceKey;
            }
        }

        public static ComponentResourceKey SiROkImageResourceKey
        {
            get
            {
                if (_SiROkImageResourceKey == null)
                {
                    _SiROkImageResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SiROkImage");
                }
                return _SiROkImageResourceKey;
            }
        }

        public static ComponentResourceKey SiRCancelIconResourceKey
        {
            get
            {
                if (_SiRCancelIconResourceKey == null)
                {
                    // Lazily built key with id SiRCancelIcon under SiCResourceKeys. Like every
                    // getter here, it returns the cached instance after the first call.
                    _SiRCancelIconResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SiRCancelIcon");
                }
                return _SiRCancelIconResourceKey;
            }
        }

        public static ComponentResourceKey SiROkIconResourceKey
        {
            get
            {
                if (_SiROkIconResourceKey == null)
                {
                    _SiROkIconResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SiROkIcon");
                }
                return _SiROkIconResourceKey;
            }
        }

        public static ComponentResourceKey SiLevelUpIconResourceKey
        {
            get
            {
                if (_SiLevelUpIconResourceKey == null)
                {
                    // Key for the SiLevelUpIcon resource. It follows the same pattern as the other
                    // icon keys, with SiCResourceKeys as the owning type.
                    _SiLevelUpIconResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "SiLevelUpIcon");
                }
                return _SiLevelUpIconResourceKey;
            }
        }

        #endregion FenraNoCore

        #region SiCGridMenu

        /// <summary>
        /// Backing fields for the keys grouped under SiCGridMenu. Although the region is named
        /// after a control, these keys are owned by SiCResourceKeys, not by a control type.
        /// </summary>
        private static ComponentResourceKey _StandardButtonStyleResourceKey;
        private static ComponentResourceKey _ProgressBarStyleResourceKey;
        private static ComponentResourceKey _ToolControlBackgroundResourceKey;

        public static ComponentResourceKey StandardButtonStyleResourceKey
        {
            get
            {
                if (_StandardButtonStyleResourceKey == null)
                {
                    // The id StandardButtonStyle carries no control prefix. Any resource declared
                    // with (SiCResourceKeys, StandardButtonStyle) is found through this key.
                    _StandardButtonStyleResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "StandardButtonStyle");
                }
                return _StandardButtonStyleResourceKey;
            }
        }

        public static ComponentResourceKey ProgressBarStyleResourceKey
        {
            get
            {
                if (_ProgressBarStyleResourceKey == null)
                {
                    // This id is ProgressBarStyle under SiCResourceKeys. It is a separate key from
                    // StepMenuProgressBarStyle under SiCStepMenu, so changing one resource leaves
                    // the other untouched.
                    _ProgressBarStyleResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "ProgressBarStyle");
                }
                return _ProgressBarStyleResourceKey;
            }
        }

        public static ComponentResourceKey ToolControlBackgroundResourceKey
        {
            get
            {
                if (_ToolControlBackgroundResourceKey == null)
                {
                    // Key for ToolControlBackground under SiCResourceKeys. Its id names no style,
                    // so the resource behind it is whatever the XAML declares with that key.
                    _ToolControlBackgroundResourceKey = new ComponentResourceKey(typeof(SiCResourceKeys), "ToolControlBackground");
                }
                return _ToolControlBackgroundResourceKey;
            }
        }

        #endregion SiCGridMenu

        #region SiCMenu

        /// <summary>
        /// Backing fields for the SiCMenu keys. Here the owning type is SiCMenu, so their resources
        /// are looked up in the theme dictionaries of the assembly that defines SiCMenu. The third
        /// field begins in lower case, unlike the rest.
        /// </summary>
        private static ComponentResourceKey _BagelStyleResourceKey;
        private static ComponentResourceKey _BagelItemStyleResourceKey;
        private static ComponentResourceKey _sidePanelBagelItemStyleResourceKey;
        private static ComponentResourceKey _BagelSubItemStyleResourceKey;

        public static ComponentResourceKey BagelStyleResourceKey
        {
            get
            {
                if (_BagelStyleResourceKey == null)
                {
                    // With typeof(SiCMenu) as owner, a XAML declaration must use SiCMenu and the
                    // id BagelStyle. Using SiCResourceKeys as the type would make the keys
                    // unequal.
                    _BagelStyleResourceKey = new ComponentResourceKey(typeof(SiCMenu), "BagelStyle");
                }
                return _BagelStyleResourceKey;
            }
        }

        public static ComponentResourceKey BagelItemStyleResourceKey
        {
            get
            {
                if (_BagelItemStyleResourceKey == null)
                {
                    // BagelItemStyle, SidePanelBagelItemStyle and BagelSubItemStyle are three
                    // distinct ids under SiCMenu. Each key finds only its own resource.
                    _BagelItemStyleResourceKey = new ComponentResourceKey(typeof(SiCMenu), "BagelItemStyle");
                }
                return _BagelItemStyleResourceKey;
            }
        }

        public static ComponentResourceKey SidePanelBagelItemStyleResourceKey
        {
            get
            {
                // This getter both tests and assigns _sidePanelBagelItemStyleResourceKey. A change
                // to that field name has to be made in both places, as well as in its declaration
                // above.
                if (_sidePanelBagelItemStyleResourceKey == null)
                {
                    _sidePanelBagelItemStyleResourceKey = new ComponentResourceKey(typeof(SiCMenu), "SidePanelBagelItemStyle");
                }
                return _sidePanelBagelItemStyleResourceKey;
            }
        }

        public static ComponentResourceKey BagelSubItemStyleResourceKey
        {
            get
            {
                if (_BagelSubItemStyleResourceKey == null)
                {
                    // The last lazily built key, with id BagelSubItemStyle under SiCMenu. It is
                    // returned unchanged on every read after the first.
                    _BagelSubItemStyleResourceKey = new ComponentResourceKey(typeof(SiCMenu), "BagelSubItemStyle");
                }
                return _BagelSubItemStyleResourceKey;
            }
        }

        #endregion SiCMenu
    }
}
