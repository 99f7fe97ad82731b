using JetBrains.Annotations;
using Microsoft.Identity.Client;

namespace GARTARO.C1.IdentityManagement.Interfaces;

/// <summary>
/// Signs the client in: interactively in the system browser, then silently from the token cache.
/// </summary>
public interface IIdentityManagerLibrary
{
    Task<AuthenticationResult> AcquireTokenInteractive([NotNull] string argUILanguage, [NotNull] string argLicenseCode,
        [NotNull] CancellationToken argCancellationToken);

    [CanBeNull]
    Task<AuthenticationResult> AcquireTokenSilent([NotNull] TokenParameters argTokenParameters,
        [NotNull] Action<ActivationResults.ActivationResponseEnum> argOnError,
        [NotNull] CancellationToken argCancellationToken, bool argRetryIfFailed = true, bool argForceRefreshToken = true);
}
