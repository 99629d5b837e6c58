/*
 * Same JSON-plus-kind pair as the common context data, but for user context, and exposed as
 * properties rather than fields.
 */
using System;

namespace SiCommonPortalInterface
{
    [Serializable]
    public class SiCPortalUserContextData
    {
        public string DataJson { get; set; }
        public SiEPortalUserContextDataType Type { get; set; }
    }
}
