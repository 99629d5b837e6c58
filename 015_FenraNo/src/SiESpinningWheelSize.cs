namespace FenraNo
{
    /// <summary>
    /// Size of the spinning wheel (chosen by its template).
    /// </summary>
    public enum SiESpinningWheelSize
    {
        Default
    }
}
