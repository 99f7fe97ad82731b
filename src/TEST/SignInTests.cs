/*
 * Integration tests that drive B2CIdentityManagerLibrary the way a caller does. They cover
 * interactive sign-in writing an encrypted cache file, a silent token taken from that file by a
 * new instance, company policy selection, a reused refresh token being refused, the case with no
 * cache file, emptying the cache folder, and host-name checks of the HTTP handler. Each test gets
 * its own cache directory, recording reporter and error list, and Dispose puts company mode back
 * and deletes the directory.
 */
using GARTARO.C1.Core.License.Interfaces;
using GARTARO.C1.IdentityManagement.Interfaces;
using Microsoft.Identity.Client;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace GARTARO.C1.IdentityManagement.TEST;

/// <summary>
/// Runs the library as its caller joins it, against the B2C stand-in that stubs/start.sh starts.
/// Company mode is static, so these tests share one collection and never run in parallel.
/// </summary>
[Collection(nameof(SignInTests))]
public class SignInTests : IDisposable
{
    private const string c_cacheFileName = "msal.cache";
    /// <summary>
    /// xUnit builds a new instance for each test, so the GUID gives every test a cache directory of
    /// its own.
    /// </summary>
    private readonly string m_cacheDir = Path.Combine(Path.GetTempPath(), "identity-tests-" + Guid.NewGuid());
    private readonly RecordingReporter m_reporter = new RecordingReporter();
    /// <summary>
    /// Collects each error the library hands to the silent call's callback, in order.
    /// </summary>
    private readonly List<ActivationResults.ActivationResponseEnum> m_errors = new List<ActivationResults.ActivationResponseEnum>();

    public void Dispose()
    {
        // Company mode is static, so it has to be reset here or a test that turned it on would
        // affect the next one.
        B2CConfigSelector.SetCompanyMode(false);
        if (Directory.Exists(m_cacheDir))
        {
            Directory.Delete(m_cacheDir, true);
        }
    }

    private CacheCreator NewCacheCreator() => new CacheCreator(m_cacheDir, c_cacheFileName, m_cacheDir);

    /// <summary>
    /// The profile factory returns StoredProfile, so the profile id passed to the reporter is known
    /// and can be asserted.
    /// </summary>
    private IIdentityManagerLibrary NewLibrary(ICacheCreator argCacheCreator) =>
        new B2CIdentityManagerLibrary(argCacheCreator, m_reporter, () => new StoredProfile());

    /// <summary>
    /// Passes m_errors.Add as the error callback. Force refresh keeps its default of true.
    /// </summary>
    private Task<AuthenticationResult> AcquireTokenSilent(IIdentityManagerLibrary argLibrary, bool argRetryIfFailed = true) =>
        argLibrary.AcquireTokenSilent(new TokenParameters(TokenRequestKeys.IdentityScopes, new Dictionary<string, string>()),
            m_errors.Add, CancellationToken.None, argRetryIfFailed);

    [Fact]
    public async Task AcquireTokenInteractive_SignsInAndKeepsAnEncryptedCacheForTheSilentToken()
    {
        CacheCreator cacheCreator = NewCacheCreator();
        AuthenticationResult signIn = await NewLibrary(cacheCreator).AcquireTokenInteractive("en", "DEVICE123", CancellationToken.None);

        Assert.NotNull(signIn.Account);
        Assert.False(string.IsNullOrEmpty(signIn.AccessToken));
        Assert.Equal(B2CConfig.c_PolicySignUpSignIn, signIn.ClaimsPrincipal.FindFirst("tfp")?.Value);
        Assert.True(cacheCreator.CacheFileExists());
        byte[] cache = File.ReadAllBytes(Path.Combine(m_cacheDir, c_cacheFileName));
        string cacheText = Encoding.UTF8.GetString(cache);
        // Neither the access token nor MSAL's "RefreshToken" section name may appear as readable
        // text in the file.
        Assert.DoesNotContain(signIn.AccessToken, cacheText);
        Assert.DoesNotContain("RefreshToken", cacheText);
        // Decrypting under LocalMachine scope with no entropy must fail, so the cache is protected
        // with some other scope or entropy.
        Assert.ThrowsAny<CryptographicException>(() => ProtectedData.Unprotect(cache, null, DataProtectionScope.LocalMachine));

        // A new library and cache creator hold nothing in memory, so this silent token can only
        // come from the file written above.
        AuthenticationResult silent = await AcquireTokenSilent(NewLibrary(NewCacheCreator()));

        Assert.NotNull(silent);
        // With forced refresh, the token endpoint issues a fresh random access token, so it must
        // differ while the account stays the same.
        Assert.NotEqual(signIn.AccessToken, silent.AccessToken);
        Assert.Equal(signIn.Account.HomeAccountId, silent.Account.HomeAccountId);
        Assert.Empty(m_errors);
    }

