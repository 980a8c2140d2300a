/*
 * Three transaction states with fixed values: Initiated 0, Successful 1, Failed 2.
 */
namespace QuameVio.Frameworks {
	public enum TransactionStatus {
		Initiated = 0,
		Successful = 1,
		Failed = 2
	}
}
