/*
 * Prefixes used to match logger category names with StartsWith, as LoggerFactoryProxy does. Each
 * ends in a dot, so "Evvovik." matches "Evvovik.Net" but not a category named "EvvovikTools".
 */
namespace Evvovik.Logging
{
    public class WellKnownLoggingSources
    {
        public static readonly string AspNet = "Microsoft.AspNet.";
        public static readonly string DataEntity = "Microsoft.Data.Entity.";
        public static readonly string EntityFramework = "Microsoft.EntityFrameworkCore.";
        public static readonly string Extensions = "Microsoft.Extensions.";
        public static readonly string IdentityModel = "IdentityModel.";
        public static readonly string IdentityServer4 = "IdentityServer4.";
        public static readonly string Evvovik = "Evvovik.";
    }
}
