/*
 * Keeps the bubble's art in step with its color. A color change, or a color set while no art
 * exists yet, swaps in the prefab and placement listed for that color, or clears the art when none
 * is listed. Normalizing a randomizable bubble shows the random placeholder art instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class ColoredBubble : ColoredBubbleBase {

		public override BubbleColorMask bubbleColorMask
		{
			get {
				return base.bubbleColorMask;
			}
			set {
				var oldValue     = base.bubbleColorMask;
				base.bubbleColorMask = value;
				if (bubbleArt == null || oldValue != bubbleColorMask) {
					if (artPrefabs.ContainsKey(bubbleColorMask)) {
						SetArt(artPrefabs[bubbleColorMask].gameObject, artPrefabs[bubbleColorMask].placement);
					} else {
						SetArt(null, null);
					}
				}
			}
		}

		public override void Normalize()
		{
			base.Normalize();
			if (!isRandomizable) return;
			SetArt(randomBubbleArtPrefab, artPlacement);
		}

		[SerializeField] private ColorGameObjectPlacement[] artPrefabPairs;
		private Dictionary<BubbleColorMask, ColorGameObjectPlacement> m_artPrefabs;
		private Dictionary<BubbleColorMask, ColorGameObjectPlacement> artPrefabs
		{
			get {
				if (m_artPrefabs == null) {
					m_artPrefabs = new Dictionary<BubbleColorMask, ColorGameObjectPlacement>();
					// Built once on first use; each color may be listed only once, since
					// Dictionary.Add throws on a repeated key.
					foreach (var colorPrefabPair in artPrefabPairs) {
						m_artPrefabs.Add(colorPrefabPair.color, colorPrefabPair);
					}
				}
				return m_artPrefabs;
			}
		}

		[SerializeField] private GameObject randomBubbleArtPrefab;

	}

}
