using System;

namespace SiCommonPortalInterface
{
    [Serializable]
    public class SiCPortalControlData
    {
        public SiCProductInfo ComProductInfo = new SiCProductInfo();

        [Serializable]
        public class SiCProductInfo
        {
            /// <summary>
            /// "product name@partner"; the part after '@' names the partner lab on the server.
            /// </summary>
            public string Product;
        }
    }
}
