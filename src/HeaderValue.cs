using System.Net.Http.Headers;

using JetBrains.Annotations;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Aggregates all needed headers for profile info request.
/// </summary>
internal class HeaderValue
{
    internal static AuthenticationHeaderValue Create([NotNull] string argAccessToken)
    {
        // A null token yields an empty bearer value rather than an exception.
        return new AuthenticationHeaderValue("Bearer", argAccessToken ?? string.Empty);
    }
}
