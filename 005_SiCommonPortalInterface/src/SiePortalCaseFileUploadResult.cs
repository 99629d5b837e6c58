/*
 * Outcome of a case file upload, with None as the zero default before any result is set.
 */
namespace SiCommonPortalInterface
{
    public enum SiePortalCaseFileUploadResult
    {
        None = 0,
        UploadOk = 1,
        UploadFailed = 2,
    }
}
