namespace WelsaZo.Engine.Logs
{
    /// <summary>
    /// Splits a version text "a.b.c.d" into its four numbers; a missing or unreadable part is 0.
    /// </summary>
    public class VersionSplitter
    {
        public int Major { get; }
        public int Minor { get; }
        public int Version { get; }
        public int Revision { get; }

        public VersionSplitter(string version)
        {
            string[] parts = (version ?? "").Split('.');
            Major = part(parts, 0);
            Minor = part(parts, 1);
            Version = part(parts, 2);
            Revision = part(parts, 3);
        }

        private static int part(string[] parts, int index)
        {
            int value;
            return index < parts.Length && int.TryParse(parts[index].Trim(), out value) ? value : 0;
        }
    }
}
