using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Element eines Bagel-Menüs. NONE values and a null flag keep the view model's value.
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSBagelItemInfo : SiSListItemInfoBase
    {
        public SiEAddonIconType m_eAddonIcon;

        public SiEBagelItemType m_eBagelItemType;

        public SiEDisabledToolTip m_eDisabledToolTip;

        public SiEToolTip m_eToolTip;

        public bool? m_isCompactViewItem;

        /// <summary>
        /// Wertebereich (z.B. Schieberegler); null = kein Bereich
        /// </summary>
        public SiSRangeInfo m_rangeInfo;
    }
}
