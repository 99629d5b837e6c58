/*
 * Kinds of user context payload; LabProfile is the only member and the zero default.
 */
using System;

namespace SiCommonPortalInterface
{
    [Flags]
    public enum SiEPortalUserContextDataType
    {
        LabProfile = 0,
    }
}
