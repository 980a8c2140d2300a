/*
 * Save service holding the current user and their data, with a replaceable remote saver, a save
 * with an optional callback, and creation of a fresh save.
 */
using System;

namespace QuameVio.BubbleShooter {
	public interface ISaveService<T> where T : class, IPlayerData {
		string userId { get; }
		T playerData { get; }
		IRemoteSaver<T> remoteSaver { get; set; }
		void Save(Action<bool> callback = null);
		void SetUser(string userId);
		T GetNewSave();
	} // ISaveService interface
} // QuameVio.BubbleShooter namespace
