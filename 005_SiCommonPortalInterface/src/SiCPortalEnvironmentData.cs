using System;

namespace SiCommonPortalInterface
{
    [Serializable]
    public class SiCPortalEnvironmentData
    {
        public string m_sCulture;
    }
}
