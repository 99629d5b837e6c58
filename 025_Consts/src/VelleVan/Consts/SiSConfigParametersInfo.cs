using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Konfigurationsparameter
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSConfigParametersInfo : SiSListItemInfoBase
    {
    }
}
