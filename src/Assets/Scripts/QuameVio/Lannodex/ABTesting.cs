using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The A/B tests the player takes part in: a test may give a level another bubble count. The tests come
	/// from the ABTesting data (Resources/ABTesting); with none, every level keeps its own count.
	/// </summary>
	public class ABTesting
	{
		private class Tests
		{
			public Dictionary<int, int> bubbles = new Dictionary<int, int>();
		}

		private static ABTesting s_instance;
		public static ABTesting Instance
		{
			get { return s_instance ?? (s_instance = new ABTesting()); }
		}

		private readonly Tests m_tests;

		private ABTesting()
		{
			TextAsset data = Resources.Load<TextAsset>("ABTesting");
			m_tests = data != null ? JsonConvert.DeserializeObject<Tests>(data.text) : new Tests();
		}

		/// <summary>The bubble count a test gives the level (1-based), or null when no test covers it.</summary>
		public int? GetBubbles(int levelNumber)
		{
			int bubbles;
			return m_tests.bubbles.TryGetValue(levelNumber, out bubbles) ? bubbles : (int?)null;
		}
	}
}
