/*
 * Pooled object contract: its prefab, a persist flag, its GameObject, and spawn and despawn hooks.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public interface IPoolable {
		bool shouldPersistInPool { get; set; }
		GameObject prefab { get; set; }
		GameObject gameObject { get; }
		void OnSpawn();
		void OnDespawn();
	}
}
