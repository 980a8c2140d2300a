/*
 * Two options with fixed values: each is 0 and once is 1.
 */
namespace QuameVio.BubbleShooter {
	public enum RandomMethod {
		each = 0,
		once = 1
	}
}
