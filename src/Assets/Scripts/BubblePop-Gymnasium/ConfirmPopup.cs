/*
 * Adds a confirm button to ClosePopup. Its clicks raise ConfirmEvent, and the listener is only
 * attached while the popup is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	/// <summary>A popup with a confirm button.</summary>
	public class ConfirmPopup : ClosePopup
	{
		public event Action ConfirmEvent;

		[SerializeField]
		private Button confirmButton;

		protected override void OnEnable()
		{
			base.OnEnable();
			confirmButton.onClick.AddListener(OnConfirmClicked);
		}

		protected override void OnDisable()
		{
			// Unity's bool test skips a button already destroyed during teardown.
			if (confirmButton)
			{
				confirmButton.onClick.RemoveListener(OnConfirmClicked);
			}
			base.OnDisable();
		}

		protected virtual void OnConfirmClicked()
		{
			if (ConfirmEvent != null)
			{
				ConfirmEvent();
			}
		}
	}
}
