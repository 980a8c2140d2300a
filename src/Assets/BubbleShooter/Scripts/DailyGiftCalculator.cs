/// <summary>
/// Picks a daily gift booster. GetBoxTypeForDay maps a streak day onto a repeating seven-day cycle
/// of box tiers, and GetGiftForBoxType turns a tier into a booster. Each coin-and-booster tier
/// builds a fresh Raffle with its own weights and picks one winner, while the lily box returns a
/// fixed booster with no draw. Unknown box types are logged and give BoosterType.None.
/// </summary>
public static class DailyGiftCalculator
{
	public static BoosterType GetGiftForBoxType(PrizeBoxType boxType)
	{
		switch (boxType)
		{
		case PrizeBoxType.Gold:
			return GetGoldPrize();
		case PrizeBoxType.Silver:
			return GetSilverPrize();
		case PrizeBoxType.Bronze:
			return GetBronzePrize();
		case PrizeBoxType.MivilinLily:
			return BoosterType.MivilinLilyBoosterOnce;
		default:
			LogIt.Error("DailyGiveCalculator", "Cannot get prize for boxType " + boxType);
			return BoosterType.None;
		}
	}

	public static PrizeBoxType GetBoxTypeForDay(int streakDay)
	{
		// Shifts to zero-based, wraps by 7 and shifts back, so days 1 to 7 map to themselves and
		// later days repeat the cycle: day 13 becomes 12, then 5, then 6, which is Silver. Day 0
		// becomes -1, and C# % keeps the sign, so it stays -1 and ends at 0, which falls to the
		// default branch.
		streakDay--;
		streakDay %= 7;
		streakDay++;
		switch (streakDay)
		{
		case 1:
		case 2:
		case 3:
		case 4:
			return PrizeBoxType.Bronze;
		case 5:
		case 6:
			return PrizeBoxType.Silver;
		case 7:
			return PrizeBoxType.Gold;
		default:
			LogIt.Error("DailyGiveCalculator", "GetBoxTypeForDay(" + streakDay + ") got a bad streak");
			return PrizeBoxType.None;
		}
	}

	private static BoosterType GetBronzePrize()
	{
		// The bronze weights sum to 27, and CoinsTiny carries the largest share at 11 of 27.
		Raffle<BoosterType> raffle = new Raffle<BoosterType>();
		raffle.SetWeight(BoosterType.Aimline, 1);
		raffle.SetWeight(BoosterType.RainbowBubble, 1);
		raffle.SetWeight(BoosterType.CoinsVerySmall, 7);
		raffle.SetWeight(BoosterType.CoinsTiny, 11);
		raffle.SetWeight(BoosterType.ExtraHeart, 7);
		return raffle.PickWinner();
	}

	private static BoosterType GetSilverPrize()
	{
		// The silver weights sum to 23, with CoinsVerySmall the heaviest at 8.
		Raffle<BoosterType> raffle = new Raffle<BoosterType>();
		raffle.SetWeight(BoosterType.Aimline, 1);
		raffle.SetWeight(BoosterType.RainbowBubble, 1);
		raffle.SetWeight(BoosterType.CoinsMedium, 3);
		raffle.SetWeight(BoosterType.CoinsSmall, 7);
		raffle.SetWeight(BoosterType.CoinsVerySmall, 8);
		raffle.SetWeight(BoosterType.ExtraHeart, 3);
		return raffle.PickWinner();
	}

	private static BoosterType GetGoldPrize()
	{
		// The gold weights sum to exactly 100, so each weight reads as a share out of 100;
		// CoinsBig has 32.
		Raffle<BoosterType> raffle = new Raffle<BoosterType>();
		raffle.SetWeight(BoosterType.Aimline, 2);
		raffle.SetWeight(BoosterType.QueueExtend, 8);
		raffle.SetWeight(BoosterType.RainbowBubble, 8);
		raffle.SetWeight(BoosterType.SuperFill, 1);
		raffle.SetWeight(BoosterType.MoreBubbles, 1);
		raffle.SetWeight(BoosterType.CoinsMedium, 16);
		raffle.SetWeight(BoosterType.CoinsSmall, 16);
		raffle.SetWeight(BoosterType.CoinsBig, 32);
		raffle.SetWeight(BoosterType.CoinsVeryBig, 16);
		return raffle.PickWinner();
	}
}
