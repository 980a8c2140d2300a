/*
 * Sets up and runs one round of the game. Init has the subclass build the shooter and then the
 * HUD, subscribes to both, and then starts play. Game-over results go to Win or Lose, and HUD
 * pause clicks go to Pause. OnDestroy removes both subscriptions.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public abstract class BaseGame : MonoBehaviour
	{
		[SerializeField]
		private string worldMapSceneName = "WorldMap";

		protected BubbleShooter bubbleShooter;
		protected BaseGameplayHUD gameplayHud;

		public virtual void Init(ILevelData lData)
		{
			Debug.Log("BaseGame.Init()");
			// The shooter and HUD must exist before Bind, which subscribes to both without null
			// checks, so neither factory may return null.
			bubbleShooter = InitializeBubbleShooter(lData);
			gameplayHud = InitializeHUD();
			Bind();
			StartGame();
		}

		protected abstract BubbleShooter InitializeBubbleShooter(ILevelData lData);

		protected abstract BaseGameplayHUD InitializeHUD();

		protected virtual void Bind()
		{
			bubbleShooter.GameOverEvent += OnBubbleShooterGameOver;
			gameplayHud.PauseButtonClickEvent += OnHudPauseButtonClicked;
		}

		protected virtual void Unbind()
		{
			// The null checks matter because OnDestroy can run on an object whose Init never ran,
			// leaving these fields unset.
			if (bubbleShooter != null) bubbleShooter.GameOverEvent -= OnBubbleShooterGameOver;
			if (gameplayHud != null) gameplayHud.PauseButtonClickEvent -= OnHudPauseButtonClicked;
		}

		protected abstract void StartGame();

		protected virtual void Pause()
		{
		}

		protected abstract void Win();

		protected abstract void Lose();

		protected virtual void GoToWorldMap()
		{
			LoadingScreen.LoadLevel(worldMapSceneName);
		}

		protected virtual void Replay()
		{
			BaseGameInitializer.PlayLevel(SceneManager.GetActiveScene().name);
		}

		private void OnDestroy()
		{
			Unbind();
		}

		private void OnBubbleShooterGameOver(bool didWin)
		{
			if (didWin)
			{
				Win();
			}
			else
			{
				Lose();
			}
		}

		private void OnHudPauseButtonClicked()
		{
			Pause();
		}

		protected virtual void Update()
		{
		}
	}
}
