namespace QuameVio.BubbleShooter
{
	/// <summary>A bubble told when it scrolls onto or off the screen.</summary>
	public interface IHandleOnOffScreen
	{
		/// <summary>
		/// BaseBubble turns its art's animators on and off here when disableAnimatorOnHide is set.
		/// </summary>
		void HandleOnScreenEnter();
		void HandleOnScreenExit();
	}
}
