/*
 * Holds the scopes and extra query parameters of one silent token request, as given to the
 * constructor, and hands them back through getters. The getters return the constructor's
 * collections themselves without copying them, so changes made later by the caller show through.
 */
using JetBrains.Annotations;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Scopes and extra query parameters of a silent token request.
/// </summary>
public class TokenParameters
{
    [NotNull]
    private readonly IEnumerable<string> m_scopes;

    [NotNull]
    private readonly Dictionary<string, string> m_extraQueryParameters;

    public TokenParameters([NotNull] IEnumerable<string> argScopes, [NotNull] Dictionary<string, string> argExtraQueryParameters)
    {
        m_scopes = argScopes;
        m_extraQueryParameters = argExtraQueryParameters;
    }

    public IEnumerable<string> GetScopes()
    {
        return m_scopes;
    }

    public Dictionary<string, string> GetExtraQueryParameters()
    {
        return m_extraQueryParameters;
    }
}
