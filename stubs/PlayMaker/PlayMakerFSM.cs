// Stand-in for PlayMaker's PlayMakerFSM component (global namespace): runs the state machine whose graph is
// src/Resources/Fsm/<graphName>.json (format in Fsm.cs). The FSM starts in the component's Start, so an FSM
// disabled before its first frame (PlaymakerBubbleShooter.Awake) starts when it is enabled; it updates its
// actions in Update while enabled. Disabling it pauses the updates (events are still taken); enabling it again
// goes on from the same state.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	/// <summary>The graph to run: Resources/Fsm/&lt;graphName&gt;.json (the scene sets it).</summary>
	public string graphName;
	Fsm fsm;

	public Fsm Fsm => fsm ?? (fsm = new Fsm(this));
	public string FsmName => Fsm.Name;
	public string ActiveStateName => Fsm.ActiveStateName;

	/// <summary>Sends the event to the FSM: the active state's (or a global) transition for that name is taken.</summary>
	public void SendEvent(string eventName) => Fsm.Event(eventName);

	void Start() => Fsm.Start();

	void Update() => Fsm.Update();
}
