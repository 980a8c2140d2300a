/*
 * Defines coin types HAPPY 0 and SAD 1, paired with an npc string in CoinMineCoinData.
 */
namespace QuameVio.Lannodex {
	public enum CoinMineCoinType {
		HAPPY = 0,
		SAD = 1
	}

	public struct CoinMineCoinData {
		public string npc;
		public CoinMineCoinType type;
	}
}
