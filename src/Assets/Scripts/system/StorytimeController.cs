/*
 * Loads the scene named by villageSceneName through the loading screen when GoToVillage is called.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuameVio.Lannodex
{
    public class StorytimeController : MonoBehaviour
    {

        [SerializeField]
        private string villageSceneName = "Village";

        public void GoToVillage()
        {
            QuameVio.BubbleShooter.LoadingScreen.LoadLevel(villageSceneName);
        }
    }
}
