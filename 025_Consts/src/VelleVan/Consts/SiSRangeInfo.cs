using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// A value within a range (e.g. a slider). Its value is taken over only when eMsgAction is
    /// SiCOMMON_EMA_CHANGED and m_dValue is not NaN.
    /// </summary>
    [Serializable]
    public class SiSRangeInfo
    {
        public SiEMessageAction eMsgAction;

        /// <summary>
        /// aktueller Wert; NaN = kein Wert
        /// </summary>
        public double m_dValue;
    }
}
