/*
 * Builds the body of an activation call as a fixed set of nine string fields held in one
 * dictionary, then turns it into indented JSON. The two shorter constructors chain into the full
 * one and fill every field they do not take with an empty string. The platform field is always set
 * to PC. Three internal properties read single entries back out of the dictionary by key.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Reflection;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Represents an activation request. It will be used to generate JSON from it
/// that will be send in request body. 
/// </summary>
[Obfuscation(Feature = "+ctrl flow;+rename", Exclude = false, ApplyToMembers = true)]
public class ActivationRequest
{
    private const string c_empty = "";
    private const string c_registrationKeyKey = "registrationKey";
    private const string c_emailKey = "email";
    private const string c_activationTokenKey = "activation";
    private const string c_computerNameKey = "computerName";
    private const string c_platformKey = "platform";
    private const string c_platformValue = "PC";
    private const string c_profileIdKey = "profileId";
    private const string c_clientVersionKey = "clientVersion";
    private const string c_licenseCodeKey = "licenseCode";
    private const string c_hardwareIdKey = "hardwareId";

    [NotNull]
    private Dictionary<string, string> m_requestDictionary { get; }

    /// <summary>
    /// Each lookup scans the dictionary for its key. The constructor always adds all nine keys, so
    /// a match is always found and the default pair is never returned.
    /// </summary>
    internal KeyValuePair<string, string> RegistrationKeyEntry => m_requestDictionary.SingleOrDefault(p => p.Key == c_registrationKeyKey);
    internal KeyValuePair<string, string> LicenseCodeEntry => m_requestDictionary.SingleOrDefault(p => p.Key == c_licenseCodeKey);
    internal KeyValuePair<string, string> HardwareIdEntry => m_requestDictionary.SingleOrDefault(p => p.Key == c_hardwareIdKey);

    public ActivationRequest() : this(c_empty) { }

    public ActivationRequest(string argRegistrationKey)
        : this(argRegistrationKey, c_empty, c_empty, c_empty, c_empty, c_empty, c_empty, c_empty) { }

    public ActivationRequest(string argRegistrationKey, string argEmail, string argActivationToken, string argComputerName, string argProfileId,
        string argClientVersion, string argLicenseCode, string argHardwareId)
    {
        // Only the client version is turned from null into an empty string; any other null
        // argument stays null and is written as JSON null. For example, new ActivationRequest("K")
        // gives registrationKey K, platform PC and every other field empty.
        m_requestDictionary = new Dictionary<string, string>()
        {
            { c_registrationKeyKey, argRegistrationKey },
            { c_emailKey, argEmail },
            { c_platformKey, c_platformValue},
            { c_computerNameKey, argComputerName},
            { c_activationTokenKey, argActivationToken},
            { c_profileIdKey, argProfileId },
            { c_clientVersionKey, argClientVersion ?? string.Empty },
            { c_licenseCodeKey, argLicenseCode },
            { c_hardwareIdKey, argHardwareId }
        };
    }

    /// <summary>
    /// Serializes this object to JSON.
    /// </summary>
    /// <returns>JSON that represents an activation request.</returns>
    [Pure]
    public string Serialize()
    {
        return JsonConvert.SerializeObject(m_requestDictionary, Formatting.Indented);
    }
}
