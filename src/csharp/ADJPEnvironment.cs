/*
 * Sandbox or Production environment choice for the Adjust purchase SDK.
 */
namespace com.adjust.sdk.purchase
{
    public enum ADJPEnvironment
    {
        Sandbox,
        Production
    }
}
