/*
 * Debug helper: each frame it checks for the H key and toggles the assigned HUD's isOn flag, which
 * Begin and Finish also set.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class LannodexGameplayHudTester : MonoBehaviour
	{
		[SerializeField]
		private LannodexGameplayHud m_hud;
		private LannodexGameplayHud hud { get { return m_hud; } }

		// Update is called once per frame
		void Update()
		{
			CheckForIsOnToggle();		
		}

		private void CheckForIsOnToggle()
		{
			if(Input.GetKeyDown(KeyCode.H))
			{
				hud.isOn = !hud.isOn;
			}
		}
	}
}
