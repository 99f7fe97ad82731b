using Microsoft.Identity.Client;
using GARTARO.C1.Core.License.Interfaces;
using GARTARO.C1.Framework;
using GARTARO.C1.IdentityManagement.Interfaces;
using JetBrains.Annotations;
using System.Net.Http;
using System.Reflection;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Used to perform all actions that are associated with authorization.
/// </summary>
[Obfuscation(Feature = "+ctrl flow;+rename", Exclude = false, ApplyToMembers = true)]
public class B2CIdentityManagerLibrary : IIdentityManagerLibrary
{
    [NotNull]
    private readonly IPublicClientApplication m_clientApp;

    [NotNull]
    private readonly IIdentityAnalyticsReporter m_identityAnalyticsReporter;

    [NotNull]
    private readonly ICacheCreator m_cacheCreator;

    [NotNull]
    private readonly Func<IProfileInfo> m_getProfileInfoFunc;

    /// <summary>
    /// Company mode in B2CConfigSelector is read here once; changing it later does not affect this
    /// instance's authority.
    /// </summary>
    public B2CIdentityManagerLibrary([NotNull] ICacheCreator argCacheCreator,
        [NotNull] IIdentityAnalyticsReporter argIdentityAnalyticsReporter, [NotNull] Func<IProfileInfo> argProfileInfo)
    {
        //Create client app.
        m_clientApp = PublicClientApplicationBuilder.Create(B2CConfig.c_clientId)
            .WithB2CAuthority(B2CConfigSelector.GetB2CAuthority())
            .WithRedirectUri(B2CConfig.c_redirectURI)
            .Build();

        m_identityAnalyticsReporter = argIdentityAnalyticsReporter;
        m_cacheCreator = argCacheCreator;

        //Assign external cache creator to the new msal cache.
        m_cacheCreator.BindToTokenCacheCallbacks(m_clientApp.UserTokenCache);
        m_getProfileInfoFunc = argProfileInfo;
    }

    //Only used for interactive sign-in
    public async Task<AuthenticationResult> AcquireTokenInteractive([NotNull] string argUILanguage, [NotNull] string argLicenseCode,
        [NotNull] CancellationToken argCancellationToken)
    {
        //We need to remove a temporary msal cache to be sure we will perform a clean login.
        await RemoveStoredAccounts();

        SystemWebViewOptions systemWebViewOptions = new SystemWebViewOptions()
        {
            BrowserRedirectSuccess = new Uri(string.Format(B2CConfig.c_signInSuccessURL, argUILanguage)),
            BrowserRedirectError = new Uri(string.Format(B2CConfig.c_signInErrorURL, argUILanguage))
        };

        // Ui language is also formatted into the redirect URLs above, so it must be URL-safe.
        Dictionary<string, string> extraQueryParameters = InteractiveTokenQueryParameters.Create(argUILanguage, argLicenseCode);

        // Runs the system browser, not an embedded view; the user then lands on the success or
        // error page for the given language.
        return await m_clientApp.AcquireTokenInteractive(TokenRequestKeys.IdentityScopes)
            .WithUseEmbeddedWebView(false)
            .WithSystemWebViewOptions(systemWebViewOptions)
            .WithExtraQueryParameters(extraQueryParameters)
            .ExecuteAsync(argCancellationToken);
    }

    private async Task RemoveStoredAccounts()
    {
        //Ensure correct login.
        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
            "RemoveStoredAccounts about to remove cache accounts");

        //If you use the same msal app after removing logout cache won't work
        IEnumerable<IAccount> accounts = await GetAccounts();

