namespace GALRALIX.CADCAM.Setup.Launcher.Enums
{
    public enum Displaymode
    {
        normal,
        quiet
    }
}
