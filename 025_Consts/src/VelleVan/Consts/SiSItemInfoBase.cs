using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Base of all info records. A flag left null carries no value: the view model keeps its own.
    /// </summary>
    [Serializable]
    public class SiSItemInfoBase
    {
        public bool? isEnabled;

        public bool? isSelected;

        public bool? isVisible;

        /// <summary>
        /// Hervorhebung des Elements
        /// </summary>
        public bool? m_bHighlight;
    }
}
