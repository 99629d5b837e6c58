namespace VelleVan.Consts
{
    /// <summary>
    /// The products that share the common GUI.
    /// </summary>
    public enum EProduct
    {
        Ph81
    }
}
