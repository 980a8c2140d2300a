/*
 * Single query, IsPlayOk, through which a component answers with a bool.
 */
namespace QuameVio.Lannodex {
	public interface IPlayOkComponent {
		bool IsPlayOk();
	}
}
