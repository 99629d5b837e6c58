using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Einteiliger Scankörper
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSScanBodyOnePieceInfo : SiSListItemInfoBase
    {
    }
}
