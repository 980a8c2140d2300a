/*
 * Easing functions of start, end, elapsed and duration; each turns the time into a progress t from
 * 0 to 1 through Progress, then scales end minus start by a curve of t.
 */
using UnityEngine;

namespace QuameVio
{
	/// <summary>
	/// Easing curves: each gives the value between start and end at the elapsed time of a duration (clamped to it).
	/// </summary>
	public static class Interpolate
	{
		private static float Progress(float elapsed, float duration)
		{
			// A zero or negative duration gives 1, jumping straight to end.
			return duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		}

		public static float Linear(float start, float end, float elapsed, float duration)
		{
			return start + (end - start) * Progress(elapsed, duration);
		}

		public static float EaseInQuad(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			return start + (end - start) * t * t;
		}

		public static float EaseOutQuad(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			// This equals 2t minus t squared, so t = 0.5 gives 0.75 of the way.
			return start - (end - start) * t * (t - 2f);
		}

		public static float EaseOutSine(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			return start + (end - start) * Mathf.Sin(t * Mathf.PI / 2f);
		}

		public static float EaseInExpo(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			// 2 to the power -10 is not zero, so t = 0 is forced here to give exactly start;
			// EaseOutExpo forces t = 1 the same way.
			return start + (end - start) * (t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)));
		}

		public static float EaseOutExpo(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			return start + (end - start) * (t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t));
		}

		public static float EaseInOutExpo(float start, float end, float elapsed, float duration)
		{
			float t = Progress(elapsed, duration);
			// The ends are returned exactly, and at t = 0.5 both halves give 0.5.
			if (t <= 0f || t >= 1f)
			{
				return start + (end - start) * t;
			}
			float eased = t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			return start + (end - start) * eased;
		}
	}
}
