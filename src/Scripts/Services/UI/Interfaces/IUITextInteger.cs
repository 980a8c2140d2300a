/*
 * Integer UI text with an optional timed transition; SetInitialValue sets a starting number.
 */
namespace QuameVio.BubbleShooter {
	public interface IUITextInteger {
		int amount { get; set; }
		bool hasTransitionEffect { get; set; }
		float transitionDuration { get; set; }
		void SetInitialValue(int value);
	}
}
