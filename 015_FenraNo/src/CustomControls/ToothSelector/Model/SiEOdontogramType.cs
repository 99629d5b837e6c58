namespace FenraNo.CustomControls.ToothSelector.Model
{
    /// <summary>
    /// ToothSelector Odontogram type.
    /// </summary>
    public enum SiEOdontogramType
    {
        eOT_International,
        eOT_USA
    }
}
