using Microsoft.Identity.Client;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Keeps MSAL's token cache outside of MSAL.
/// </summary>
public interface ICacheCreator
{
    void BindToTokenCacheCallbacks(ITokenCache argTokenCache);

    bool CacheFileExists();
}
