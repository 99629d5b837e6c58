/*
 * Status values for the user context: startup success or failure, a failed data selection, or
 * whether data came from the server or the file system.
 */
namespace SiCommonPortalInterface
{
    public enum SiEPortalUserContextMessage
    {
        None = 0,
        StartupFailed = 1,
        StartedSuccessfully = 2,
        DataSelectionFailed = 3,
        DataFromServer = 4,
        DataFromFileSystem = 5,
    }
}
