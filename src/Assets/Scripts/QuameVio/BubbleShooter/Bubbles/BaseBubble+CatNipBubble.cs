/*
 * Activation pops the bubbles in the hex rings around the catnip out to radius minus one, ring by
 * ring outward, then the catnip itself. It takes only bubbles that are poppable and not already
 * scheduled, popped or dropped. A touch before activation triggers that activation when the catnip
 * is poppable. The radius also picks one of three art prefabs. The pop animation plays a pooled
 * particle effect while muting the art's own particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class CatNipBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
	{
		public int radius
		{
			get {return m_radius;}
			set {
				m_radius = value;
				SetArt();
			}
		}

		public override void Activate()
		{
			// Keys run from 0 to radius-1, one set per ring; key 0 stays empty, and the sets drop
			// duplicates.
			Dictionary<int, HashSet<IBubble>> bubbles = new Dictionary<int, HashSet<IBubble>>();
			for (int i = 0; i < radius; i++) {
				bubbles.Add(i, new HashSet<IBubble>());
			}

			HexDirection[] directions = new HexDirection[] {HexDirection.topLeft, HexDirection.left, HexDirection.bottomLeft,
															HexDirection.bottomRight, HexDirection.right, HexDirection.topRight};

			// Get the bubbles in each ring, grouped by distance from the catnip bubble.
			for (int r=1; r<radius; r++) {
				// Each ring starts r cells to the right and walks r steps along each of the six
				// directions, 6r cells in all, ending back on the start cell. With radius 3 this
				// scans a 6-cell ring and a 12-cell ring.
				GridPosition start = Board.GetNeighborIndex(col, row, HexDirection.right, r);
				GridPosition current = start;
				foreach (HexDirection dir in directions) {
					for (int i=0; i<r; i++) {
						// Get the next bubble.
						current = Board.GetNeighborIndex(current, dir, 1);
						IBubble m = board.GetCell(current.col, current.row, 0);
						if (m == null || m.isScheduledToPop || m.isPopped || m.isDropped || !m.isPoppable) continue;
						bubbles[r].Add(m);
					}
				}
			}

			// Schedule the bubbles to pop.
			float delay = 0.25f;
			foreach (KeyValuePair<int, HashSet<IBubble>> rowIndexBubblePair in bubbles) {
				int rowIndex = rowIndexBubblePair.Key;
				HashSet<IBubble> bubbleSet = rowIndexBubblePair.Value;

				foreach (IBubble m in bubbleSet) {
					// Ring r pops after 0.25 + 0.1·r seconds, so with radius 3 the first ring goes
					// at 0.35 s and the second at 0.45 s.
					m.SchedulePop(delay + (rowIndex)*0.1f, false);
				}
			}

			// Pop this bubble.
			SchedulePop(0f, false);

			base.Activate();
		}

		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
		{
			if (!isPoppable) return;
			Activate();
		}

		protected override IEnumerator PopAnimationSequence()
		{
			if (popEffectPrefab == null) yield break;

			GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
			popEffect.transform.parent          = gameObject.transform;
			popEffect.transform.localPosition   = Vector3.zero;
			popEffect.transform.localScale      = Vector3.one;
			popEffect.transform.localRotation   = Quaternion.identity;

			// Setting Transform.parent keeps the world position, so the effect stays on the bubble
			// while being reparented under the board's container when the bubble sits on the grid.
			if (row != -1 && col != -1 && !isDropped) popEffect.transform.parent = board.bubbleContainer;
			var particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
			particleSystem.Play(true);
			collider2d.enabled  = false;

			// Disable the art's particle system emissions.
			var particles = bubbleArt.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in particles) {
				var emission = ps.emission;
				emission.enabled = false;
			}

			// Waits at least 0.7 seconds, then until the effect finishes, before restoring
			// emission and returning the effect to the pool.
			yield return new WaitForSeconds(0.7f);

			while (particleSystem.isPlaying) {
				yield return null;
			}

			// Resume particle emission.
			foreach(ParticleSystem ps in particles) {
				var emission = ps.emission;
				emission.enabled = true;
			}

			PoolManager.PoolObject(popEffect);
		}

		public override void OnSpawn()
		{
			base.OnSpawn();
			SetArt();
		}

		private void SetArt()
		{
			// Only radii 2, 3 and 4 have art; any other radius keeps the current art.
			if (radius == 2)
			{
				SetArt(artPrefab1, artPlacement);
			}
			else if (radius == 3)
			{
				SetArt(artPrefab2, artPlacement);
			}
			else if (radius == 4)
			{
				SetArt(artPrefab3, artPlacement);
			}
		}

		[SerializeField] private int m_radius;
		[SerializeField] private GameObject artPrefab1;
		[SerializeField] private GameObject artPrefab2;
		[SerializeField] private GameObject artPrefab3;
	}

}
