namespace VelleVan.Consts
{
    /// <summary>
    /// What a record's message asks of its receiver.
    /// </summary>
    public enum SiEMessageAction
    {
        SiCOMMON_EMA_NONE,
        SiCOMMON_EMA_CHANGED
    }
}
