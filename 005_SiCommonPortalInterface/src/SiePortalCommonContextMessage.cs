/*
 * Status values for a common context request; None, the zero value, is the default.
 */
namespace SiCommonPortalInterface
{
    public enum SiEPortalCommonContextMessage
    {
        None = 0,
        Requested = 1,
        Received = 2,
        ReceiveFailed = 3,
    }
}
