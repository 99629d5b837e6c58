namespace VelleVan
{
    /// <summary>
    /// Handler of the native product interface that the common GUI talks to.
    /// </summary>
    public interface SiICommonAPIHandler
    {
    }
}
