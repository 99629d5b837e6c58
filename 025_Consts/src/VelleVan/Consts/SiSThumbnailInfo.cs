using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Vorschaubild eines Akquisitionsbereichs; view models compare it by reference.
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSThumbnailInfo : SiSListItemInfoBase
    {
    }
}
