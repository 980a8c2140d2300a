// Stand-in for Trisibo Delayed Asset (the old, namespace-less version): a reference to an asset that is loaded
// only when asked for. It holds the asset's Resources path and its type name (public serialized strings, so the
// engine stand-in's JSON reader fills them; the type is the one the field's [DelayedAssetType] names, e.g.
// "UnityEngine.Sprite", since the engine stand-in needs it to make the asset); Load() returns
// Resources.Load(path, type) (null without a path) and keeps it until Unload().
using System;
using UnityEngine;

[Serializable]
public class DelayedAsset
{
	/// <summary>The asset's Resources path (scene or prefab data).</summary>
	public string path;

	/// <summary>The asset's type name, e.g. "UnityEngine.Sprite" (scene or prefab data).</summary>
	public string type;

	[NonSerialized]
	private UnityEngine.Object loaded;

	public UnityEngine.Object Load()
	{
		if (loaded == null && !string.IsNullOrEmpty(path))
		{
			var assetType = string.IsNullOrEmpty(type) ? typeof(UnityEngine.Object) : Resources.FindType(type);
			if (assetType == null || !typeof(UnityEngine.Object).IsAssignableFrom(assetType))
			{
				Debug.LogError("DelayedAsset: unknown asset type " + type + " for " + path);
				return null;
			}
			loaded = Resources.Load(path, assetType);
		}
		return loaded;
	}

	public void Unload()
	{
		if (loaded != null)
		{
			Resources.UnloadAsset(loaded);
			loaded = null;
		}
	}
}

/// <summary>Names the asset type a DelayedAsset field may hold; only the editor's asset picker reads it.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class DelayedAssetTypeAttribute : PropertyAttribute
{
	public DelayedAssetTypeAttribute(Type type)
	{
	}
}
