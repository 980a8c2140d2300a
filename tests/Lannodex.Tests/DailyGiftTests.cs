/*
 * Checks DailyGiftCalculator directly, without running the game: the box type for each day of a
 * streak and the gifts a box type can give.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Lannodex.Tests
{
	public class DailyGiftTests
	{
		[Fact]
		public void BoxTypeFollowsTheSevenDayStreak()
		{
			// Days 1 to 14 cover two weeks, so the pattern must start again on day 8.
			var boxes = Enumerable.Range(1, 14).Select(DailyGiftCalculator.GetBoxTypeForDay).ToArray();
			var week = new[] { PrizeBoxType.Bronze, PrizeBoxType.Bronze, PrizeBoxType.Bronze, PrizeBoxType.Bronze, PrizeBoxType.Silver, PrizeBoxType.Silver, PrizeBoxType.Gold };
			Assert.Equal(week.Concat(week), boxes);
		}

		[Fact]
		public void GoldBoxDrawsOnlyItsBoostersByWeight()
		{
			var counts = new Dictionary<BoosterType, int>();
			for (int i = 0; i < 2000; i++)
			{
				var gift = DailyGiftCalculator.GetGiftForBoxType(PrizeBoxType.Gold);
				counts[gift] = counts.TryGetValue(gift, out int n) ? n + 1 : 1;
			}
			var gold = new[] { BoosterType.Aimline, BoosterType.QueueExtend, BoosterType.RainbowBubble, BoosterType.SuperFill, BoosterType.MoreBubbles,
				BoosterType.CoinsMedium, BoosterType.CoinsSmall, BoosterType.CoinsBig, BoosterType.CoinsVeryBig };
			// The gold list is the superset: every gift drawn must be one of these nine, though
			// not all of them have to come up.
			Assert.Subset(new HashSet<BoosterType>(gold), new HashSet<BoosterType>(counts.Keys));
			// CoinsBig has weight 32 of 100, SuperFill 1 of 100.
			Assert.InRange(counts[BoosterType.CoinsBig], 500, 800);
			// About 20 are expected; GetValueOrDefault covers a run where SuperFill is never
			// drawn.
			Assert.True(counts.GetValueOrDefault(BoosterType.SuperFill) < 80);
		}

		[Fact]
		public void LilyBoxGivesTheLilyBooster()
		{
			Assert.Equal(BoosterType.MivilinLilyBoosterOnce, DailyGiftCalculator.GetGiftForBoxType(PrizeBoxType.MivilinLily));
		}
	}
}
