namespace QuameVio.BubbleShooter
{
	/// <summary>A shot bubble that flies its own path instead of landing on the board.</summary>
	public interface IDontLandOnBoard
	{
		bool isDone { get; }
		void FinishedTrajectory();
	}
}
