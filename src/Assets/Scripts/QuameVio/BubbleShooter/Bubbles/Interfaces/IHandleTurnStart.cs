namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble on the board that acts at the start of each turn.</summary>
	public interface IHandleTurnStart
	{
		void OnTurnStart();
	}
}
