/*
 * Draws bubble colors at random, weighting six fixed colors by serialized per-color weights, and
 * raises a change event whenever a setting actually changes value. In the once method the first
 * color drawn is cached and returned on each later call. A complement color, drawn from the other
 * five, can be cached the same way or drawn fresh each time. ResetActiveRandomBubble clears both
 * caches so the next call draws again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{

	[Serializable]
	public class ColorRandomizer
	{
		public ColorRandomizer(RandomType randomType, RandomMethod randomMethod,
		                       float blueRandomWeight, float redRandomWeight,
		                       float greenRandomWeight, float yellowRandomWeight,
		                       float purpleRandomWeight, float tealRandomWeight)
		{
			this.randomType          = randomType;
			this.randomMethod        = randomMethod;
			this.blueRandomWeight    = blueRandomWeight;
			this.redRandomWeight     = redRandomWeight;
			this.greenRandomWeight   = greenRandomWeight;
			this.yellowRandomWeight  = yellowRandomWeight;
			this.purpleRandomWeight  = purpleRandomWeight;
			this.tealRandomWeight    = tealRandomWeight;
		}

		/// <summary>
		/// Each setter below raises its event only when the new value differs from the old one and
		/// a handler is attached.
		/// </summary>
		public event Action<RandomType>   RandomTypeChangedEvent;
		public event Action<RandomMethod> RandomMethodChangedEvent;
		public event Action<float> BlueRandomWeightChangedEvent;
		public event Action<float> RedRandomWeightChangedEvent;
		public event Action<float> GreenRandomWeightChangedEvent;
		public event Action<float> YellowRandomWeightChangedEvent;
		public event Action<float> PurpleRandomWeightChangedEvent;
		public event Action<float> TealRandomWeightChangedEvent;

		#region Properties

		public RandomType randomType {
			get {return m_randomType;}
			set {
				var oldValue = m_randomType;
				m_randomType = value;
				if (oldValue != m_randomType && RandomTypeChangedEvent != null)
					RandomTypeChangedEvent(m_randomType);
			}
		}
		[SerializeField] private RandomType m_randomType;

		public RandomMethod randomMethod {
			get {return m_randomMethod;}
			set {
				var oldValue = m_randomMethod;
				m_randomMethod = value;
				if (oldValue != m_randomMethod && RandomMethodChangedEvent != null)
					RandomMethodChangedEvent(m_randomMethod);
			}
		}
		[SerializeField] private RandomMethod m_randomMethod;

		public float blueRandomWeight {
			get {return m_blueRandomWeight;}
			set {
				var oldValue = m_blueRandomWeight;
				m_blueRandomWeight = value;
				if (oldValue != m_blueRandomWeight && BlueRandomWeightChangedEvent != null)
					BlueRandomWeightChangedEvent(m_blueRandomWeight);
			}
		}
		[SerializeField] private float m_blueRandomWeight;

		public float redRandomWeight {
			get {return m_redRandomWeight;}
			set {
				var oldValue = m_redRandomWeight;
				m_redRandomWeight = value;
				if (oldValue != m_redRandomWeight && RedRandomWeightChangedEvent != null)
					RedRandomWeightChangedEvent(m_redRandomWeight);
			}
		}
		[SerializeField] private float m_redRandomWeight;

		public float yellowRandomWeight {
			get {return m_yellowRandomWeight;}
			set {
				var oldValue = m_yellowRandomWeight;
				m_yellowRandomWeight = value;
				if (oldValue != m_yellowRandomWeight && YellowRandomWeightChangedEvent != null)
					YellowRandomWeightChangedEvent(m_yellowRandomWeight);
			}
		}
		[SerializeField] private float m_yellowRandomWeight;

		public float greenRandomWeight {
			get {return m_greenRandomWeight;}
			set {
				var oldValue = m_greenRandomWeight;
				m_greenRandomWeight = value;
				if (oldValue != m_greenRandomWeight && GreenRandomWeightChangedEvent != null)
					GreenRandomWeightChangedEvent(m_greenRandomWeight);
			}
		}
		[SerializeField] private float m_greenRandomWeight;

		public float purpleRandomWeight {
			get {return m_purpleRandomWeight;}
			set {
				var oldValue = m_purpleRandomWeight;
				m_purpleRandomWeight = value;
				if (oldValue != m_purpleRandomWeight && PurpleRandomWeightChangedEvent != null)
					PurpleRandomWeightChangedEvent(m_purpleRandomWeight);
			}
		}
		[SerializeField] private float m_purpleRandomWeight;

		public float tealRandomWeight {
			get {return m_tealRandomWeight;}
			set {
				var oldValue = m_tealRandomWeight;
				m_tealRandomWeight = value;
				if (oldValue != m_tealRandomWeight && TealRandomWeightChangedEvent != null)
					TealRandomWeightChangedEvent(m_tealRandomWeight);
			}
		}
		[SerializeField] private float m_tealRandomWeight;

		#endregion

		public BubbleColorMask GetRandomColor()
		{
			// With the once method the first drawn color is reused; otherwise a new color is drawn
			// each call and stored.
			if (randomMethod == RandomMethod.once && randomBubble != null) {
				return randomBubble.Value;
			}

			var colors = new List<ColorWeight>(new ColorWeight[] {
				new ColorWeight(BubbleColorMask.blue,   blueRandomWeight),
				new ColorWeight(BubbleColorMask.red,    redRandomWeight),
				new ColorWeight(BubbleColorMask.green,  greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight),
				new ColorWeight(BubbleColorMask.teal,   tealRandomWeight)
			});

			float totalWeight = 0;
			for (int i = 0; i < colors.Count; i++) {
				totalWeight += colors[i].weight;
			}
			// Weighted pick: with blue 1, red 3 and the rest 0, the total is 4; a value of 2.5
			// fails blue (2.5 ≥ 1), drops to 1.5, and lands on red. A zero-weight color is never
			// picked.
			float value = UnityEngine.Random.Range(0f, totalWeight);
			for (int i = 0; i < colors.Count; i++) {
				if (value < colors[i].weight) {
					randomBubble = colors[i].color;
					break;
				} else {
					value -= colors[i].weight;
				}
			}

			// If no entry took the value and no earlier color is stored, the last color with
			// positive weight is used; Random.Range with floats can return the maximum itself,
			// which no entry accepts.
			if (randomBubble == null) {
				randomBubble = GetLastWeightedColor(colors);
			}

			// Still null only when no weight is positive, giving mask 0.
			return randomBubble.GetValueOrDefault();
		}

		public BubbleColorMask GetRandomComplementOnce()
		{
			// Complements depend on the once base color, so any other method logs an error and
			// returns mask 0.
			if (randomMethod != RandomMethod.once) {
				Debug.LogError("GetRandomComplement only works if randomMethod is equal to RandomMethod.once.");
				return 0;
			}

			// Draws the base color first if none is cached, so the complement is drawn from the
			// other colors.
			if (randomBubble == null) {
				randomBubble = GetRandomColor();
			}

			if (randomBubbleComplement != null) {
				return randomBubbleComplement.Value;
			}

			var colors = new List<ColorWeight>(new ColorWeight[] {
				new ColorWeight(BubbleColorMask.blue,   blueRandomWeight),
				new ColorWeight(BubbleColorMask.red,    redRandomWeight),
				new ColorWeight(BubbleColorMask.green,  greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight),
				new ColorWeight(BubbleColorMask.teal,   tealRandomWeight)
			});

			for (int i = 0; i < colors.Count; i++) {
				var colorWeight = colors[i];
				if (colorWeight.color == randomBubble.Value) {
					// Removes the base color so it can't be drawn; if it isn't among the six, such
					// as mask 0, nothing is removed.
					colors.RemoveAt(i);
					break;
				}
			}

			float totalWeight = 0;
			for (int i = 0; i < colors.Count; i++) {
				totalWeight += colors[i].weight;
			}

			float value = UnityEngine.Random.Range(0f, totalWeight);
			for (int i = 0; i < colors.Count; i++) {
				if (value < colors[i].weight) {
					randomBubbleComplement = colors[i].color;
					break;
				} else {
					value -= colors[i].weight;
				}
			}

			if (randomBubbleComplement == null) {
				// Same fallback as GetRandomColor over the remaining colors; with only the base
				// color weighted, the result is mask 0.
				randomBubbleComplement = GetLastWeightedColor(colors);
			}

			return randomBubbleComplement.GetValueOrDefault();
		}

		public BubbleColorMask GetRandomComplementEach()
		{
			if (randomMethod != RandomMethod.once) {
				Debug.LogError("GetRandomComplement only works if randomMethod is equal to RandomMethod.once.");
				return 0;
			}

			if (randomBubble == null) {
				randomBubble = GetRandomColor();
			}

			// Unlike GetRandomComplementOnce, the complement is not cached and there is no
			// fallback. A value at the top of the range, or all-zero remaining weights, leaves the
			// result at mask 0.
			var result = (BubbleColorMask)0;

			var colors = new List<ColorWeight>(new ColorWeight[] {
				new ColorWeight(BubbleColorMask.blue,   blueRandomWeight),
				new ColorWeight(BubbleColorMask.red,    redRandomWeight),
				new ColorWeight(BubbleColorMask.green,  greenRandomWeight),
				new ColorWeight(BubbleColorMask.yellow, yellowRandomWeight),
				new ColorWeight(BubbleColorMask.purple, purpleRandomWeight),
				new ColorWeight(BubbleColorMask.teal,   tealRandomWeight)
			});

			for (int i = 0; i < colors.Count; i++) {
				var colorWeight = colors[i];
				if (colorWeight.color == randomBubble.Value) {
					colors.RemoveAt(i);
					break;
				}
			}

			float totalWeight = 0;
			for (int i = 0; i < colors.Count; i++) {
				totalWeight += colors[i].weight;
			}

			float value = UnityEngine.Random.Range(0f, totalWeight);
			for (int i = 0; i < colors.Count; i++) {
				if (value < colors[i].weight) {
					var colorWeight = colors[i];
					result = colorWeight.color;
					break;
				} else {
					value -= colors[i].weight;
				}
			}

			return result;
		}

		/// <summary>The last color with a weight, for a random value at the very end of the range; null when no color has one.</summary>
		private static BubbleColorMask? GetLastWeightedColor(List<ColorWeight> colors)
		{
			// Scans from the end, because a value equal to the total falls at the end of the last
			// positive-weight color's range.
			for (int i = colors.Count - 1; i >= 0; i--) {
				if (colors[i].weight > 0) {
					return colors[i].color;
				}
			}
			return null;
		}

		public void ResetActiveRandomBubble()
		{
			// Both caches must be cleared for the once method to draw a new base and complement.
			randomBubble           = null;
			randomBubbleComplement = null;
		}

		/// <summary>
		/// Null means not yet drawn; the once method and the complement draws rely on that.
		/// </summary>
		private BubbleColorMask? randomBubble;
		private BubbleColorMask? randomBubbleComplement;

	}


	/// <summary>
	/// A color paired with its relative chance of being drawn; weights are summed, not normalized.
	/// </summary>
	public struct ColorWeight
	{
		public ColorWeight(BubbleColorMask color, float weight)
		{
			this.color  = color;
			this.weight = weight;
		}

		public BubbleColorMask color;
		public float           weight;
	}

}
