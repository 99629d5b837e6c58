/*
 * Reads the current user's identity from a ClaimsPrincipal: the id comes from the first "sub"
 * claim parsed as a Guid, and the name from the first "name" claim. GetUserId builds on
 * TryGetUserId and turns a missing id into an exception.
 */
using System;
using System.Security.Claims;

namespace Evvovik
{
    public static class ClaimsPrincipalExtensions
    {
        public static Guid GetUserId(this ClaimsPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            // A missing "sub" claim and one whose value is not a Guid both arrive here as null.
            var userId = principal.TryGetUserId();

            if (userId == null)
                throw new InvalidOperationException("The claims principal has no user id.");

            return userId.Value;
        }

        public static Guid? TryGetUserId(this ClaimsPrincipal principal)
        {
            var claim = principal?.FindFirst(c => c.Type == "sub");

            Guid userId;

            if (claim != null && Guid.TryParse(claim.Value, out userId))
                return userId;

            return null;
        }

        public static string TryGetUserName(this ClaimsPrincipal principal)
        {
            if (principal == null)
                return null;

            return principal.FindFirst(c => c.Type == "name")?.Value;
        }

    }
}
