using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Block (Rohling) in einer Blockliste. Strings left null or SiSStringTemplates.GetIgnore(),
    /// flags left null and SiCOMMON_EBST_UNKNOWN keep the view model's value.
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSBlockInfo : SiSListItemInfoBase
    {
        public int nID;

        public string sName;

        public string sBlockCompanyName;

        public string sBlockMaterialName;

        public int nAttrs;

        public bool? m_tsShowCheckbox;

        public bool? m_tsIsChecked;

        public string sImageID;

        public bool? m_isRonde;

        public SiEBlockStatusIcon eStatusIcon;

        public bool? m_isCompactViewItem;
    }
}
