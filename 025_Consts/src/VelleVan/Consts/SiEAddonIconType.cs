namespace VelleVan.Consts
{
    /// <summary>
    /// Zusatzsymbol eines Bagel-Elements; NONE in a record keeps the view model's icon.
    /// </summary>
    public enum SiEAddonIconType
    {
        SiCOMMON_EAIT_NONE,
        SiCOMMON_EAIT_NEW_PROCESS,
        SiCOMMON_EAIT_USER_INPUT
    }
}
