/*
 * On spawn, applies its serialized art, runs base spawning, then sets the lock count to one.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class CatMatBubble : BaseBubble
	{
		public override void OnSpawn()
		{
			SetArt(artPrefab, artPlacement);
			base.OnSpawn();
			m_lockCount = 1;
		}

		[SerializeField] private GameObject artPrefab;
	}

}
