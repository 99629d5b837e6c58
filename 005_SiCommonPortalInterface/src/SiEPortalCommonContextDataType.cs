/*
 * Kinds of common context payload; DateTime is the zero value, so it is also the default.
 */
using System;

namespace SiCommonPortalInterface
{
    [Flags]
    public enum SiEPortalCommonContextDataType
    {
        DateTime = 0,
        WorkstationInfo = 1,
    }
}
