/*
 * Declares event loading with a callback and a loaded event, plus lookups by type that return one
 * or all matches, optionally only those active for a given client version and date.
 */
using System;

namespace QuameVio.Frameworks {
	public interface IEventService : IService {
		event Action<IEvent[]> EventsLoadedEvent;

		void LoadEvents(Action<IEvent[]> callback);

		IEvent[]		GetEvents();
		T				GetEventByType<T>(string eventType) where T : IEvent;
		T[]				GetEventsByType<T>(string eventType) where T : IEvent;
		T				GetActiveEventByType<T>(string eventType, string clientVersion, DateTime currentDate) where T : IEvent;
		T[]				GetActiveEventsByType<T>(string eventType, string clientVersion, DateTime currentDate) where T : IEvent;
	}
}
