namespace QuameVio.BubbleShooter {
	/// <summary>The six neighbours of a cell on the hex board.</summary>
	public enum HexDirection {
		left,
		right,
		topLeft,
		topRight,
		bottomLeft,
		bottomRight
	}
}