    [Fact]
    public async Task CompanyMode_SignsInWithTheCompanyPolicy()
    {
        B2CConfigSelector.SetCompanyMode(true);
        AuthenticationResult signIn = await NewLibrary(NewCacheCreator()).AcquireTokenInteractive("en", string.Empty, CancellationToken.None);

        Assert.Equal(B2CConfig.c_PolicySignUpSignInCompany, signIn.ClaimsPrincipal.FindFirst("tfp")?.Value);
    }

    [Fact]
    public async Task AcquireTokenSilent_WithAUsedRefreshToken_ReportsUiRequired()
    {
        IIdentityManagerLibrary library = NewLibrary(NewCacheCreator());
        await library.AcquireTokenInteractive("en", string.Empty, CancellationToken.None);
        string cacheFile = Path.Combine(m_cacheDir, c_cacheFileName);
        // The file is saved before the silent refresh, and that refresh spends the refresh token
        // stored in it. Writing the old bytes back makes the next silent call present a refresh
        // token the service has already used once.
        byte[] cacheBeforeRefresh = File.ReadAllBytes(cacheFile);
        Assert.NotNull(await AcquireTokenSilent(library));
        File.WriteAllBytes(cacheFile, cacheBeforeRefresh);

        // Retry is turned off so the refused grant is reported at once, with no retry delay.
        AuthenticationResult result = await AcquireTokenSilent(library, false);

        Assert.Null(result);
        // A refused refresh token gives exactly one UiRequired report carrying the stored profile
        // id, and one InteractiveSignInRequired error.
        Assert.Equal(new[] { "UiRequired:" + StoredProfile.c_profileId }, m_reporter.Reports);
        Assert.Equal(new[] { ActivationResults.ActivationResponseEnum.InteractiveSignInRequired }, m_errors);
    }

    [Fact]
    public async Task AcquireTokenSilent_WithoutCacheFile_AsksForInteractiveSignInAtOnce()
    {
        Stopwatch stopwatch = Stopwatch.StartNew();

        // The cache directory of a new test doesn't exist yet, so there is no cache file.
        AuthenticationResult result = await AcquireTokenSilent(NewLibrary(NewCacheCreator()));

        Assert.Null(result);
        // Finishing within one retry delay shows that no retry wait happened before the error.
        Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(B2CConfig.c_tokenAcquisitionRetryDelayInSeconds));
        Assert.Equal(new[] { ActivationResults.ActivationResponseEnum.InteractiveSignInRequired }, m_errors);
        // Having no cache file reaches the caller's callback but sends nothing to the analytics
        // reporter.
        Assert.Empty(m_reporter.Reports);
    }

    [Fact]
    public async Task RemoveCacheFilesInRootDirectory_EmptiesTheCacheFolder()
    {
        CacheCreator cacheCreator = NewCacheCreator();
        Directory.CreateDirectory(m_cacheDir);
        File.WriteAllText(Path.Combine(m_cacheDir, c_cacheFileName), "cache");
        File.WriteAllText(Path.Combine(m_cacheDir, "other.cache"), "cache");

        // Every file in the folder must be removed, not only the one named msal.cache.
        await cacheCreator.RemoveCacheFilesInRootDirectory();

        Assert.Empty(Directory.GetFiles(m_cacheDir));
        Assert.False(cacheCreator.CacheFileExists());
    }

    [Fact]
    public async Task CreateClientHandler_RejectsACertificateThatDoesNotFitTheName()
    {
        using HttpClient client = HttpHandler.CreateClientHandler();

        using HttpResponseMessage response = await client.GetAsync("https://id.vendor.example/");
        // The first request must finish without throwing, and the second, to another host name,
        // must throw HttpRequestException. Together they show the handler does not accept every
        // certificate.
        await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync("https://localhost/"));
    }

    private class StoredProfile : IProfileInfo
    {
        /// <summary>
        /// The fixed id that the UiRequired report is checked against.
        /// </summary>
        internal const string c_profileId = "e124332d-17a1-4c49-8e77-61e3f14fc65f";

        public string GetStoredProfileID() => c_profileId;
        public string GetStoredRegistrationKeyGuid() => string.Empty;
        public string GetStoredAccountEmail() => string.Empty;
    }

    private class RecordingReporter : IIdentityAnalyticsReporter
    {
        /// <summary>
        /// Each report becomes a string with its profile id appended, so tests can compare both
        /// order and content.
        /// </summary>
        internal List<string> Reports { get; } = new List<string>();

        public void ReportSilentTokenNoAccount() => Reports.Add("NoAccount");
        public void ReportSilentTokenUiRequired(string argProfileId) => Reports.Add("UiRequired:" + argProfileId);
        public void ReportSilentTokenServiceError(string argProfileId) => Reports.Add("ServiceError:" + argProfileId);
        public void ReportSilentTokenClientError(string argProfileId) => Reports.Add("ClientError:" + argProfileId);
        public void ReportSilentTokenRequestError() => Reports.Add("RequestError");
        public void ReportSilentTokenRequestOffline() => Reports.Add("RequestOffline");
        public void ReportSilentTokenCanceled() => Reports.Add("Canceled");
    }
}
