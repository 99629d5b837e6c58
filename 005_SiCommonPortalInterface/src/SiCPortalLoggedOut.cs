/*
 * Result of a logout attempt; it has no constructor, so its fields start at defaults: false and
 * null.
 */
namespace SiCommonPortalInterface
{
    public class SiCPortalLoggedOut
    {
        public bool bSuccess;
        public string sErrorMessage;
    }
}
