namespace GALRALIX.CADCAM.Setup.Launcher.Enums
{
    /// <summary>
    /// The check failures that end the launcher with an error window.
    /// </summary>
    public enum ErrorReason
    {
        CacheSpaceShortage,
        InstallSpaceShortage,
        VerificationError,
        PrerequisitesError,
        Windows7RTM,
        UnsupportedOSVersion,
        StartedFromUNCPath,
        InsufficientRights
    }
}
