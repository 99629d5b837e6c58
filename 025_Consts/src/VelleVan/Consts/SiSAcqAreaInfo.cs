using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Akquisitionsbereich; a flag left null keeps the view model's value.
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSAcqAreaInfo : SiSListItemInfoBase
    {
        public ECAIAreaType m_eAreaType;

        /// <summary>
        /// Zielbereich beim Kopieren/Verschieben
        /// </summary>
        public ECAIAreaType m_eDestinationAreaType;

        public SiEAreaSelectionType m_eSelectionType;

        public bool? m_hasUnmergedClusters;

        public bool? m_isDragableCopyMove;

        public bool? m_isDragableDelete;

        public bool? m_isImmutable;

        public bool? m_isLocked;

        public bool? m_isObligatory;

        public bool? m_isThumbnailBarActive;

        /// <summary>
        /// Vorschaubild; null = unverändert
        /// </summary>
        public SiSThumbnailInfo m_thumbnail;
    }
}
