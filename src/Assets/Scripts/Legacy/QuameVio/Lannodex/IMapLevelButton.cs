using System;

namespace QuameVio.ExampleProject
{
	/// <summary>
	/// A level's button on the world map.
	/// </summary>
	public interface IMapLevelButton
	{
		/// <summary>Raised when the player taps an unlocked button.</summary>
		event Action<IMapLevelButton> Clicked;

		/// <summary>The level the button plays, counted from 0.</summary>
		int levelIndex { get; }

		/// <summary>Whether the level can be played yet.</summary>
		bool unlocked { get; set; }

		/// <summary>Whether the level was won before.</summary>
		bool completed { get; set; }
	}
}
