/*
 * Builds the ui_locales and licenseCode query parameters from the caller's language and license
 * code.
 */
namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Extra query parameters of the interactive sign-in.
/// </summary>
internal static class InteractiveTokenQueryParameters
{
    private const string c_uiLocalesKey = "ui_locales";
    private const string c_licenseCodeKey = "licenseCode";

    /// <summary>
    /// Both keys are always added, so an empty license code still sends licenseCode with an empty
    /// value.
    /// </summary>
    internal static Dictionary<string, string> Create(string argUILanguage, string argLicenseCode)
    {
        return new Dictionary<string, string>()
        {
            { c_uiLocalesKey, argUILanguage },
            { c_licenseCodeKey, argLicenseCode }
        };
    }
}
