/*
 * Maps a numeric status from the activation service onto a named outcome, falling back to
 * UnknownError for any number the enum does not define.
 */
namespace GARTARO.C1.IdentityManagement;

public class ActivationResults
{
    /// <summary>
    /// Values 0 to 4 sit below any HTTP status range, while 480 to 496 and 500 match status
    /// numbers.
    /// </summary>
    public enum ActivationResponseEnum
    {
        Offline = 0,
        UnknownError = 1,
        MalformedToken = 2,
        DifferentProfileAlreadyActivated = 3,
        InteractiveSignInRequired = 4,
        InvalidLicenseCodeForProfile = 480,
        TrialAlreadyUsed = 481,
        ProductKeyDisabled = 482,
        SystemFault = 483,
        InvalidKey = 484,
        ExceededActivationLimit = 485,
        ExceededUpgradeLimit = 486,
        InvalidCountryID = 487,
        InvalidStateID = 488,
        EmptyFirstName = 489,
        EmptyLastName = 490,
        EmptyEmail = 491,
        IncorrectActivationProfile = 492,
        IncorrectOwnershipProfile = 493,
        EmptyOwnershipProfile = 494,
        MaxVersionExceeded = 495,
        UserIsNotWhitelisted = 496,
        ServerError = 500
    }

    /// <summary>
    /// For example, 485 gives ExceededActivationLimit and 404 gives UnknownError, but 0 gives
    /// Offline because 0 is a defined member.
    /// </summary>
    public static ActivationResponseEnum GetEnumValue(int argHttpStatus)
    {
        if (!Enum.IsDefined(typeof(ActivationResponseEnum), argHttpStatus))
        {
            return ActivationResponseEnum.UnknownError;
        }

        return (ActivationResponseEnum)argHttpStatus;
    }
}
