using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// An entry of a selection list (e.g. SiSConfigELCCamInfo.m_SoundList).
    /// </summary>
    [Serializable]
    public class SiSKeyValuePair
    {
    }
}
