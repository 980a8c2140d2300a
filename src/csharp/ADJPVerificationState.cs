/*
 * Verification states numbered from Passed 0 to NotVerified 3.
 */
namespace com.adjust.sdk.purchase
{
    public enum ADJPVerificationState
    {
		ADJPVerificationStatePassed = 0,
		ADJPVerificationStateFailed,
		ADJPVerificationStateUnknown,
		ADJPVerificationStateNotVerified
    }
}