        // GetAccounts returns a materialized list, so enumerating it twice here does not query
        // MSAL twice.
        if (!accounts.Any())
        {
            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                "RemoveStoredAccounts did not found any cached accounts");
            return;
        }

        foreach (IAccount account in accounts)
        {
            //Remove the cached token
            await m_clientApp.RemoveAsync(account);

            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                $"RemoveStoredAccounts account {account.Username} has been removed");
        }
    }

    [NotNull]
    private async Task<IEnumerable<IAccount>> GetAccounts()
    {
        return (await m_clientApp.GetAccountsAsync()).ToList();
    }

    //Used for silent acquisition.
    [CanBeNull]
    public async Task<AuthenticationResult> AcquireTokenSilent([NotNull] TokenParameters argTokenParameters,
        [NotNull] Action<ActivationResults.ActivationResponseEnum> argOnError,
        [NotNull] CancellationToken argCancellationToken, bool argRetryIfFailed = true, bool argForceRefreshToken = true)
    {
        // retryCount counts failed attempts only; success leaves the loop because
        // acquireTokenError stays false.
        int retryCount = 0;
        AuthenticationResult authenticationResult = null;
        bool acquireTokenError;
        bool userOffline;

        do
        {
            acquireTokenError = false;

            //Used to communicate Analytics that we are offline
            //If the server sent us back that we do not have network. This flag is used in the finally statement
            userOffline = false;
            try
            {
                // A missing cache file stops at once with no delay or retry, because
                // argRetryIfFailed is cleared before the finally block runs; the outcome is
                // reported as InteractiveSignInRequired.
                if (!m_cacheCreator.CacheFileExists()) // cache file doesn't exist
                {
                    Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager, "AcquireTokenSilent was called but no MSAL cache has been found. Interactive Sign-in will be required.");
                    acquireTokenError = true;
                    argRetryIfFailed = false;
                    break;
                }

                //If you use the same msal app after removing logout cache won't work
                IEnumerable<IAccount> accounts = await GetAccounts();

                // With no cached account FirstOrDefault passes null and MSAL throws
                // MsalUiRequiredException, handled below.
                authenticationResult = await m_clientApp.AcquireTokenSilent(argTokenParameters.GetScopes(),
                        accounts.FirstOrDefault())
                    .WithExtraQueryParameters(argTokenParameters.GetExtraQueryParameters())
                    .WithForceRefresh(argForceRefreshToken)
                    .ExecuteAsync(argCancellationToken);
            }
            //MSAL exceptions
            catch (MsalUiRequiredException e)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                    $"Error occured in: {nameof(AcquireTokenSilent)}. " +
                    $"Error message: {e.Message}. " +
                    $"Inner Exception: {e.InnerException?.Message}. " +
                    $"Error code: {e.ErrorCode}");

                //Used to communicate Analytics that we do not have an account
                if ((await GetAccounts()).Any() is false)
                {
                    m_identityAnalyticsReporter.ReportSilentTokenNoAccount();
                }
                else
                {
                    m_identityAnalyticsReporter.ReportSilentTokenUiRequired(m_getProfileInfoFunc().GetStoredProfileID());
                }

                acquireTokenError = true;
            }
            catch (MsalServiceException e)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                    $"Error occured in: {nameof(AcquireTokenSilent)}. " +
                    $"Error message: {e.Message}. " +
                    $"Inner Exception: {e.InnerException?.Message}. " +
                    $"Error code: {e.ErrorCode}");

                //Used in Analytics
                m_identityAnalyticsReporter.ReportSilentTokenServiceError(m_getProfileInfoFunc().GetStoredProfileID());
                acquireTokenError = true;
            }
            catch (MsalClientException e)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                    $"Error occured in: {nameof(AcquireTokenSilent)}. " +
                    $"Error message: {e.Message}. " +
                    $"Inner Exception: {e.InnerException?.Message}. " +
                    $"Error code: {e.ErrorCode}");

                //Used in Analytics
                m_identityAnalyticsReporter.ReportSilentTokenClientError(m_getProfileInfoFunc().GetStoredProfileID());
                acquireTokenError = true;
            }
            catch (HttpRequestException e)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                    $"Error occured in: {nameof(AcquireTokenSilent)}. " +
                    $"Error message: {e.Message}. " +
                    $"Inner Exception: {e.InnerException?.InnerException?.Message}. " +
                    $"Error code: {e.StatusCode}");

                // Both branches mark the user offline; the network check only chooses which
                // analytics event is sent.
                if (NetworkStatusHelper.IsConnectedToNetwork(m_identityAnalyticsReporter, B2CConfig.c_customDomain))
                {
                    m_identityAnalyticsReporter.ReportSilentTokenRequestError();
                }
                else
                {
                    m_identityAnalyticsReporter.ReportSilentTokenRequestOffline();
                }

                userOffline = true;
                acquireTokenError = true;
            }
            catch (TaskCanceledException e)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager,
                    $"Error occured in: {nameof(AcquireTokenSilent)}. " +
                    $"Error message: {e.Message}. " +
                    $"Inner Exception: {e.InnerException?.InnerException?.Message}. ");

                //Used in Analytics
                m_identityAnalyticsReporter.ReportSilentTokenCanceled();
                userOffline = true;
                acquireTokenError = true;
            }
            finally
            {
                // The delay also runs after the final failed attempt, so a full failure with
                // retries takes about 2 × 10 = 20 seconds before returning. Once the caller cancels,
                // the delay throws at once and no retry follows.
                if (acquireTokenError && argRetryIfFailed)
                {
                    await Task.Delay(
                            TimeSpan.FromSeconds(B2CConfig.c_tokenAcquisitionRetryDelayInSeconds), argCancellationToken);
                    retryCount++;
                }
            }
        }
        while (argRetryIfFailed &&
               acquireTokenError && retryCount < B2CConfig.c_numberOfTokenAcquisitionRetryAttempts);

        // Only the last attempt's outcome counts: offline if it ended in a network error or
        // cancellation, otherwise interactive sign-in is required. Exceptions of other types, and
        // the caller's cancellation when retries are on, propagate and skip this callback.
        if (acquireTokenError)
        {
            ActivationResults.ActivationResponseEnum response =
                userOffline ? ActivationResults.ActivationResponseEnum.Offline : ActivationResults.ActivationResponseEnum.InteractiveSignInRequired;
            argOnError(response);
        }

        // Null whenever acquireTokenError is set, after the callback has been invoked.
        return authenticationResult;
    }
}
