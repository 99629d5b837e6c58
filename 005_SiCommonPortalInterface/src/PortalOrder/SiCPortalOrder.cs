using System;

namespace SiCommonPortalInterface.PortalOrder
{
    [Serializable]
    public class SiCPortalOrder
    {
        public string m_sPatientName;
        public string m_sDentalCaseFile;
    }
}
