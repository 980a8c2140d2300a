/*
 * Preview scene controller that cycles through every popup registered in the PopupService by key.
 * The left and right buttons or arrow keys step through the keys and open the selected popup,
 * closing the one already showing. Space or the toggle button opens or closes the current popup,
 * and L loads the Title scene. Every action is ignored while the service is transitioning.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.ExampleProject
{
	public class PopupPlaygroundController : MonoBehaviour
	{
		[SerializeField] private PopupService popupService;
		[SerializeField] private Text activePopupLabel;
		[SerializeField] private Button leftButton;
		[SerializeField] private Button rightButton;
		[SerializeField] private Button toggleButton;
		int currentIndex;
		int previousIndex;
		int popupCount;
		string[] keys;

		void Start()
		{
			currentIndex = 0;
			// Count and keys are cached once in Start. Keys must be non-empty, or reading keys[0]
			// throws.
			popupCount = popupService.GetCount();

			keys = popupService.GetKeys();
			activePopupLabel.text = keys[currentIndex];
		}

		void OnEnable()
		{
			// Listeners are added in OnEnable and removed in OnDisable, so a disabled controller
			// reacts to no clicks.
			leftButton.onClick.AddListener(OnPreviousClicked);
			rightButton.onClick.AddListener(OnNextClicked);
			toggleButton.onClick.AddListener(OnToggleClicked);
		}

		void OnDisable()
		{
			leftButton.onClick.RemoveListener(OnPreviousClicked);
			rightButton.onClick.RemoveListener(OnNextClicked);
			toggleButton.onClick.RemoveListener(OnToggleClicked);
		}

		void OnPreviousClicked()
		{
			if (popupService.isTransitioning) { return; }

			currentIndex--;

			// Wraps to the last key. With 4 popups, stepping back from index 0 gives 3.
			if (currentIndex < 0)
			{
				currentIndex = popupCount - 1;
			}

			activePopupLabel.text = keys[currentIndex];

			// The popup already showing is closed before the new one opens, so only one is open at
			// a time.
			if (popupService.activePopup != null && popupService.activePopup.isOn)
			{
				popupService.ClosePopup(popupService.activePopup);
			}

			AnimatorPopup popup = popupService.GetPopup<AnimatorPopup>(keys[currentIndex]);
			popupService.OpenPopup(popup);
		}

		void OnNextClicked()
		{
			if (popupService.isTransitioning) { return; }

			// The modulo wraps forward. With 4 popups, stepping from index 3 gives 0.
			currentIndex = (currentIndex + 1) % popupCount;

			activePopupLabel.text = keys[currentIndex];

			if (popupService.activePopup != null && popupService.activePopup.isOn)
			{
				popupService.ClosePopup(popupService.activePopup);
			}

			AnimatorPopup popup = popupService.GetPopup<AnimatorPopup>(keys[currentIndex]);
			popupService.OpenPopup(popup);
		}

		void OnToggleClicked()
		{
			if (popupService.isTransitioning) { return; }

			AnimatorPopup popup = popupService.GetPopup<AnimatorPopup>(keys[currentIndex]);
			// Works on the popup at currentIndex, whatever was opened last.
			if (popup.isOn)
			{
				popupService.ClosePopup(popup);
			}
			else
			{
				popupService.OpenPopup(popup);
			}
		}

		void Update()
		{
			// While a transition runs, key presses in that frame are dropped, not queued.
			if (popupService.isTransitioning) { return; }

			bool right = Input.GetKeyDown(KeyCode.RightArrow);
			bool left = Input.GetKeyDown(KeyCode.LeftArrow);
			bool toggle = Input.GetKeyDown(KeyCode.Space);

			if (right)
			{
				OnNextClicked();
			}

			if (left)
			{
				OnPreviousClicked();
			}

			if (toggle)
			{
				OnToggleClicked();
			}

			if (Input.GetKeyDown(KeyCode.L))
			{
				LoadingScreen.LoadLevel("Title");
			}
		}
	}
}
