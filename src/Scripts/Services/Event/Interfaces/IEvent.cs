/*
 * Describes an event loaded from raw text: id and type, optional start and end dates, version
 * limits with black and white lists, and resource dependencies.
 */
using System;

namespace QuameVio.Frameworks {
	public interface IEvent {
		string id { get; }
		string eventType { get; }
		string rawText { get; }

		bool isTimedEvent { get; }
		DateTime startDate { get; }
		DateTime endDate { get; }

		bool isVersioned { get; }
		string minimumVersionRequired { get; }
		string maximumVersion { get; }
		string[] blackListedVersions { get; }
		string[] whiteListedVersions { get; }

		string[] resourceDependencies { get; }

		void Load(string rawText);
	}
}
