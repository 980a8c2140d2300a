// Stand-in for DOTween (DG.Tweening): tweens that run on the engine clock (Time.deltaTime) from a hidden driver
// object, with the eases, loops and OnComplete callback the game sets. Only what src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>The eases the game uses (numbers as DOTween's, so serialized values read the same).</summary>
	public enum Ease
	{
		Linear = 1,
		InQuart = 11,
		OutQuart = 12,
		OutBack = 27,
	}

	public enum LoopType
	{
		Yoyo = 1,
	}

	/// <summary>A running tween: the driver advances it each frame until it completes or its target is destroyed.</summary>
	public abstract class Tween
	{
		internal UnityEngine.Object target;
		internal float duration;
		internal Ease? ease;
		internal int loops = 1;
		internal bool yoyo;
		internal TweenCallback onComplete;
		internal float elapsed;
		internal bool started, killed;

		/// <summary>Reads the property's value when the tween starts (its first update).</summary>
		internal abstract void Startup();
		/// <summary>Sets the property at an eased position (0 = start, 1 = end; may overshoot).</summary>
		internal abstract void Apply(float eased, float linear);

		/// <summary>Moves the tween on by dt seconds; false once it has finished.</summary>
		internal bool Advance(float dt)
		{
			if (killed) return false;
			if (!target)
			{
				killed = true; // the target is gone: DOTween's safe mode kills the tween quietly
				return false;
			}
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed += dt;
			bool done = loops >= 0 && (duration <= 0 || elapsed >= duration * loops);
			float t;
			int loop;
			if (done)
			{
				loop = Math.Max(loops, 1) - 1;
				t = 1f;
			}
			else
			{
				loop = (int)(elapsed / duration);
				t = (elapsed - loop * duration) / duration;
			}
			if (yoyo && loop % 2 == 1) t = 1f - t;
			Apply(Evaluate(t), t);
			if (!done) return true;
			killed = true;
			if (onComplete != null) UnityPlayer.Guard(() => onComplete());
			return false;
		}

		float Evaluate(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: { float u = 1f - t; return 1f - u * u * u * u; }
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
				default: return t * (2f - t); // DOTween's default ease, OutQuad
			}
		}

		internal static T Start<T>(T tween, UnityEngine.Object target, float duration) where T : Tween
		{
			tween.target = target;
			tween.duration = duration;
			DOTweenDriver.Add(tween.Advance);
			return tween;
		}
	}

	/// <summary>A tween of one property from its value at the start to an end value.</summary>
	public abstract class Tweener : Tween
	{
	}

	/// <summary>A Tweener over a value type, with the getter and setter of the property.</summary>
	internal sealed class ValueTweener<TValue> : Tweener
	{
		readonly Func<TValue> getter;
		readonly Action<TValue> setter;
		readonly Func<TValue, TValue, float, TValue> lerp;
		readonly TValue endValue;
		TValue startValue;

		public ValueTweener(Func<TValue> getter, Action<TValue> setter, TValue endValue, Func<TValue, TValue, float, TValue> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.lerp = lerp;
		}

		internal override void Startup() => startValue = getter();
		internal override void Apply(float eased, float linear) => setter(lerp(startValue, endValue, eased));
	}

	/// <summary>Shakes a transform's local rotation around where it was, and brings it back at the end.</summary>
	internal sealed class ShakeRotationTweener : Tweener
	{
		readonly Transform transform;
		readonly float strength, randomness;
		readonly int vibrato;
		Vector3 startEuler;
		Vector3[] points;

		public ShakeRotationTweener(Transform transform, float strength, int vibrato, float randomness)
		{
			this.transform = transform;
			this.strength = strength;
			this.vibrato = vibrato;
			this.randomness = randomness;
		}

		internal override void Startup()
		{
			startEuler = transform.localEulerAngles;
			// vibrato shakes a second; each one swings the other way (turned by up to randomness degrees)
			// and grows smaller towards the end; the last point is the start rotation.
			int count = Math.Max(2, (int)Math.Round(vibrato * duration));
			points = new Vector3[count + 1];
			var dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
			if (dir == Vector3.zero) dir = Vector3.forward;
			for (int i = 1; i < count; i++)
			{
				float r = randomness;
				dir = (Quaternion.Euler(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r)) * -dir).normalized;
				points[i] = dir * strength * (1f - (float)i / count);
			}
		}

		internal override void Apply(float eased, float linear)
		{
			float p = Mathf.Clamp01(eased) * (points.Length - 1);
			int i = Math.Min((int)p, points.Length - 2);
			var offset = Vector3.LerpUnclamped(points[i], points[i + 1], p - i);
			transform.localEulerAngles = startEuler + offset;
		}
	}

	/// <summary>The settings the game chains onto a tween.</summary>
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
			t.yoyo = loopType == LoopType.Yoyo;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	/// <summary>
	/// The hidden object that runs the tweens each frame (DOTween's own "[DOTween]" object); iTween's moves run on it too.
	/// A tween is its step: it moves on by dt seconds and answers false once it has finished.
	/// </summary>
	internal sealed class DOTweenDriver : MonoBehaviour
	{
		static DOTweenDriver instance;
		static readonly List<Func<float, bool>> tweens = new List<Func<float, bool>>();

		internal static void Add(Func<float, bool> tween)
		{
			if (!instance)
			{
				// A new driver means a new world (the old one was reset): its tweens went with it.
				tweens.Clear();
				var go = new GameObject("[DOTween]", false);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DOTweenDriver>();
			}
			tweens.Add(tween);
		}

		void Update()
		{
			if (instance != this) return;
			float dt = Time.deltaTime;
			foreach (var tween in tweens.ToArray())
				if (!tween(dt)) tweens.Remove(tween);
		}
	}
}
