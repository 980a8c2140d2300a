/*
 * Serializable pair of an idle clip name and an integer weight.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
	[System.Serializable]
	public struct IdleClip {
		public string name;
		public int weight;
	}
}
