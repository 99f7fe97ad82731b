using GARTARO.C1.Framework;
using GARTARO.C1.IdentityManagement.Interfaces;
using JetBrains.Annotations;
using System.Reflection;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Verifies if client is up to date and can use newest activation schema.
/// </summary>
[Obfuscation(Feature = "+ctrl flow;+rename", Exclude = false, ApplyToMembers = true)]
public class ClientVersionVerificator : IClientVerificator
{
    private readonly Version m_currentVersion;

    public ClientVersionVerificator(Version argClientVersion)
    {
        m_currentVersion = argClientVersion;
    }

    /// <summary>
    /// Verifies if version of the current application is not higher than max version of newest license.
    /// </summary>
    public bool ValidateIfCurrentVersionCanRun([CanBeNull] Version argMaxVersion, bool acceptEmptyVersion = true)
    {
        //Null value means that we have license from previous schema version.
        if (argMaxVersion is null)
        {
            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager, "Max version had a null value. License is from old schema");
            return acceptEmptyVersion;
        }

        // Passes when the current version is at most the maximum, for example 16.3.7 against 16.4
        // passes but against 16.3 fails, since 16.3 counts as 16.3.-1.
        return m_currentVersion <= argMaxVersion;
    }
}
