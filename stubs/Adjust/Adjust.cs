// Stand-in for the Adjust SDK (namespace com.adjust.sdk): trackEvent records each event's token, revenue and
// currency in Adjust.trackedEvents; nothing is sent anywhere.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class Adjust
	{
		/// <summary>Every event given to trackEvent, in order (revenue and currency are null when not set).</summary>
		public static readonly List<(string token, double? revenue, string currency)> trackedEvents = new List<(string, double?, string)>();

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			trackedEvents.Add((adjustEvent.eventToken, adjustEvent.revenue, adjustEvent.currency));
		}
	}

	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal double? revenue;
		internal string currency;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}
}
