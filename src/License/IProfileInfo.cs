namespace GARTARO.C1.Core.License.Interfaces;

/// <summary>
/// The stored profile of the signed-in user.
/// </summary>
public interface IProfileInfo
{
    string GetStoredProfileID();

    string GetStoredRegistrationKeyGuid();

    string GetStoredAccountEmail();

    /// <summary>
    /// A freshly initialized profile, with nothing stored yet.
    /// </summary>
    static IProfileInfo GetInitializedObject()
    {
        return new ProfileInfo();
    }
}
