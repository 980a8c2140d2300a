/*
 * Declares a single parameterless NotifyShot method for implementers to receive shot notices.
 */
namespace QuameVio.Lannodex {
	public interface INotifyWhenShot {
		void NotifyShot();
	}
}
