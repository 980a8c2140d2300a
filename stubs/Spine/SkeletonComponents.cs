// Stand-in for spine-unity (namespace Spine.Unity): the skeleton data asset and the components that hold a
// skeleton and its AnimationState and advance it each frame on the engine clock. Nothing is drawn. Only what
// src/ calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	/// <summary>The asset made from a Spine export: its skeleton JSON is read once into SkeletonData.</summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		public TextAsset skeletonJSON;
		[NonSerialized] SkeletonData skeletonData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData != null) return skeletonData;
			if (!skeletonJSON)
			{
				if (!quiet) Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
				return null;
			}
			try { skeletonData = SkeletonData.FromJson(skeletonJSON.text); }
			catch (Newtonsoft.Json.JsonException e)
			{
				if (!quiet) Debug.LogError("Error reading skeleton JSON file for SkeletonData asset: " + name + "\n" + e.Message);
			}
			return skeletonData;
		}
	}

	/// <summary>A skeleton in the scene: made from its data asset on Awake (or first use), its animations advanced each Update.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] public Skeleton skeleton;
		[NonSerialized] AnimationState state;

		public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
		public AnimationState AnimationState { get { Initialize(true); return state; } }

		void Awake() => Initialize(false);

		void Initialize(bool quiet)
		{
			if (state != null || !skeletonDataAsset) return;
			var data = skeletonDataAsset.GetSkeletonData(quiet);
			if (data == null) return;
			skeleton = new Skeleton(data);
			state = new AnimationState(data);
		}

		/// <summary>
		/// Advances only the state by the raw frame time. spine-unity also scales it by timeScale,
		/// applies the state to the skeleton and updates its world transform.
		/// </summary>
		void Update() => state?.Update(Time.deltaTime);
	}

	/// <summary>A skeleton shown in a UI canvas: the same as SkeletonAnimation, as a Graphic.</summary>
	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] Skeleton skeleton;
		[NonSerialized] AnimationState state;

		public Skeleton Skeleton { get { Initialize(true); return skeleton; } }
		public SkeletonData SkeletonData { get { Initialize(true); return skeleton?.data; } }
		public AnimationState AnimationState { get { Initialize(true); return state; } }

		void Awake() => Initialize(false);

		void Initialize(bool quiet)
		{
			if (state != null || !skeletonDataAsset) return;
			var data = skeletonDataAsset.GetSkeletonData(quiet);
			if (data == null) return;
			skeleton = new Skeleton(data);
			state = new AnimationState(data);
		}

		void Update() => state?.Update(Time.deltaTime);
	}

	/// <summary>A skeleton posed by a Unity Animator (Mecanim); the game only reaches its MeshRenderer.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonAnimator : MonoBehaviour
	{
	}
}
