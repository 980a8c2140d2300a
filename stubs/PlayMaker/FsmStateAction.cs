// Stand-in for PlayMaker (HutongGames.PlayMaker.FsmStateAction): the base of the game's FSM actions. Fsm calls
// Awake once when the FSM starts, OnEnter when the action's state is entered, OnUpdate every frame until the
// action calls Finish(), and OnExit when the state is left. Coroutines an action starts run on the PlayMakerFSM
// and stop when the action's state is left (at their next step; nested IEnumerators included).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		internal Fsm fsm;
		internal FsmState state;
		internal bool entered, finished;
		readonly List<ActionRoutine> routines = new List<ActionRoutine>();

		public Fsm Fsm => fsm;
		/// <summary>The GameObject that carries the PlayMakerFSM.</summary>
		public GameObject Owner => fsm?.GameObject;
		/// <summary>True while the action runs: its state is the active one, it was entered and has not finished.</summary>
		public bool Active => entered && !finished && fsm != null && fsm.activeState == state;

		public virtual void Awake()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		/// <summary>The action is done; when every action of the state is done, the state sends FINISHED.</summary>
		public void Finish()
		{
			if (finished || !entered) return;
			finished = true;
			fsm?.ActionFinished(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var wrapped = new ActionRoutine(routine);
			routines.RemoveAll(r => r.done);
			routines.Add(wrapped);
			return fsm.component.StartCoroutine(wrapped);
		}

		internal void StopRoutines()
		{
			foreach (var r in routines) r.stopped = true;
			routines.Clear();
		}

		/// <summary>
		/// Runs an action's routine (and the IEnumerators it yields) for the engine, so that leaving the state can
		/// stop it safely even from inside its own step: it ends at its next step.
		/// </summary>
		sealed class ActionRoutine : IEnumerator
		{
			readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal bool stopped, done;

			public ActionRoutine(IEnumerator routine)
			{
				if (routine != null) stack.Push(routine);
			}

			public object Current { get; private set; }

			public bool MoveNext()
			{
				while (!stopped && stack.Count > 0)
				{
					var top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						continue;
					}
					if (top.Current is IEnumerator nested && !(top.Current is CustomYieldInstruction))
					{
						stack.Push(nested);
						continue;
					}
					Current = top.Current;
					return true;
				}
				done = true;
				return false;
			}

			public void Reset()
			{
			}
		}
	}
}
