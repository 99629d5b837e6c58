namespace FenraNo.CustomControls
{
    /// <summary>
    /// Where the connector arrow of a bubble or separator points.
    /// </summary>
    public enum SiEConnectorDirection
    {
        None,
        Auto,
        Left,
        Up,
        Right,
        Down
    }
}
