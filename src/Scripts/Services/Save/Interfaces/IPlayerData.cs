namespace QuameVio.BubbleShooter {
	/// <summary>
	/// Every saver constrains T to this interface, so any save type must expose version.
	/// </summary>
	public interface IPlayerData {
		string version { get; }
	} // IPlayerData interface
} // QuameVio.BubbleShooter namespace
