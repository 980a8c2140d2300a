/*
 * Title screen: the play button loads the scene named in worldMapSceneName through LoadingScreen.
 * The listener is added in Start and removed in OnDestroy.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.ExampleProject
{
	public class TitleScreenController : MonoBehaviour
	{
		[SerializeField] Button playButton;
		[SerializeField] string worldMapSceneName = "Worldmap";

		void Start()
		{
			Bind();
		}

		void OnDestroy()
		{
			Unbind();
		}

		void Bind()
		{
			playButton.onClick.AddListener(GoToGameplay);
		}

		void Unbind()
		{
			playButton.onClick.RemoveListener(GoToGameplay);
		}

		void GoToGameplay()
		{
			LoadingScreen.LoadLevel(worldMapSceneName);
		}
	}
}
