/*
 * Saver contract with both direct and callback forms of save and load per user id, plus a check
 * for existing save data.
 */
using System;

namespace QuameVio.BubbleShooter {
	public interface ISaver<T> where T : class, IPlayerData {
		void Save(string userId, T playerData);
		void Save(string userId, T playerData, Action<string, bool> callback);
		T Load(string userId);
		void Load(string userId, Action<string, bool, T> callback);
		bool HasSaveData(string userId);
	} // ISaver interface
} // QuameVio.BubbleShooter namespace
