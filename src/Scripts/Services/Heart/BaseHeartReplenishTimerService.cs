/*
 * Keeps hearts in the player data from saveService and brings them up to date lazily: reads and
 * changes first call Replenish, which turns the time since heartReplenishStartTime into hearts.
 * Every change goes through Changed, which saves and raises HeartCountChanged with normal plus
 * extra hearts.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	/// <summary>
	/// Hearts kept in the player's data: a heart comes back each regeneration time up to the maximum, extra hearts
	/// go beyond it, and unlimited hearts make losing one free (and count as full hearts) until they run out.
	/// </summary>
	public abstract class BaseHeartReplenishTimerService<T> : MonoBehaviour, IHeartService where T : class, IPlayerData, IHeart {
		public event Action<int> HeartCountChanged;

		[SerializeField]
		private int m_maxHearts = 5;
		[SerializeField]
		private float m_minutesPerHeart = 30f;

		protected abstract BaseSaveService<T> saveService { get; set; }

		private T playerData {
			get { return saveService.playerData; }
		}

		public int maxHearts {
			get { return m_maxHearts; }
		}

		public TimeSpan totalHeartRegenTime {
			get { return TimeSpan.FromMinutes(m_minutesPerHeart); }
		}

		public int heartsRemaining {
			get {
				Replenish();
				int hearts = playerData.hearts + playerData.extraHearts;
				// Reading this can save and raise HeartCountChanged through Replenish; while
				// unlimited hearts run, it reports at least m_maxHearts.
				return unlimitedHeartsActive ? Mathf.Max(m_maxHearts, hearts) : hearts;
			}
		}

		public int extraHearts {
			get { return playerData.extraHearts; }
		}

		public bool unlimitedHeartsActive {
			get { return playerData.unlimitedHeartEndTime > DateTimeOffset.Now; }
		}

		public TimeSpan? unlimitedHeartsTimeLeft {
			get { return unlimitedHeartsActive ? playerData.unlimitedHeartEndTime - DateTimeOffset.Now : (TimeSpan?)null; }
		}

		public TimeSpan? timeUntilNextHeart {
			get {
				Replenish();
				if (playerData.hearts >= m_maxHearts) {
					return null;
				}
				// Null when full, because the timer only runs below the maximum.
				return totalHeartRegenTime - (DateTimeOffset.Now - playerData.heartReplenishStartTime);
			}
		}

		public bool RemoveHeart() {
			if (unlimitedHeartsActive) {
				return true;
			}

			Replenish();
			if (playerData.extraHearts > 0) {
				playerData.extraHearts--;
			} else if (playerData.hearts > 0) {
				// Taking the first heart from a full stock starts the timer now, since it was idle
				// until then.
				if (playerData.hearts >= m_maxHearts) {
					playerData.heartReplenishStartTime = DateTimeOffset.Now;
				}
				playerData.hearts--;
			} else {
				return false;
			}

			Changed();
			return true;
		}

		public bool AddHeart() {
			Replenish();
			if (playerData.hearts >= m_maxHearts) {
				return false;
			}

			playerData.hearts++;
			Changed();
			return true;
		}

		public void AddExtraHeart() {
			playerData.extraHearts++;
			Changed();
		}

		public void FillHearts() {
			// Hearts already above the maximum are not lowered.
			playerData.hearts = Mathf.Max(playerData.hearts, m_maxHearts);
			Changed();
		}

		public void GrantUnlimitedHearts(TimeSpan duration) {
			// An active period is extended from its end rather than from now.
			DateTimeOffset from = unlimitedHeartsActive ? playerData.unlimitedHeartEndTime : DateTimeOffset.Now;
			playerData.unlimitedHeartEndTime = from + duration;
			Changed();
		}

		/// <summary>Gives back the hearts that the time since the timer started has earned.</summary>
		private void Replenish() {
			if (playerData.hearts >= m_maxHearts) {
				return;
			}

			TimeSpan elapsed = DateTimeOffset.Now - playerData.heartReplenishStartTime;
			// Example with 30 minutes per heart: 75 minutes elapsed gives 2 hearts, and the start
			// moves 60 minutes on, keeping 15 minutes toward the next heart.
			int earned = (int)(elapsed.Ticks / totalHeartRegenTime.Ticks);
			if (earned <= 0) {
				return;
			}

			playerData.hearts = Mathf.Min(m_maxHearts, playerData.hearts + earned);
			// Reaching the maximum resets the start time to now and drops the leftover time.
			playerData.heartReplenishStartTime = playerData.hearts >= m_maxHearts
				? DateTimeOffset.Now
				: playerData.heartReplenishStartTime + TimeSpan.FromTicks(totalHeartRegenTime.Ticks * earned);
			Changed();
		}

		private void Changed() {
			saveService.Save();
			if (HeartCountChanged != null) {
				// The count sent leaves out unlimited hearts.
				HeartCountChanged(playerData.hearts + playerData.extraHearts);
			}
		}
	} // BaseHeartReplenishTimerService class
} // QuameVio.BubbleShooter namespace
