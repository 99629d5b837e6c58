namespace FenraNo.Converter
{
    /// <summary>
    /// Unit conversion of SiCUnitConverter.
    /// </summary>
    public enum UnitMode
    {
        MinutesToTime,
        MinutesTo12Hours
    }
}
