/*
 * Loads an NPC's animation prefab from Resources, instantiates it and reports the result through a
 * callback. A static database asset, shared by all loader instances and loaded only once, maps an
 * NPC id to a prefab path and an animator NPC type. The coroutines run on the MonoBehaviour passed
 * to the constructor. Every failure path logs and passes null to the callback, except when the
 * callback itself is null. GetAnimInstanceAsync hands the same work to an
 * AnimationResourceRequest.
 */
using System;
using System.Collections;
using QuameVio.Lannodex;
using UnityEngine;

public class CollectionNpcAnimationLoader
{
	/// <summary>
	/// Static, so once loaded it is cached and shared by every loader.
	/// </summary>
	private static CollectionNpcAnimationDatabase animDatabase;

	private const string animDatabaseResourcePath = "CollectionAnims/CollectionNpcAnimationDatabase";

	/// <summary>
	/// Non-null only while the database load is in flight. Other callers that see it wait instead
	/// of starting a second load.
	/// </summary>
	private static ResourceRequest loadingAnimDatabaseRequest;

	private MonoBehaviour coroutineRunner;

	/// <summary>
	/// A null runner is logged but still stored, and GetAnimInstance then reports null through the
	/// callback.
	/// </summary>
	public CollectionNpcAnimationLoader(MonoBehaviour parentCoroutineRunner)
	{
		if (parentCoroutineRunner == null)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null parentCoroutineRunner");
		}
		coroutineRunner = parentCoroutineRunner;
	}

	public void GetAnimInstance(string npcId, Action<CollectNpcAnimController> loadedCallback, Transform parent = null)
	{
		if (loadedCallback == null)
		{
			LogIt.Error("CollecitonNpcAnimationLoader", "null loadedCallback");
			return;
		}
		if (coroutineRunner == null)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null coroutineRunner");
			loadedCallback(null);
			return;
		}
		if (string.IsNullOrEmpty(npcId))
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null or empty npcId");
			loadedCallback(null);
			return;
		}
		coroutineRunner.StartCoroutine(LoadInstantiatedNpcAnim(npcId, loadedCallback, parent));
	}

	public AnimationResourceRequest GetAnimInstanceAsync(string npcId)
	{
		return new AnimationResourceRequest(this, npcId);
	}

	public AnimationResourceRequest GetAnimInstanceAsync(string npcId, Transform parent)
	{
		return new AnimationResourceRequest(this, npcId, parent);
	}

	private IEnumerator LoadInstantiatedNpcAnim(string npcId, Action<CollectNpcAnimController> loadedCallback, Transform parent = null)
	{
		if (loadedCallback == null)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "LoadNpcAnimRoutine got a null loadedCallback");
			yield break;
		}
		if (string.IsNullOrEmpty(npcId))
		{
			LogIt.Error("CollectionNpcAnimationLoader", "LoadNpcAnimRoutine got a null or empty npcId");
			loadedCallback(null);
			yield break;
		}
		// Starts the clock for the 15-second wait below. It uses real time, so Time.timeScale does
		// not affect it.
		float startTime = Time.realtimeSinceStartup;
		bool reportedTimeout = false;
		// Only a caller that finds neither a database nor a pending load starts loading. A caller
		// arriving mid-load goes straight to the polling loop.
		if (animDatabase == null && loadingAnimDatabaseRequest == null)
		{
			yield return coroutineRunner.StartCoroutine(LoadAnimDatabaseRoutine());
		}
		// Polls once per frame until the database appears. After more than 15 s it logs once and
		// leaves the loop, and the check below then reports failure.
		while (animDatabase == null && !reportedTimeout)
		{
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			if (elapsedTime > 15f)
			{
				LogIt.Error("CollectionNPcAnimationLoader", "timeout");
				reportedTimeout = true;
			}
			yield return null;
		}
		if (animDatabase == null)
		{
			LogIt.Error("CollectionNPcAnimationLoader", "Failed to load animDatabase");
			loadedCallback(null);
			yield break;
		}
		CollectionNpcAnimationData? animData = animDatabase.GetAnimData(npcId);
		if (!animData.HasValue)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "Could not find npcAnimData for " + npcId);
			loadedCallback(null);
			yield break;
		}
		CollectionNpcAnimationData value = animData.Value;
		string animResourcePath = value.animResourcePath;
		if (string.IsNullOrEmpty(animResourcePath))
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null or empty path");
			loadedCallback(null);
			yield break;
		}
		ResourceRequest loadAnimRequest = Resources.LoadAsync<CollectNpcAnimController>(animResourcePath);
		yield return loadAnimRequest;
		CollectNpcAnimController loadedPrefab = loadAnimRequest.asset as CollectNpcAnimController;
		if (loadedPrefab == null)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null loadedPrefab");
			loadedCallback(null);
			yield break;
		}
		CollectNpcAnimController animInstance = null;
		if (parent == null)
		{
			animInstance = UnityEngine.Object.Instantiate(loadedPrefab);
		}
		else
		{
			animInstance = UnityEngine.Object.Instantiate(loadedPrefab, parent);
		}
		if (animInstance == null)
		{
			LogIt.Error("CollectionNpcAnimationLoader", "null animInstance");
			loadedCallback(null);
			yield break;
		}
		LogIt.Log("Setting NpcType to " + animData.Value.animatorNpcType);
		// Applies the database's animator NPC type before handing the instance over, so the caller
		// receives it already configured.
		animInstance.SetAnimatorNpcType(animData.Value.animatorNpcType);
		loadedCallback(animInstance);
	}

	/// <summary>
	/// Also guards against duplicate loads when started directly. The request is cleared after the
	/// asset is read, so a load that yields no database can be retried by a later caller.
	/// </summary>
	private IEnumerator LoadAnimDatabaseRoutine()
	{
		if (animDatabase != null)
		{
			yield break;
		}
		if (loadingAnimDatabaseRequest != null)
		{
			while (animDatabase == null)
			{
				yield return null;
			}
			yield break;
		}
		loadingAnimDatabaseRequest = Resources.LoadAsync<CollectionNpcAnimationDatabase>("CollectionAnims/CollectionNpcAnimationDatabase");
		yield return loadingAnimDatabaseRequest;
		animDatabase = loadingAnimDatabaseRequest.asset as CollectionNpcAnimationDatabase;
		loadingAnimDatabaseRequest = null;
	}
}
