/*
 * Public fields with no logic; any behaviour comes from SiSListItemInfoBase and the class
 * attributes.
 */
using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Serializable needs every field, inherited ones included, to be of a serializable type.
    /// </summary>
    [Serializable()]
    [SiCGenerateViewModel()]
    public class SiSAcqAreaCalculationInfo: SiSListItemInfoBase
    {            
        /// <summary>
        /// Align Area type
        /// </summary>               
        public ECAIAreaType m_eAreaType;
        
        /// <summary>
        /// Stays null unless a caller sets it, so readers must allow for no identifier.
        /// </summary>
        public string m_sGUID;

        /// <summary>
        /// the acquisition/calculation progress
        /// </summary>
        public int m_iCalculationProgress = 0;
    }
}
