/*
 * Builds ActivationRequest objects and matching indented JSON text for tests. The object builders
 * fill fixed sample values. GetValidRequestJson takes the registration key, email and profile ID
 * from a profile object and passes everything to GetValidRequestJsonString, which rebuilds the
 * request dictionary by hand with the same keys as ActivationRequest.
 */
using Newtonsoft.Json;
using GARTARO.C1.Core.License.Interfaces;
using System.Collections.Generic;

namespace GARTARO.C1.IdentityManagement.TEST.Mother;

public static class ActivationRequestMother
{
    private const string c_registrationKeyKey = "registrationKey";
    private const string c_emailKey = "email";
    private const string c_activationTokenKey = "activation";
    private const string c_computerNameKey = "computerName";
    private const string c_platformKey = "platform";
    public const string c_platformValue = "PC";
    /// <summary>
    /// Read once when the class is first used, so every request built here carries the same machine
    /// name.
    /// </summary>
    private static readonly string c_computerNameValue = System.Environment.MachineName;
    private const string c_profileIdKey = "profileId";
    private const string c_clientVersionKey = "clientVersion";
    private const string c_licenseCodeKey = "licenseCode";
    private const string c_hardwareIdKey = "hardwareId";

    internal static ActivationRequest GetValidRequest()
    {
        // Passes an empty email, so the email field in the resulting JSON is an empty string.
        string emailValue = string.Empty;
        string activationTokenValue = "activationTokenKey";
        // The next overload does not use the platform value.
        string platformValue = c_platformValue;
        string computerNameValue = c_computerNameValue;

        return GetValidRequest(emailValue, activationTokenValue, platformValue, computerNameValue);
    }

    /// <summary>
    /// The platform value is not used: the platform is always fixed inside ActivationRequest.
    /// </summary>
    internal static ActivationRequest GetValidRequest(string emailValue, string activationTokenValue, string platformValue, string computerNameValue)
    {
        // The client version here is 16.0.1, while GetValidRequestJsonString always writes 16.0.0.
        // License code and hardware ID are filled here but left empty by GetValidRequestJson, so
        // JSON from this object differs from that text in those fields.
        string registrationKey = "registrationKey";
        string profileIdValue = "e124332d-17a1-4c49-8e77-61e3f14fc65f";
        string clientVersionValue = "16.0.1";
        string licenseCodeValue = "DEVICE123";
        string hardwareIdValue = "{84BD7F7F-2845-EBE5-E52C-2D191ED6E77A}";

        return new ActivationRequest(registrationKey, emailValue, activationTokenValue, computerNameValue, profileIdValue, clientVersionValue, licenseCodeValue, hardwareIdValue);
    }

    internal static string GetValidRequestJson(IProfileInfo argProfileInfo = null)
    {
        // A null profile is replaced by IProfileInfo.GetInitializedObject(), whose stored values
        // then supply the registration key, email and profile ID.
        if (argProfileInfo == null)
        {
            argProfileInfo = IProfileInfo.GetInitializedObject();
        }
        string registrationKey = argProfileInfo.GetStoredRegistrationKeyGuid();
        string emailValue = argProfileInfo.GetStoredAccountEmail();
        string activationTokenValue = "activationTokenKey";
        string profileIdValue = argProfileInfo.GetStoredProfileID();
        string platformValue = c_platformValue;
        string computerNameValue = c_computerNameValue;
        string licenseCodeValue = string.Empty;
        string hardwareIdValue = string.Empty;

        return GetValidRequestJsonString(registrationKey, emailValue, activationTokenValue, profileIdValue, platformValue, computerNameValue, licenseCodeValue, hardwareIdValue);
    }

    /// <summary>
    /// Unlike ActivationRequest, the platform comes from the argument and is not forced to PC, and
    /// the client version ignores every argument. Keys are added in the same order as in
    /// ActivationRequest and null values are kept, so equal inputs give the same text from both.
    /// </summary>
    public static string GetValidRequestJsonString(string argRegistrationKey, string argEmailValue, string argActivationTokenValue, string argProfileIdValue, string argPlatformValue, string argComputerNameValue, string argLicenseCodeValue, string argHardwareIdValue)
    {
        Dictionary<string, string> requestDictionary = new Dictionary<string, string>()
        {
            { c_registrationKeyKey, argRegistrationKey },
            { c_emailKey, argEmailValue },
            { c_platformKey, argPlatformValue},
            { c_computerNameKey, argComputerNameValue},
            { c_activationTokenKey, argActivationTokenValue},
            { c_profileIdKey, argProfileIdValue },
            { c_clientVersionKey, "16.0.0" },
            { c_licenseCodeKey, argLicenseCodeValue },
            { c_hardwareIdKey, argHardwareIdValue }
        };

        return JsonConvert.SerializeObject(requestDictionary, Formatting.Indented);
    }
}
