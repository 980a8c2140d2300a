// The scenes the start knows, each built the way its Unity scene held it: the GameObjects and components of
// src/, with the references and values the jobs need set by hand; the rest comes from the placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lannodex.Host
{
	public static class Scenes
	{
		public static readonly string[] Names = { "EmptyScene" };

		/// <summary>Registers the scenes and starts the player on the first one.</summary>
		public static void Start(string scene)
		{
			SceneManager.Register("EmptyScene", EmptyScene);
			UnityPlayer.Start(scene, typeof(LogIt).Assembly);
			UnityPlayer.Frame();
		}

		/// <summary>The camera that every scene has.</summary>
		static Camera MainCamera()
		{
			var go = new GameObject("Main Camera") { tag = "MainCamera" };
			go.transform.position = new Vector3(0, 0, -10);
			return go.AddComponent<Camera>();
		}

		/// <summary>The scene loaded between two scenes: a camera and nothing else.</summary>
		static void EmptyScene() => MainCamera();
	}
}
