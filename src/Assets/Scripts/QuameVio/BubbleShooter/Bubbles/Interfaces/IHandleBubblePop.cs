namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble on the board that reacts when a bubble pops, and when its pop animation ends.</summary>
	public interface IHandleBubblePop
	{
		void OnBubblePopped(IBubble bubble);
		void OnBubblePopEnded(IBubble bubble);
	}
}
