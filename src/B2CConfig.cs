/*
 * Holds the fixed settings for sign-in and activation: client identity, B2C tenant and policy
 * names, service addresses, retry timing and the client version. Several constants are built by
 * joining others at compile time. Changing a base value such as the custom domain or an API
 * version therefore changes every address built from it.
 */
using JetBrains.Annotations;
using System;
using System.Reflection;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Stores all constant values needed for authorization.
/// </summary>
[Obfuscation(Feature = "+ctrl flow;+rename", Exclude = false, ApplyToMembers = true)]
public static class B2CConfig
{
    //Default request timeout in seconds
    public const int c_requestTimeout240Seconds = 240;
    public const int c_requestTimeout30Seconds = 30;

    /// <summary>
    /// AcquireTokenSilent waits this many seconds after each failed attempt, including the last,
    /// and stops after c_numberOfTokenAcquisitionRetryAttempts attempts, so two failures take about
    /// 20 seconds.
    /// </summary>
    internal const int c_tokenAcquisitionRetryDelayInSeconds = 10;
    internal const int c_numberOfTokenAcquisitionRetryAttempts = 2;
    //Api version
    internal const string c_apiVersion6 = "v6";
    internal const string c_apiVersion5 = "v5";
    internal const string c_apiVersion4 = "v4";
    internal const string c_apiVersion3 = "v3";
    internal const string c_apiVersion2 = "v2";
    internal const string c_apiVersion1 = "v1";
    internal const int c_majorVersion = 16;
    internal const int c_minorVersion = 3;
    internal const int c_buildVersion = 7;
    internal const string c_tenantName = "vendorprod";
    internal const string c_clientId = "00000000-0000-0000-0000-000000000000";
    internal const string c_customDomain = "id.vendor.example";

    /// <summary>
    /// The {0} placeholder is filled with the UI language by string.Format before the address is
    /// used as a browser redirect.
    /// </summary>
    internal const string c_signInSuccessURL = "https://www.vendor.example/desktop-authentication-complete?ui_locales={0}";
    internal const string c_signInErrorURL = "https://www.vendor.example/desktop-authentication-failed?ui_locales={0}";

    //Base azure endpoint
    public const string c_functionsBaseURL = @"https://id.vendor.example/api/";

    //Version of api
    public const string c_activateVersion = "v6/";
    public const string c_activateCompanyVersion = "v1/";
    public const string c_deactivateVersion = "v3/";
    public const string c_functionsVersion = "v2/";
    /// <summary>
    /// Joins the functions base address, v6/ and activate. A const may name c_activatePath even
    /// though it is declared further down.
    /// </summary>
    internal const string ActivateEndpoint = c_functionsBaseURL + c_activateVersion + c_activatePath;
    internal const string ActivateCompanyEndpoint = c_functionsBaseURL + c_activateCompanyVersion + c_activateCompanyPath;

    //B2C Policies
    internal const string c_PolicySignUpSignIn = "B2C_1A_DESKTOP_V6_SIGNUP_SIGNIN";
    internal const string c_PolicySignUpSignInCompany = "B2C_1A_DESKTOP_COMPANY_V1_SIGNUP_SIGNIN";


    internal const string c_activatePath = "activate";
    internal const string c_activateCompanyPath = "activate-company";
    internal const string c_redirectURI = "http://localhost";
    internal const string c_tokenVerificationPath = "token/verify";
    internal const string c_stringContentMediaType = "application/json";

    /// <summary>
    /// Gives the authority as the custom domain, then /tfp/, then the tenant name with
    /// .onmicrosoft.com, then the policy name.
    /// </summary>
    internal const string c_authoritySignUpSignIn = @"https://" + c_customDomain + @"/tfp/" + c_tenantName + ".onmicrosoft.com/" + c_PolicySignUpSignIn;
    internal const string c_authoritySignUpSignInCompany = @"https://" + c_customDomain + @"/tfp/" + c_tenantName + ".onmicrosoft.com/" + c_PolicySignUpSignInCompany;

    public static Version ClientMajorMinorBuildVersion
    {
        get
        {
            return new Version(c_majorVersion, c_minorVersion, c_buildVersion);
        }
    }

    /// <summary>
    /// A two-part Version has Build -1, so it compares below the three-part value: 16.3 is less
    /// than 16.3.7.
    /// </summary>
    public static Version ClientMajorMinorVersion
    {
        get
        {
            return new Version(c_majorVersion, c_minorVersion);
        }
    }

    /// <summary>
    /// Yields "16.3" from the current constants.
    /// </summary>
    public static string ClientMajorMinorVersionString => ClientMajorMinorVersion.ToString();
}
