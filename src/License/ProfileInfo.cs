using GARTARO.C1.Core.License.Interfaces;

namespace GARTARO.C1.Core.License;

/// <summary>
/// Profile values as stored; each is an empty string until something is stored.
/// </summary>
public class ProfileInfo : IProfileInfo
{
    private string m_profileId = string.Empty;
    private string m_registrationKeyGuid = string.Empty;
    private string m_accountEmail = string.Empty;

    public string GetStoredProfileID()
    {
        return m_profileId;
    }

    public string GetStoredRegistrationKeyGuid()
    {
        return m_registrationKeyGuid;
    }

    public string GetStoredAccountEmail()
    {
        return m_accountEmail;
    }
}
