/*
 * Chooses between the consumer and company sign-in authority and activate address from one static
 * flag, which is false until SetCompanyMode is called.
 */
using JetBrains.Annotations;
using System.Reflection;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Selects B2C policies and activate endpoint based on company mode selection.
/// </summary>
[Obfuscation(Feature = "+ctrl flow;+rename", Exclude = false, ApplyToMembers = true)]
public static class B2CConfigSelector
{
    private static bool IsCompanyMode;

    public static void SetCompanyMode(bool argCompanyMode)
    {
        IsCompanyMode = argCompanyMode;
    }

    /// <summary>
    /// B2CIdentityManagerLibrary reads this in its constructor, so the mode must be set before that
    /// object is built.
    /// </summary>
    internal static string GetB2CAuthority()
    {
        return IsCompanyMode ? B2CConfig.c_authoritySignUpSignInCompany : B2CConfig.c_authoritySignUpSignIn;
    }

    internal static string ActivateEndpoint()
    {
        return IsCompanyMode ? B2CConfig.ActivateCompanyEndpoint : B2CConfig.ActivateEndpoint;
    }
}
