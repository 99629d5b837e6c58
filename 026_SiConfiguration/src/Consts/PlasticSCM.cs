namespace SiConfiguration.Consts
{
    /// <summary>
    /// Source control data of the build.
    /// </summary>
    public static class PlasticSCM
    {
        /// <summary>
        /// The changeset the build was made from; a build from this tree carries none.
        /// </summary>
        public const string Changeset = "0";

        public static string GetChangeset()
        {
            return Changeset;
        }
    }
}
