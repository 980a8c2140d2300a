// Stand-in for iTween (global class iTween): MoveBy with its Hashtable arguments, eased and looped on the engine
// clock (Time.deltaTime) from DOTween's stand-in driver object. Only what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
	public enum LoopType
	{
		pingPong = 2,
	}

	public enum EaseType
	{
		linear,
	}

	/// <summary>Moves the object by an amount (the "amount" Vector3, or "x"/"y"/"z") over "time" seconds.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		var a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) a[e.Key.ToString()] = e.Value;
		var amount = a.TryGetValue("amount", out var v) && v is Vector3 vec ? vec : Vector3.zero;
		if (a.TryGetValue("x", out v)) amount.x = Convert.ToSingle(v);
		if (a.TryGetValue("y", out v)) amount.y = Convert.ToSingle(v);
		if (a.TryGetValue("z", out v)) amount.z = Convert.ToSingle(v);
		var move = new MoveByTween
		{
			target = target,
			amount = amount,
			space = a.TryGetValue("space", out v) && v is Space s ? s : Space.Self,
			time = a.TryGetValue("time", out v) ? Convert.ToSingle(v) : 1f,
			delay = a.TryGetValue("delay", out v) ? Convert.ToSingle(v) : 0f,
			pingPong = a.TryGetValue("looptype", out v) && (v is LoopType l ? l == LoopType.pingPong : string.Equals(v?.ToString(), "pingpong", StringComparison.OrdinalIgnoreCase)),
			onComplete = a.TryGetValue("oncomplete", out v) ? v as string : null,
		};
		DG.Tweening.DOTweenDriver.Add(move.Advance);
	}

	/// <summary>One MoveBy: the object travels by the amount; with pingPong it goes there and back for ever.</summary>
	internal sealed class MoveByTween
	{
		internal GameObject target;
		internal Vector3 amount;
		internal Space space;
		internal float time, delay, elapsed;
		internal bool pingPong;
		internal string onComplete;
		float applied;

		/// <summary>Moves on by dt seconds; false once finished (or the object is gone).</summary>
		internal bool Advance(float dt)
		{
			if (!target) return false;
			if (!target.activeInHierarchy) return true; // iTween runs as a component: it waits while the object is off
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return true;
				dt = -delay;
				delay = 0f;
			}
			elapsed += dt;
			bool done = !pingPong && elapsed >= time;
			float t = time <= 0f ? 1f : pingPong ? Mathf.PingPong(elapsed / time, 1f) : Math.Min(elapsed / time, 1f);
			// linear is the only ease the game asks for. The move is applied as the change since the last frame,
			// as iTween does, so other moves of the same object add up.
			target.transform.Translate(amount * (t - applied), space);
			applied = t;
			if (!done) return true;
			if (!string.IsNullOrEmpty(onComplete)) target.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
			return false;
		}
	}
}
