namespace VelleVan.Consts
{
    /// <summary>
    /// Fixed string values with a meaning of their own in info records.
    /// </summary>
    public static class SiSStringTemplates
    {
        /// <summary>
        /// A string field holding this value carries no value: the view model keeps its own.
        /// </summary>
        private const string IGNORE = "<SiSStringTemplates.Ignore>";

        public static string GetIgnore()
        {
            return IGNORE;
        }
    }
}
