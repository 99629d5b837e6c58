/*
 * Result of a login attempt; a new instance starts as a success with an empty error message and an
 * empty credentials blob, so callers only set fields on failure or once credentials exist.
 */
namespace SiCommonPortalInterface
{
    public class SiCPortalLoggedIn
    {
        public bool bSuccess;
        public string sErrorMessage;
        public string sCredentialsBlob;
        public SiCPortalLoggedIn()
        {
            bSuccess = true;
            sErrorMessage = string.Empty;
            sCredentialsBlob = string.Empty;
        }
    }
}
