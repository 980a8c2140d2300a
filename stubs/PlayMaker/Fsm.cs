// Stand-in for PlayMaker (HutongGames.PlayMaker.Fsm): the state machine a PlayMakerFSM runs. Its graph is data,
// src/Resources/Fsm/<name>.json, read through Resources.Load<TextAsset>("Fsm/" + name):
//
//   {
//     "name": "BubbleShooterFSM",                       optional, else the file's name
//     "start": "Intro",                                 the state entered when the FSM starts
//     "globalTransitions": { "SecondChance": "Lose" },  optional: event -> state, from any state
//     "states": {
//       "Intro": {
//         "actions": [
//           { "type": "BubbleShooterIntro" },
//           { "type": "BubbleShooterSetInput", "fields": { "enable": false } }
//         ],
//         "transitions": { "FINISHED": "TurnStart" }  event -> state
//       },
//       ...
//     }
//   }
//
// "type" is an FsmStateAction class of the game (simple or full name, found with Resources.FindType). "fields"
// sets the action's serialized fields (public or [SerializeField]) by name: an FsmEvent by its event name, an
// FsmBool/FsmString by a plain value, other fields as in any Resources JSON (numbers, strings, enums, lists; a
// string for a UnityEngine.Object is a Resources path). Fields left out keep their initializers; FsmEvent ones are
// null (the action then does what it does with "no event"). Unknown types, fields and target states are logged as
// errors when the graph loads.
//
// How it runs, as PlayMaker does:
// - Start: every action's Awake once, then the start state is entered.
// - Entering a state calls OnEnter on its actions in order. When all of them have called Finish(), the state
//   sends FINISHED (a state without actions sends it at once). Unfinished actions get OnUpdate every frame.
// - Event(name) follows the active state's transition for that name, else the global one; an event with neither
//   is ignored (logged at Log level with the FSM and state names). Leaving a state calls OnExit on the actions
//   that were entered and stops the coroutines they started.
// - An event (or the last Finish) that comes while an action's OnEnter/OnUpdate/OnExit runs is queued: the
//   transition happens when that call returns, and the state's remaining actions are not entered (or updated).
//   An event that comes from elsewhere (a game callback, a coroutine, SendEvent) switches state at once. Once a
//   transition is queued, further events until it is made are ignored (logged): the first one wins.
// - Each call into an action goes through UnityPlayer.Guard: an exception is logged and counted, the FSM goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		const int MaxTransitionsAtOnce = 1000;
		static readonly Dictionary<string, Type> actionTypes = new Dictionary<string, Type>();
		static JsonSerializer fieldReader;

		internal readonly PlayMakerFSM component;
		readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
		readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
		string name, startState;
		internal FsmState activeState;
		FsmState pending;
		bool started, running;

		internal Fsm(PlayMakerFSM component)
		{
			this.component = component;
		}

		public string Name => name ?? component.graphName ?? "";
		public GameObject GameObject => component.gameObject;
		public string ActiveStateName => activeState?.name ?? "";

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent == null)
			{
				Debug.Log("PlayMakerFSM " + Name + ": no event given in state " + ActiveStateName + " (ignored)");
				return;
			}
			Event(fsmEvent.name);
		}

		public void Event(string eventName)
		{
			if (!started || !component)
			{
				Debug.Log("PlayMakerFSM " + Name + ": event " + eventName + " ignored, the FSM is not running");
				return;
			}
			if (pending != null)
			{
				Debug.Log("PlayMakerFSM " + Name + ": event " + eventName + " ignored in state " + ActiveStateName + ", which is being left");
				return;
			}
			var target = Target(eventName);
			if (target == null)
			{
				Debug.Log("PlayMakerFSM " + Name + ": event " + eventName + " has no transition from state " + ActiveStateName + " (ignored)");
				return;
			}
			pending = target;
			if (!running) Run();
		}

		FsmState Target(string eventName)
		{
			if (activeState != null && activeState.transitions.TryGetValue(eventName, out var to) || globalTransitions.TryGetValue(eventName, out to))
				return states.TryGetValue(to, out var state) ? state : null;
			return null;
		}

		// ---------------- running ----------------

		internal void Start()
		{
			if (started) return;
			Load();
			started = true;
			foreach (var action in states.Values.SelectMany(s => s.actions)) Call(action.Awake);
			if (startState == null || !states.TryGetValue(startState, out pending))
			{
				Debug.LogError("PlayMakerFSM " + Name + ": no start state '" + startState + "'");
				return;
			}
			Run();
		}

		internal void Update()
		{
			if (!started || activeState == null || running) return;
			if (pending != null)
			{
				Run();
				return;
			}
			running = true;
			try
			{
				foreach (var action in activeState.actions.ToArray())
				{
					if (!action.entered || action.finished) continue;
					Call(action.OnUpdate);
					if (pending != null) break;
				}
			}
			finally { running = false; }
			Run();
		}

		internal void ActionFinished(FsmStateAction action)
		{
			if (action.state == activeState && !running) Run();
		}

		/// <summary>Makes the queued transitions (and FINISHED ones) until the FSM rests in a state.</summary>
		void Run()
		{
			if (running) return;
			running = true;
			try
			{
				for (int count = 0; ; count++)
				{
					if (pending == null) pending = FinishedTarget();
					if (pending == null) return;
					if (count == MaxTransitionsAtOnce)
					{
						Debug.LogError("PlayMakerFSM " + Name + ": more than " + MaxTransitionsAtOnce + " transitions at once, going on next frame from state " + ActiveStateName);
						return;
					}
					var next = pending;
					Exit(activeState);
					pending = null;
					Enter(next);
				}
			}
			finally { running = false; }
		}

		FsmState FinishedTarget()
		{
			var state = activeState;
			if (state == null || state.finishedSent || state.actions.Any(a => !a.finished)) return null;
			state.finishedSent = true;
			return Target(FsmEvent.Finished);
		}

		void Enter(FsmState state)
		{
			activeState = state;
			state.finishedSent = false;
			foreach (var action in state.actions) action.entered = action.finished = false;
			foreach (var action in state.actions)
			{
				action.entered = true;
				Call(action.OnEnter);
				if (pending != null) return;
			}
		}

		void Exit(FsmState state)
		{
			if (state == null) return;
			foreach (var action in state.actions)
				if (action.entered) Call(action.OnExit);
			foreach (var action in state.actions)
			{
				action.entered = false;
				action.StopRoutines();
			}
		}

		static void Call(Action call) => UnityPlayer.Guard(call);

		// ---------------- the graph ----------------

		void Load()
		{
			var graph = component.graphName;
			var text = string.IsNullOrEmpty(graph) ? null : Resources.Load<TextAsset>("Fsm/" + graph);
			if (text == null)
			{
				Debug.LogError("PlayMakerFSM on " + component.name + ": no graph Resources/Fsm/" + graph + ".json");
				return;
			}
			JObject data;
			try { data = JObject.Parse(text.text); }
			catch (JsonException e)
			{
				Debug.LogError("PlayMakerFSM: Fsm/" + graph + ".json is not valid JSON: " + e.Message);
				return;
			}
			name = (string)data["name"] ?? graph;
			startState = (string)data["start"];
			if (data["globalTransitions"] is JObject globals)
				foreach (var p in globals.Properties()) globalTransitions[p.Name] = (string)p.Value;
			if (data["states"] is JObject list)
				foreach (var p in list.Properties())
					states[p.Name] = LoadState(p.Name, p.Value as JObject ?? new JObject());
			foreach (var to in states.Values.SelectMany(s => s.transitions.Values).Concat(globalTransitions.Values))
				if (to == null || !states.ContainsKey(to))
					Debug.LogError("PlayMakerFSM " + name + ": transition to unknown state '" + to + "'");
		}

		FsmState LoadState(string stateName, JObject data)
		{
			var state = new FsmState { name = stateName };
			if (data["transitions"] is JObject transitions)
				foreach (var p in transitions.Properties()) state.transitions[p.Name] = (string)p.Value;
			if (data["actions"] is JArray actions)
				foreach (var a in actions.OfType<JObject>())
				{
					var action = LoadAction(stateName, a);
					if (action == null) continue;
					action.fsm = this;
					action.state = state;
					state.actions.Add(action);
				}
			return state;
		}

		FsmStateAction LoadAction(string stateName, JObject data)
		{
			var typeName = (string)data["type"] ?? "";
			if (!actionTypes.TryGetValue(typeName, out var type))
				actionTypes[typeName] = type = Resources.FindType(typeName);
			if (type == null || type.IsAbstract || !typeof(FsmStateAction).IsAssignableFrom(type))
			{
				Debug.LogError("PlayMakerFSM " + name + ": state " + stateName + " names no action class '" + typeName + "'");
				return null;
			}
			var action = (FsmStateAction)Activator.CreateInstance(type, true);
			var fields = Serializer.SerializedFields(type);
			if (data["fields"] is JObject values)
			{
				foreach (var p in values.Properties())
					if (!fields.Any(f => f.Name == p.Name))
						Debug.LogError("PlayMakerFSM " + name + ": " + type.Name + " in state " + stateName + " has no serialized field '" + p.Name + "'");
				try
				{
					using (var reader = values.CreateReader()) FieldReader().Populate(reader, action);
				}
				catch (JsonException e)
				{
					Debug.LogError("PlayMakerFSM " + name + ": fields of " + type.Name + " in state " + stateName + ": " + e.Message);
				}
			}
			foreach (var f in fields)
			{
				if (f.GetValue(action) != null) continue;
				if (f.FieldType == typeof(FsmBool)) f.SetValue(action, new FsmBool());
				else if (f.FieldType == typeof(FsmString)) f.SetValue(action, new FsmString());
			}
			return action;
		}

		static JsonSerializer FieldReader()
		{
			if (fieldReader != null) return fieldReader;
			var settings = new JsonSerializerSettings
			{
				ContractResolver = Serializer.Json.ContractResolver,
				ObjectCreationHandling = ObjectCreationHandling.Replace,
			};
			foreach (var c in Serializer.Json.Converters) settings.Converters.Add(c);
			settings.Converters.Add(new FsmValueConverter());
			return fieldReader = JsonSerializer.Create(settings);
		}
	}

	/// <summary>A state of the graph: its actions in order and its transitions (event name -> state name).</summary>
	internal sealed class FsmState
	{
		internal string name;
		internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
		internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		internal bool finishedSent;
	}
}
