namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble on the board that reacts when a shot bubble lands anywhere.</summary>
	public interface IHandleBubbleLanded
	{
		void OnBubbleLanded(IBubble bubble);
	}
}
