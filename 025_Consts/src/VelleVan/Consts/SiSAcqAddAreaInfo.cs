using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Bereich, der zur Akquisition hinzugefügt werden kann
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSAcqAddAreaInfo : SiSListItemInfoBase
    {
        public ECAIAreaType m_eAreaType;

        /// <summary>
        /// Flag ob der Bereich Inhalt hat; null = unverändert
        /// </summary>
        public bool? m_hasContent;
    }
}
