/*
 * Portal user roles as bit flags; PurchaserAndContractor equals Purchaser | Contractor, since 1 |
 * 2 = 3.
 */
using System;

namespace SiCommonPortalInterface
{
    [Flags]
    public enum SiEPortalUserRole
    {
        Unknown = 0,
        Purchaser = 1,
        Contractor = 2,
        PurchaserAndContractor = 3,
    }
}
