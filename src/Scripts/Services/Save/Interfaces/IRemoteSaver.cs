/*
 * Remote save and load by user id; both report through callbacks with a string and a bool, and
 * load also passes the data.
 */
using System;

namespace QuameVio.BubbleShooter {
	public interface IRemoteSaver<T> where T : class, IPlayerData {
		void Save(string userId, T playerData, Action<string, bool> callback);
		void Load(string userId, Action<string, bool, T> callback);
	}
}
