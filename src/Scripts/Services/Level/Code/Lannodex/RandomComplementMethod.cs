/*
 * Three options with fixed numbers: undefined 0, notOnce 1 and notEach 2.
 */
namespace QuameVio.BubbleShooter {
	public enum RandomComplementMethod {
		undefined = 0,
		notOnce = 1,
		notEach = 2
	}
}
