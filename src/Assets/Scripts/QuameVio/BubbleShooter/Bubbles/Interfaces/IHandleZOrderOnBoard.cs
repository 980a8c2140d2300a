namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble that sets its own drawing order when it is put on the board.</summary>
	public interface IHandleZOrderOnBoard
	{
		void HandleZOrderingOnBoard();
	}
}
