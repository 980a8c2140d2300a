/*
 * Gathers the IMapLevelButton components under the buttons parent and marks each completed or
 * unlocked from the saved highest completed index. It subscribes to each button's Clicked event,
 * and taps reach OnMapLevelButtonClicked only when input isn't locked, nothing is loading and no
 * popup is open. Init can run again: it first unsubscribes the buttons it found before.
 */
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	/// <summary>
	/// The world map: the level buttons under it are unlocked up to the level after the highest one won, and a tap
	/// on a level's button goes to OnMapLevelButtonClicked (here: play that level; a game's map may show more first).
	/// </summary>
	public class WorldMap : MonoBehaviour
	{
		[SerializeField]
		private LannodexSaveService m_saveService;
		[SerializeField]
		private PopupService m_popupService;
		[SerializeField]
		private string m_gameplaySceneName = "LannodexGameplay";
		[SerializeField]
		private Transform m_levelButtonsParent;

		/// <summary>
		/// Starts empty so UnbindLevelButtons works before the first Init.
		/// </summary>
		private IMapLevelButton[] m_levelButtons = new IMapLevelButton[0];

		protected LannodexSaveService saveService
		{
			get { return m_saveService; }
		}

		protected PopupService popupService
		{
			get { return m_popupService; }
		}

		protected string gameplaySceneName
		{
			get { return m_gameplaySceneName; }
		}

		private void Start()
		{
			Init();
		}

		private void OnDestroy()
		{
			UnbindLevelButtons();
		}

		public virtual void Init()
		{
			// Unbinding first keeps a repeated Init from subscribing the same button twice.
			UnbindLevelButtons();

			Transform buttonsParent = m_levelButtonsParent ? m_levelButtonsParent : transform;
			// Includes inactive buttons.
			m_levelButtons = buttonsParent.GetComponentsInChildren<IMapLevelButton>(true);

			int highestLevelCompletedIndex = m_saveService.playerData.highestLevelCompletedIndex;
			for (int i = 0; i < m_levelButtons.Length; i++)
			{
				IMapLevelButton button = m_levelButtons[i];
				// With highestLevelCompletedIndex 2, indices 0–2 are completed and 0–3 unlocked.
				button.completed = button.levelIndex <= highestLevelCompletedIndex;
				button.unlocked = button.levelIndex <= highestLevelCompletedIndex + 1;
				button.Clicked += HandleLevelButtonClicked;
			}

			// The +2 turns the last unlocked index into a 1-based level number: highest index 2
			// logs "up to 4".
			LogIt.Log("WorldMap found " + m_levelButtons.Length + " level buttons; levels up to " + (highestLevelCompletedIndex + 2) + " are unlocked.");
		}

		protected virtual void OnMapLevelButtonClicked(IMapLevelButton button)
		{
			BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.levelIndexKey, button.levelIndex);
			BaseGameInitializer.PlayLevel(m_gameplaySceneName);
		}

		private void HandleLevelButtonClicked(IMapLevelButton button)
		{
			// Taps are dropped, not queued, while play input is locked or a scene loads.
			if (InputLocker.IsLocked(InputLocker.Inputs.PLAY_LEVEL) || LoadingScreen.isLoading)
			{
				return;
			}

			// No level starts while any popup is open.
			if (m_popupService != null && m_popupService.activePopup != null)
			{
				return;
			}

			OnMapLevelButtonClicked(button);
		}

		private void UnbindLevelButtons()
		{
			for (int i = 0; i < m_levelButtons.Length; i++)
			{
				if (m_levelButtons[i] != null)
				{
					m_levelButtons[i].Clicked -= HandleLevelButtonClicked;
				}
			}
			// Reset so a later unbind or Init doesn't touch these buttons again.
			m_levelButtons = new IMapLevelButton[0];
		}
	}
}
