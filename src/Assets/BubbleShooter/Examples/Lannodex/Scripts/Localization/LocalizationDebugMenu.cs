/*
 * Keeps one on/off flag for a localization debug menu; calling Show sets it to true.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuameVio.Frameworks.Localization
{
	public class LocalizationDebugMenu : MonoBehaviour
	{
	    private bool isOn = false;

	    public void Show()
	    {
	        this.isOn = true;
	    }
	}
}
