// The library's caller: signs in interactively, then acquires a token silently.
// Usage: dotnet run --project example -- [--company] [uiLanguage] [licenseCode]
using GARTARO.C1.Core.License.Interfaces;
using GARTARO.C1.IdentityManagement;
using GARTARO.C1.IdentityManagement.Interfaces;
using Microsoft.Identity.Client;

// Removing the flag first leaves only positional values; for example "--company de X1" gives
// language "de" and license code "X1". With no arguments, ElementAtOrDefault yields null, so the
// fallbacks "en" and an empty code apply.
string[] values = args.Where(a => a != "--company").ToArray();
string uiLanguage = values.ElementAtOrDefault(0) ?? "en";
string licenseCode = values.ElementAtOrDefault(1) ?? string.Empty;
// The cache directory has a fixed name under the temp folder, so it stays the same across runs.
string cacheDir = Path.Combine(Path.GetTempPath(), "identity-example-cache");

// Company mode is set from the flag before the library is built and before any sign-in.
B2CConfigSelector.SetCompanyMode(args.Contains("--company"));
CacheCreator cacheCreator = new CacheCreator(cacheDir, "msal.cache", cacheDir);
// The profile factory returns a profile with nothing stored, so any profile id the library hands
// to the reporter is an empty string.
IIdentityManagerLibrary library = new B2CIdentityManagerLibrary(cacheCreator, new ConsoleReporter(), IProfileInfo.GetInitializedObject);

AuthenticationResult signIn = await library.AcquireTokenInteractive(uiLanguage, licenseCode, CancellationToken.None);
// The "tfp" claim carries the policy the token was issued under, which differs in company mode.
Console.WriteLine($"Interactive sign-in: account {signIn.Account.HomeAccountId.Identifier}, name {signIn.ClaimsPrincipal.FindFirst("name")?.Value}, " +
    $"policy {signIn.ClaimsPrincipal.FindFirst("tfp")?.Value}, token expires {signIn.ExpiresOn}");

// Only the identity scope is requested, with no extra query parameters, and retry and forced
// refresh keep their defaults. Errors go to the callback instead of being thrown, and the result
// can be null.
AuthenticationResult silent = await library.AcquireTokenSilent(new TokenParameters(TokenRequestKeys.IdentityScopes, new Dictionary<string, string>()),
    result => Console.WriteLine($"Silent token failed: {result}"), CancellationToken.None);
if (silent != null)
{
    // Prints true when the silent call brought back a different access token from the one
    // interactive sign-in returned.
    Console.WriteLine($"Silent token: account {silent.Account.HomeAccountId.Identifier}, policy {silent.ClaimsPrincipal.FindFirst("tfp")?.Value}, " +
        $"new access token {silent.AccessToken != signIn.AccessToken}");
}

/// <summary>
/// Prints each silent token outcome the library reports to the console.
/// </summary>
internal class ConsoleReporter : IIdentityAnalyticsReporter
{
    public void ReportSilentTokenNoAccount() => Console.WriteLine("Report: silent token, no account");
    public void ReportSilentTokenUiRequired(string argProfileId) => Console.WriteLine($"Report: silent token, UI required ({argProfileId})");
    public void ReportSilentTokenServiceError(string argProfileId) => Console.WriteLine($"Report: silent token, service error ({argProfileId})");
    public void ReportSilentTokenClientError(string argProfileId) => Console.WriteLine($"Report: silent token, client error ({argProfileId})");
    public void ReportSilentTokenRequestError() => Console.WriteLine("Report: silent token, request error");
    public void ReportSilentTokenRequestOffline() => Console.WriteLine("Report: silent token, offline");
    public void ReportSilentTokenCanceled() => Console.WriteLine("Report: silent token, canceled");
}
