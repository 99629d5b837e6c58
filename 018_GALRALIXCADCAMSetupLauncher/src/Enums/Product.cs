namespace GALRALIX.CADCAM.Setup.Launcher.Enums
{
    /// <summary>
    /// The product named by the launcher's ProductName, upper-cased and without whitespace.
    /// </summary>
    public enum Product
    {
        unknown,
        CEREC,
        CERECOrtho,
        CERECCAM,
        MyCrownDesign,
        inLab,
        inLabCAM
    }
}
