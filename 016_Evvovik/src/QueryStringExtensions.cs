/*
 * Appends a query parameter only when its value is non-null; an empty string is still added, as
 * "key=".
 */
using Microsoft.AspNetCore.Http;

namespace Evvovik
{
    public static class QueryStringExtensions
    {
        public static QueryString AddIfNotNull(this QueryString queryString, string key, string value)
        {
            return value != null ? queryString.Add(key, value) : queryString;
        }
    }
}
