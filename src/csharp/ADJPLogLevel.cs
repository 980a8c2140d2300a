/*
 * Log levels numbered from Verbose 1 up to Assert 6, each one higher.
 */
namespace com.adjust.sdk.purchase
{
    public enum ADJPLogLevel
    {
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert
    }
}
