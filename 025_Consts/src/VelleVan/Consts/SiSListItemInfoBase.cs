using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Base of the info records shown as list items: grouping and sort order.
    /// </summary>
    [Serializable]
    public class SiSListItemInfoBase : SiSItemInfoBase
    {
        /// <summary>
        /// Marks m_uiSortIndex as "no value": the view model keeps its sort index.
        /// </summary>
        private const uint SORT_INDEX_IGNORE = uint.MaxValue;

        /// <summary>
        /// Beschreibung der Gruppe; null or SiSStringTemplates.GetIgnore() keeps the current one
        /// </summary>
        public string m_sGroupDescription;

        /// <summary>
        /// ID der Gruppe; null or SiSStringTemplates.GetIgnore() keeps the current one
        /// </summary>
        public string m_sGroupID;

        /// <summary>
        /// Gruppierungsmodus; IGNORE keeps the current one
        /// </summary>
        public SiEGroupMode m_eGroupMode;

        /// <summary>
        /// Sortierindex; GetSortIndexIgnore() keeps the current one
        /// </summary>
        public uint m_uiSortIndex;

        public static uint GetSortIndexIgnore()
        {
            return SORT_INDEX_IGNORE;
        }
    }
}
