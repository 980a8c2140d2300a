/// <summary>
/// Tracks a purchase check as verifying, passed or failed.
/// </summary>
public enum PurchaseVerificationState
{
    VERIFYING,
    PASSED,
    FAILED
};
