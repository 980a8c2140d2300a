/*
 * Turns the time since the last run into coins: each mivilin on the placemat gets one coin per
 * m_hoursPerCoin hours, up to m_maxCoinsPerNpc, and the last mined time is kept in PlayerPrefs as
 * UTC ticks. Run spawns a Button for each coin over its mivilin and records it in m_coins. Tapping
 * a coin, or the collect-all button, removes it from there, destroys it, grants its value through
 * the inventory and saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The coin mine of the collection screen: while the player is away, each mivilin on the placemat mines a coin
	/// every few hours (up to a few each). Run puts the mined coins over their mivilins; a happy coin is worth more
	/// than a sad one. Tapping a coin collects it, the collect-all button collects them all at once.
	/// </summary>
	public class CoinMineController : MonoBehaviour
	{
		private const string LAST_MINED_KEY = "CoinMine.lastMinedTime";
		private const string COIN_NAME_PREFIX = "CoinMineCoin-";

		[SerializeField]
		private LannodexSaveService m_saveService;
		[SerializeField]
		private MivilinInventory m_inventory;
		[SerializeField]
		private PlacematPresenter m_placemat;
		[SerializeField]
		private CollectionHudManager m_hud;
		[SerializeField]
		private Button m_coinPrefab;
		[SerializeField]
		private RectTransform m_coinParent;
		[SerializeField]
		private Button m_collectAllButton;

		[SerializeField]
		private float m_hoursPerCoin = 4f;
		[SerializeField]
		private int m_maxCoinsPerNpc = 3;
		[SerializeField]
		private int m_happyCoinValue = 2;
		[SerializeField]
		private int m_sadCoinValue = 1;
		[SerializeField]
		private int m_happyCoinWeight = 3;
		[SerializeField]
		private int m_sadCoinWeight = 1;

		/// <summary>
		/// Holds every live coin button and what it is worth; a button leaves the table as it is
		/// destroyed, so each coin can be collected only once.
		/// </summary>
		private readonly Dictionary<Button, CoinMineCoinData> m_coins = new Dictionary<Button, CoinMineCoinData>();
		/// <summary>
		/// A running counter that only makes coin names unique.
		/// </summary>
		private int m_coinsMade;

		/// <summary>The coins waiting to be collected.</summary>
		public int coinsWaiting
		{
			get { return m_coins.Count; }
		}

		private void OnEnable()
		{
			m_collectAllButton.onClick.AddListener(CollectAll);
			UpdateCollectAllButton();
		}

		private void OnDisable()
		{
			if (m_collectAllButton)
			{
				m_collectAllButton.onClick.RemoveListener(CollectAll);
			}
		}

		/// <summary>
		/// Works out the coins mined since the last run and puts them on the placemat. The first run only starts
		/// the mine; time short of a coin is kept for the next run.
		/// </summary>
		public void Run()
		{
			DateTimeOffset now = DateTimeOffset.UtcNow;
			DateTimeOffset lastMined;
			// No saved time, an unreadable one or one in the future starts the clock from now and
			// mines nothing.
			if (!TryGetLastMinedTime(out lastMined) || lastMined > now)
			{
				SetLastMinedTime(now);
				return;
			}

			int coinsPerNpc = (int)((now - lastMined).TotalHours / m_hoursPerCoin);
			if (coinsPerNpc <= 0)
			{
				return;
			}

			// Example with 4 hours per coin and a cap of 3: 10 hours give 2 coins and the saved
			// time moves 8 hours on, keeping 2 hours for later; 13 hours give 3 coins and the time
			// is reset to now, so the extra hour is not carried over.
			if (coinsPerNpc >= m_maxCoinsPerNpc)
			{
				coinsPerNpc = m_maxCoinsPerNpc;
				SetLastMinedTime(now);
			}
			else
			{
				SetLastMinedTime(lastMined + TimeSpan.FromHours(coinsPerNpc * m_hoursPerCoin));
			}

			// The saved time has already moved on at this point, so with no mivilin on the
			// placemat the mined time passes without giving coins.
			NpcPlacematData[] npcs = m_placemat.model.npcs;
			if (npcs == null || npcs.Length == 0)
			{
				LogIt.Log("CoinMineController: no mivilin on the placemat to mine coins.");
				return;
			}

			// With weights 3 and 1, a coin is happy three times in four.
			Raffle<CoinMineCoinType> coinRaffle = new Raffle<CoinMineCoinType>();
			coinRaffle.SetWeight(CoinMineCoinType.HAPPY, m_happyCoinWeight);
			coinRaffle.SetWeight(CoinMineCoinType.SAD, m_sadCoinWeight);

			for (int i = 0; i < npcs.Length; i++)
			{
				for (int c = 0; c < coinsPerNpc; c++)
				{
					CoinMineCoinData coinData = new CoinMineCoinData();
					coinData.npc = npcs[i].npcId;
					coinData.type = coinRaffle.PickWinner();
					SpawnCoin(coinData);
				}
			}

			LogIt.Log("CoinMineController mined " + m_coins.Count + " coins.");
			UpdateCollectAllButton();
		}

		public void CollectAll()
		{
			if (m_coins.Count == 0)
			{
				return;
			}

			int total = 0;
			foreach (KeyValuePair<Button, CoinMineCoinData> coin in m_coins)
			{
				total += GetValue(coin.Value.type);
				Destroy(coin.Key.gameObject);
			}
			m_coins.Clear();

			// A single grant for the total means the inventory update, the save and the animation
			// each run once rather than once per coin.
			GrantCoins(total, CoinEffector.COLLECTIONTAP_BURST);
		}

		private void CollectCoin(Button coin)
		{
			CoinMineCoinData coinData;
			if (!m_coins.TryGetValue(coin, out coinData))
			{
				return;
			}
			m_coins.Remove(coin);
			Destroy(coin.gameObject);

			GrantCoins(GetValue(coinData.type), CoinEffector.COLLECTIONTAP_SINGLE);
		}

		private void GrantCoins(int amount, CoinEffector effector)
		{
			m_inventory.AddCoins(amount, effector);
			m_saveService.Save();
			if (m_hud != null)
			{
				m_hud.PlayCoinCollectAnim();
			}
			UpdateCollectAllButton();
		}

		private void SpawnCoin(CoinMineCoinData coinData)
		{
			Button coin = Instantiate(m_coinPrefab, m_coinParent, false);
			coin.name = COIN_NAME_PREFIX + coinData.npc + "-" + (m_coinsMade++);
			// Activated here, so an inactive prefab still gives a visible coin.
			coin.gameObject.SetActive(true);

			Transform npcTransform = FindNpcTransform(coinData.npc);
			// When the mivilin is not found, the coin keeps the prefab's position under
			// m_coinParent.
			if (npcTransform != null)
			{
				coin.transform.position = npcTransform.position;
			}

			Text coinText = coin.GetComponentInChildren<Text>();
			if (coinText != null)
			{
				coinText.text = "+" + GetValue(coinData.type);
			}

			coin.onClick.AddListener(() => CollectCoin(coin));
			m_coins.Add(coin, coinData);
		}

		private Transform FindNpcTransform(string npcId)
		{
			// Searches inactive mivilins too and takes the first one with the id; its gift
			// placement is preferred as the anchor.
			foreach (PlacematNpc npc in m_placemat.GetComponentsInChildren<PlacematNpc>(true))
			{
				if (npc.npcId == npcId)
				{
					return npc.GiftPlacement != null ? npc.GiftPlacement : npc.transform;
				}
			}
			return null;
		}

		private int GetValue(CoinMineCoinType type)
		{
			return type == CoinMineCoinType.HAPPY ? m_happyCoinValue : m_sadCoinValue;
		}

		private void UpdateCollectAllButton()
		{
			if (m_collectAllButton)
			{
				// Shown only from two coins up; a single coin is tapped directly.
				m_collectAllButton.gameObject.SetActive(m_coins.Count > 1);
			}
		}

		private static bool TryGetLastMinedTime(out DateTimeOffset lastMined)
		{
			lastMined = DateTimeOffset.MinValue;
			string saved = PlayerPrefs.GetString(LAST_MINED_KEY, string.Empty);
			long ticks;
			if (string.IsNullOrEmpty(saved) || !long.TryParse(saved, out ticks))
			{
				return false;
			}
			// The ticks were saved as UtcTicks, so they are read back with a zero offset.
			lastMined = new DateTimeOffset(ticks, TimeSpan.Zero);
			return true;
		}

		private static void SetLastMinedTime(DateTimeOffset time)
		{
			PlayerPrefs.SetString(LAST_MINED_KEY, time.UtcTicks.ToString());
			PlayerPrefs.Save();
		}
	}
}
