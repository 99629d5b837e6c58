/*
 * Serializable pair of a JSON payload string and a tag saying what kind of common context data it
 * holds.
 */
using System;

namespace SiCommonPortalInterface
{
    [Serializable]
    public class SiCPortalCommonContextData
    {
        public string DataJson;
        public SiEPortalCommonContextDataType Type;
    }
}
