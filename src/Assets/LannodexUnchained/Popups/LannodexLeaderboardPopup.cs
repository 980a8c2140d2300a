/*
 * Builds a friends leaderboard ranked by highest completed level. Init clears the old state and
 * asks the database for each friend and for the logged-in user. Every load callback adds to one
 * shared counter. When the counter reaches the friend count plus one, one LeaderboardItem is
 * created for each collected score, highest first, with ranks starting at 1.
 */
using UnityEngine;

using BS = QuameVio.BubbleShooter;

using System;
using System.Linq;
using System.Collections.Generic;

namespace QuameVio.Lannodex
{
	public class LannodexLeaderboardPopup : BS.ClosePopup
	{
		[SerializeField] private Transform m_leaderboardItemParent;
		[SerializeField] private LeaderboardItem m_leaderboardItem;

		private LannodexDynamoDB m_dynamoDB;
		private Dictionary<string, int> m_friendsWithScoresDict = new Dictionary<string, int>();
		private List<LeaderboardItem> m_activeLeaderboardItems = new List<LeaderboardItem>();

		public event Action InviteFriendsClicked;

		public void Init(LannodexDynamoDB dynamoDb)
		{
			m_dynamoDB = dynamoDb;
			// The counter and dictionary are reset before any load is requested, so callbacks from
			// this run count from zero.
			playersLoaded = 0;
			m_friendsWithScoresDict = new Dictionary<string, int>();
			this.InitializeLeaderboard();
		}

		public void Reset()
		{
			if(m_activeLeaderboardItems.Count > 0)
			{
				// Iterates backwards so RemoveAt on the current index does not shift the items
				// still to be visited.
				for (int x = m_activeLeaderboardItems.Count - 1; x >= 0; x--)
				{
					GameObject.Destroy(m_activeLeaderboardItems[x].gameObject);
					m_activeLeaderboardItems.RemoveAt(x);
				}
			}

			m_activeLeaderboardItems.Clear();
		}

		public void DispatchInviteFriendsClickedEvent()
		{
			if(InviteFriendsClicked != null)
			{
				InviteFriendsClicked();
			}
		}

		private void InitializeLeaderboard()
		{
			this.Reset();

			// Nothing is requested unless the user is logged in and the friends list was fetched,
			// so the popup otherwise stays empty.
			if(FbService.instance.IsLoggedIn && FbService.instance.DidGetFriendsRun)
			{
				foreach (KeyValuePair<string, string> friend in FbService.instance.Friends)
				{
					m_dynamoDB.LoadPlayerById(HandlePlayerLoadedById, friend.Key, true);
				}

				m_dynamoDB.LoadPlayerById(HandlePlayerLoadedById, FbService.instance.UserID, true);
			}
		}

		private int playersLoaded;
		private void HandlePlayerLoadedById(bool success, bool notFound, bool isCorrupt, LannodexPlayerData playerData)
		{
			// Counted even when playerData is null, so a player without a record still moves the
			// total toward its target.
			playersLoaded++;

			if(playerData != null)
			{
				m_friendsWithScoresDict.Add(playerData.facebookId, playerData.highestLevelCompletedIndex);
			}

			// Example: with 3 friends the list is built on the 4th callback, the extra one being
			// the user's own load.
			if(playersLoaded == FbService.instance.Friends.Count + 1)
			{
				var sortedDict = m_friendsWithScoresDict.OrderByDescending(pair => pair.Value);

				int i = 1;
				foreach (var keyValuePair in sortedDict)
				{
					this.CreateLeaderboardItem(keyValuePair.Key, keyValuePair.Value, i);
					i++;
				}
			}
		}

		private void CreateLeaderboardItem(string fbId, int playerLevel, int playerRank)
		{
			var item = Instantiate<LeaderboardItem>(m_leaderboardItem, m_leaderboardItemParent);
			item.transform.localScale = Vector3.one;
			item.Init(fbId, playerLevel, playerRank);
			m_activeLeaderboardItems.Add(item);
		}
	}
}
