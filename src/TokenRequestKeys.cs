namespace GARTARO.C1.IdentityManagement;

public static class TokenRequestKeys
{
    /// <summary>
    /// The client id alone, for which B2C issues an access token for the app itself.
    /// </summary>
    public static readonly string[] IdentityScopes = { B2CConfig.c_clientId };
}
