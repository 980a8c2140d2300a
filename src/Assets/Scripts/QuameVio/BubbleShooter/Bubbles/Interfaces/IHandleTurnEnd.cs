namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble on the board that acts at the end of each turn.</summary>
	public interface IHandleTurnEnd
	{
		void OnTurnEnd();
	}
}
