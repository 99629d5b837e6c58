namespace Brarario.AppSetup.enums
{
    /// <summary>
    /// The app a bundle installs, from its AppType variable.
    /// </summary>
    public enum Apps
    {
        inLabModel,
        inLabPartialFramework,
        inLabSplint
    }
}
