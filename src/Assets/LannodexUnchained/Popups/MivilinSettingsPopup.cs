using UnityEngine;

using QuameVio.BubbleShooter;

/// <summary>
/// Holds no state, and its Start and Update bodies are empty.
/// </summary>
public class MivilinSettingsPopup : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
