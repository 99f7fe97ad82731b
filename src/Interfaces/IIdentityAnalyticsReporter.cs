namespace GARTARO.C1.IdentityManagement.Interfaces;

/// <summary>
/// Receives the outcomes of silent token acquisition for analytics; handed in by the library's caller.
/// </summary>
public interface IIdentityAnalyticsReporter
{
    void ReportSilentTokenNoAccount();

    void ReportSilentTokenUiRequired(string argProfileId);

    void ReportSilentTokenServiceError(string argProfileId);

    void ReportSilentTokenClientError(string argProfileId);

    void ReportSilentTokenRequestError();

    void ReportSilentTokenRequestOffline();

    void ReportSilentTokenCanceled();
}
