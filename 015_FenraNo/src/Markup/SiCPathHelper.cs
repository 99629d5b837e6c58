namespace FenraNo.Markup
{
    /// <summary>
    /// Helpers for binding paths.
    /// </summary>
    public static class SiCPathHelper
    {
        /// <summary>
        /// The path of the object that holds the last property ("A.B[1].C" gives "A.B[1]", "A" gives "").
        /// </summary>
        public static string GetBasePath(string propertyPath)
        {
            int depth = 0;
            for (int i = propertyPath.Length - 1; i >= 0; i--)
            {
                char c = propertyPath[i];
                if (c == ']' || c == ')')
                    depth++;
                else if (c == '[' || c == '(')
                    depth--;
                else if (c == '.' && depth == 0)
                    return propertyPath.Substring(0, i);
            }
            return string.Empty;
        }
    }
}
