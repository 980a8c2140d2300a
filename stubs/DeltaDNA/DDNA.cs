// Stand-in for the deltaDNA SDK (namespace DeltaDNA): the DDNA singleton keeps what it is given (logging level,
// client version, StartSDK settings) and records every event in DDNA.recordedEvents; nothing is sent anywhere.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class DDNA
	{
		/// <summary>Every event given to RecordEvent (a Transaction is a GameEvent), in order (before or after StartSDK).</summary>
		public static readonly List<GameEvent> recordedEvents = new List<GameEvent>();
		/// <summary>The settings given to StartSDK and SetLoggingLevel (null until given).</summary>
		public static string environmentKey, collectUrl, engageUrl, userId;
		public static Logger.Level? loggingLevel;
		public static bool started;

		public static DDNA Instance { get; } = new DDNA();

		public string ClientVersion { get; set; }

		public void SetLoggingLevel(Logger.Level level)
		{
			loggingLevel = level;
		}

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			environmentKey = envKey;
			collectUrl = collectURL;
			engageUrl = engageURL;
			userId = userID;
			started = true;
		}

		public void RecordEvent(GameEvent gameEvent)
		{
			recordedEvents.Add(gameEvent);
		}
	}

	public static class Logger
	{
		public enum Level
		{
			/// <summary>
			/// This stub has only ERROR; the deltaDNA SDK's Level also has DEBUG, INFO and WARNING.
			/// </summary>
			ERROR
		}
	}
}
