// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners and the persistent calls a scene
// sets (m_PersistentCalls: [{"target": "#Object", "method": "Name"}], a public method of the object's scripts).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>A call set in the editor: a method of an object's script, called by name when the event fires.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		public void RemoveAllListeners() => listeners.Clear();
		public int GetPersistentEventCount() => m_PersistentCalls.Count;
		protected void InvokeAll(params object[] args)
		{
			foreach (var call in m_PersistentCalls.ToArray()) UnityPlayer.Guard(() => Call(call, args));
			foreach (var l in listeners.ToArray()) UnityPlayer.Guard(() => l.DynamicInvoke(args));
		}

		static void Call(PersistentCall call, object[] args)
		{
			// Unity calls the method on the exact object the call names. This stub instead tries
			// the GameObject and then each of its components in turn. It calls the first public
			// instance method with that name whose parameters fit the leading arguments, and logs
			// an error if none fits.
			var go = call.target as GameObject ?? (call.target as Component)?.gameObject;
			var targets = go != null ? go.GetComponents<Component>().Cast<object>().Prepend(go) : new object[] { call.target };
			foreach (var t in targets)
			{
				var m = t.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
					.FirstOrDefault(x => x.Name == call.method && x.GetParameters().Length <= args.Length
						&& x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(fits => fits));
				if (m == null) continue;
				m.Invoke(t, args.Take(m.GetParameters().Length).ToArray());
				return;
			}
			Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void Invoke() => InvokeAll();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void Invoke(T0 arg0) => InvokeAll(arg0);
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
		public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
	}
}
