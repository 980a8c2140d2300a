using System;

namespace QuameVio.BubbleShooter
{
	/// <summary>A popup with a confirm button; closing it (its close button, back) cancels.</summary>
	public class ConfirmCancelPopup : ConfirmPopup
	{
		public event Action CancelEvent;

		protected override void OnCloseClicked()
		{
			base.OnCloseClicked();
			if (CancelEvent != null)
			{
				CancelEvent();
			}
		}
	}
}
