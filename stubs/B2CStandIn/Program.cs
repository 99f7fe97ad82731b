// Stand-in for the Azure AD B2C sign-in service behind B2CConfig's authority, for tests and the
// example only. It signs in one fixed user without a page: authorize redirects at once with a
// single-use code, and the token endpoint trades a code or a refresh token (each good once) for new
// tokens. The id token is an unsigned JWT. Started by stubs/start.sh on https port 443.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;

const string c_userId = "5b8f2a39-4c1e-4f5a-9d61-0c2e7b3a9f14";
const string c_tenantId = "2f9c6d1e-8a47-4b3c-a5e0-7d1f3c9b6e28";

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
WebApplication app = builder.Build();

ConcurrentDictionary<string, bool> codes = new ConcurrentDictionary<string, bool>();
ConcurrentDictionary<string, bool> refreshTokens = new ConcurrentDictionary<string, bool>();

string NewSecret() => WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));

string Issue(ConcurrentDictionary<string, bool> issued)
{
    string secret = NewSecret();
    issued[secret] = true;
    return secret;
}

string Base64UrlJson(object value) => WebEncoders.Base64UrlEncode(JsonSerializer.SerializeToUtf8Bytes(value));

app.MapGet("/tfp/{tenant}/{policy}/oauth2/v2.0/authorize", (HttpRequest request) =>
{
    string redirectUri = request.Query["redirect_uri"];
    return Results.Redirect(QueryHelpers.AddQueryString(redirectUri,
        new Dictionary<string, string> { ["code"] = Issue(codes), ["state"] = request.Query["state"] }));
});

app.MapPost("/tfp/{tenant}/{policy}/oauth2/v2.0/token", async (HttpRequest request, string policy) =>
{
    IFormCollection form = await request.ReadFormAsync();
    bool granted = (string)form["grant_type"] switch
    {
        "authorization_code" => codes.TryRemove((string)form["code"] ?? string.Empty, out _),
        "refresh_token" => refreshTokens.TryRemove((string)form["refresh_token"] ?? string.Empty, out _),
        _ => false
    };
    if (!granted)
    {
        return Results.Json(new Dictionary<string, string>
        {
            ["error"] = "invalid_grant",
            ["error_description"] = "The grant is unknown or has been used."
        }, statusCode: 400);
    }

    long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    Dictionary<string, object> claims = new Dictionary<string, object>
    {
        ["iss"] = $"https://{request.Host.Host}/{c_tenantId}/v2.0/",
        ["aud"] = (string)form["client_id"],
        ["iat"] = now,
        ["nbf"] = now,
        ["exp"] = now + 3600,
        ["ver"] = "1.0",
        ["sub"] = c_userId,
        ["oid"] = c_userId,
        ["tid"] = c_tenantId,
        ["name"] = "Test User",
        ["emails"] = new[] { "test.user@vendor.example" },
        ["tfp"] = policy
    };

    return Results.Json(new Dictionary<string, object>
    {
        ["token_type"] = "Bearer",
        ["scope"] = (string)form["scope"],
        ["expires_in"] = 3600,
        ["access_token"] = NewSecret(),
        ["refresh_token"] = Issue(refreshTokens),
        ["client_info"] = Base64UrlJson(new { uid = $"{c_userId}-{policy.ToLowerInvariant()}", utid = c_tenantId }),
        ["id_token"] = $"{Base64UrlJson(new { alg = "none", typ = "JWT" })}.{Base64UrlJson(claims)}."
    });
});

app.Run();
