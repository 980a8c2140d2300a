namespace QuameVio.BubbleShooter
{
	/// <summary>Something a super bubble lights up as it flies past.</summary>
	public interface ILightable
	{
		void Light();
	}
}
