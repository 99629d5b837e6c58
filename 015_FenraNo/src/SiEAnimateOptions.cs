namespace FenraNo
{
    /// <summary>
    /// Whether a position change is animated.
    /// </summary>
    public enum SiEAnimateOptions
    {
        NoAnimation,
        Animate
    }
}
