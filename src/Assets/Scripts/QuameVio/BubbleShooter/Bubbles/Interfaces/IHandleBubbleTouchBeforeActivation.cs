namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble that reacts when a shot bubble lands next to it, before the landed bubble activates.</summary>
	public interface IHandleBubbleTouchBeforeActivation
	{
		void OnBubbleTouchBeforeActivation(IBubble bubble);
	}
}
