using System;
using System.Collections.Generic;
using QuameVio.ExampleProject;
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The game's timed local notifications: when the hearts will be full again, and when tomorrow's daily gift
	/// can be claimed. RefreshTimedNotifications cancels the ones scheduled before and schedules them anew from the
	/// player's data; the schedule is kept (PlayerPrefs) as the device's notification queue.
	/// </summary>
	public static class LocalNotifications
	{
		public struct Notification
		{
			public string id;
			public string message;
			public DateTimeOffset fireTime;
		}

		public const string HEARTS_FULL_ID = "heartsFull";
		public const string DAILY_GIFT_ID = "dailyGift";

		private const string SCHEDULE_KEY = "LocalNotifications.schedule";
		private const string HEARTS_FULL_TEXT_ID = "Notification_HeartsFull";
		private const string DAILY_GIFT_TEXT_ID = "Notification_DailyGift";

		private static readonly List<Notification> s_scheduled = new List<Notification>();

		/// <summary>The notifications waiting to fire, soonest first.</summary>
		public static IList<Notification> scheduled
		{
			get { return s_scheduled.AsReadOnly(); }
		}

		public static void RefreshTimedNotifications()
		{
			CancelAll();

			DateTimeOffset now = DateTimeOffset.Now;

			HeartService heartService = UnityEngine.Object.FindObjectOfType<HeartService>();
			if (heartService != null && !heartService.unlimitedHeartsActive)
			{
				TimeSpan? timeUntilNextHeart = heartService.timeUntilNextHeart;
				if (timeUntilNextHeart.HasValue)
				{
					int heartsMissing = heartService.maxHearts - heartService.heartsRemaining;
					TimeSpan untilFull = timeUntilNextHeart.Value + TimeSpan.FromTicks(heartService.totalHeartRegenTime.Ticks * Math.Max(0, heartsMissing - 1));
					Schedule(HEARTS_FULL_ID, HEARTS_FULL_TEXT_ID, now + untilFull);
				}
			}

			LannodexSaveService saveService = UnityEngine.Object.FindObjectOfType<LannodexSaveService>();
			if (saveService != null && saveService.playerData != null && !saveService.playerData.GetDailyGiftDay().HasValue)
			{
				// Today's gift was claimed: the next one can be claimed from the next local midnight on.
				DateTime tomorrow = now.LocalDateTime.Date.AddDays(1);
				Schedule(DAILY_GIFT_ID, DAILY_GIFT_TEXT_ID, new DateTimeOffset(tomorrow));
			}

			s_scheduled.Sort((a, b) => a.fireTime.CompareTo(b.fireTime));
			SaveSchedule();
			LogIt.Log("LocalNotifications scheduled " + s_scheduled.Count + " notifications.");
		}

		public static void CancelAll()
		{
			s_scheduled.Clear();
			PlayerPrefs.DeleteKey(SCHEDULE_KEY);
		}

		private static void Schedule(string id, string textId, DateTimeOffset fireTime)
		{
			Notification notification = new Notification();
			notification.id = id;
			notification.message = Localization.GetText(textId);
			notification.fireTime = fireTime;
			s_scheduled.Add(notification);
		}

		private static void SaveSchedule()
		{
			List<string> lines = new List<string>();
			foreach (Notification n in s_scheduled)
			{
				lines.Add(n.id + "|" + n.fireTime.UtcTicks + "|" + n.message);
			}
			PlayerPrefs.SetString(SCHEDULE_KEY, string.Join("\n", lines.ToArray()));
			PlayerPrefs.Save();
		}
	}
}
