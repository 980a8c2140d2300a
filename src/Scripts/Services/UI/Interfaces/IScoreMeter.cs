/*
 * Four settable float fills: one for each star plus an overall amount.
 */
namespace QuameVio.BubbleShooter {
	public interface IScoreMeter {
		float star1Fill { get; set; }
		float star2Fill { get; set; }
		float star3Fill { get; set; }
		float fillAmount { get; set; }
	}
}
