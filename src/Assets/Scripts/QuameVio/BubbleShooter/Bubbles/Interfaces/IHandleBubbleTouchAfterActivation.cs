namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble that reacts when a shot bubble lands next to it, after the landed bubble activated.</summary>
	public interface IHandleBubbleTouchAfterActivation
	{
		void OnBubbleTouchAfterActivation(IBubble bubble);
	}
}
