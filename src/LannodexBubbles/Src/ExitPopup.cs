/*
 * Adds no members to ConfirmCancelPopup, so it behaves exactly as its base.
 */
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	public class ExitPopup : ConfirmCancelPopup
	{
	}
}
