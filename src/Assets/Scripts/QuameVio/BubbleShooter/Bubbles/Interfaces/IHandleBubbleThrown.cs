namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble that reacts when a bubble is shot.</summary>
	public interface IHandleBubbleThrown
	{
		void OnBubbleThrown(IBubble bubble);
	}
}
