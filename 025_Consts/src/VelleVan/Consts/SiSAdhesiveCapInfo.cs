using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Klebekappe
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSAdhesiveCapInfo : SiSListItemInfoBase
    {
        /// <summary>
        /// Name; null or SiSStringTemplates.GetIgnore() keeps the current one
        /// </summary>
        public string m_sAdhesiveCapName;

        public uint m_uiAdhesiveCapID;
    }
}
