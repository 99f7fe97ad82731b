/*
 * Unit tests for activation pieces that need no network: the JSON text of an activation request,
 * the mapping from HTTP status codes to activation responses, and the client version check against
 * a maximum. The expected JSON and platform value come from ActivationRequestMother.
 */
using GARTARO.C1.Core.License.Interfaces;
using GARTARO.C1.IdentityManagement.TEST.Mother;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARTARO.C1.IdentityManagement.TEST;

public class ActivationTests
{
    [Fact]
    public void Serialize_WritesTheRequestInKeyOrderWithPlatformPC()
    {
        IProfileInfo profile = IProfileInfo.GetInitializedObject();
        // The request is built from a freshly initialized profile, so the key, email and profile
        // id are empty strings. The serialized text must then match the expected JSON exactly,
        // including the order of its keys.
        ActivationRequest request = new ActivationRequest(profile.GetStoredRegistrationKeyGuid(), profile.GetStoredAccountEmail(), "activationTokenKey",
            Environment.MachineName, profile.GetStoredProfileID(), "16.0.0", string.Empty, string.Empty);

        Assert.Equal(ActivationRequestMother.GetValidRequestJson(), request.Serialize());
    }

    [Fact]
    public void Serialize_WritesNullClientVersionAsEmptyAndOtherNullsAsNull()
    {
        // With every argument but the first set to null, clientVersion must come out as an empty
        // string while email stays a JSON null, and platform is still filled in.
        JObject json = JObject.Parse(new ActivationRequest("key", null, null, null, null, null, null, null).Serialize());

        Assert.Equal(string.Empty, (string)json["clientVersion"]);
        Assert.Equal(JTokenType.Null, json["email"].Type);
        Assert.Equal(ActivationRequestMother.c_platformValue, (string)json["platform"]);
    }

    /// <summary>
    /// Status 485 has its own response, while 404 has none and falls back to UnknownError.
    /// </summary>
    [Theory]
    [InlineData(485, ActivationResults.ActivationResponseEnum.ExceededActivationLimit)]
    [InlineData(404, ActivationResults.ActivationResponseEnum.UnknownError)]
    public void GetEnumValue_MapsListedStatusesAndTurnsOthersIntoUnknownError(int argStatus, ActivationResults.ActivationResponseEnum argExpected)
    {
        Assert.Equal(argExpected, ActivationResults.GetEnumValue(argStatus));
    }

    [Fact]
    public void ValidateIfCurrentVersionCanRun_ComparesWithTheMaximumVersion()
    {
        // These expectations hold only while B2CConfig.ClientMajorMinorBuildVersion lets maximum
        // 16.4 pass and makes 16.3 fail. Changing that version means changing the numbers here.
        ClientVersionVerificator verificator = new ClientVersionVerificator(B2CConfig.ClientMajorMinorBuildVersion);

        Assert.True(verificator.ValidateIfCurrentVersionCanRun(new Version(16, 4)));
        Assert.False(verificator.ValidateIfCurrentVersionCanRun(new Version(16, 3)));
    }

    [Fact]
    public void ValidateIfCurrentVersionCanRun_NullMaximumFollowsAcceptEmptyVersion()
    {
        ClientVersionVerificator verificator = new ClientVersionVerificator(B2CConfig.ClientMajorMinorBuildVersion);

        // A null maximum passes under the default acceptEmptyVersion of true and fails when it is
        // false.
        Assert.True(verificator.ValidateIfCurrentVersionCanRun(null));
        Assert.False(verificator.ValidateIfCurrentVersionCanRun(null, false));
    }
}
