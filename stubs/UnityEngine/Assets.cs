// Stand-in for Unity's assets and the components that draw, animate and sound: they keep their state
// (sprite, clip, parameters, playing) and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		internal byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>Keeps the bytes; the size is read from a PNG header when there is one.</summary>
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			// Unlike Unity, which decodes PNG or JPG data and returns false for bytes it cannot
			// read, this stub only keeps the bytes, takes the size from bytes 16 to 23
			// (big-endian) when byte 1 to 3 spell PNG, and returns true for any non-null array.
			if (bytes != null && bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
			return bytes != null;
		}
		/// <summary>
		/// Gives back the bytes last loaded, or an empty array, rather than encoding the pixels as
		/// Unity does.
		/// </summary>
		public byte[] EncodeToPNG() => data ?? new byte[0];
		public void Apply() { }
		/// <summary>
		/// The pixel is dropped and GetPixel always returns clear, whereas a Unity texture keeps
		/// the pixels set.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { }
		public Color GetPixel(int x, int y) => Color.clear;
	}

	public class RenderTexture : Texture { }

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public Vector2 pivot { get; internal set; }
		public float pixelsPerUnit { get; internal set; } = 100f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
			=> new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
			=> Create(texture, rect, pivot, pixelsPerUnit);
	}
	public enum SpriteMeshType { FullRect, Tight }

	public class AudioClip : Object
	{
		public float length = 1f;
		public int samples => (int)(length * frequency);
		public int frequency = 44100;
		public int channels = 2;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { color = source.color; shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
		/// <summary>
		/// Only "_Color" is stored, and GetColor returns that colour whatever property is asked
		/// for; Unity keeps a value per property.
		/// </summary>
		public void SetColor(string property, Color value) { if (property == "_Color") color = value; }
		public Color GetColor(string property) => color;
		public void SetFloat(string property, float value) { }
	}

	public class Font : Object { }
	public class Mesh : Object { }
	public class PhysicsMaterial2D : Object { public float bounciness, friction; }

	public class TextAsset : Object
	{
		readonly string contents;
		readonly byte[] raw;
		public TextAsset() : this("") { }
		public TextAsset(string text) { contents = text; raw = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] data) { raw = data; contents = System.Text.Encoding.UTF8.GetString(data); }
		public string text => contents;
		public byte[] bytes => raw;
	}

	public class AnimationClip : Object { public float length = 1f; public bool legacy; }
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
	public class AnimatorOverrideController : RuntimeAnimatorController { }

	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float elapsed, clipLength;
		public float normalizedTime => clipLength > 0 ? elapsed / clipLength : 1f;
		public float length => clipLength;
		public int fullPathHash => hash;
		public int shortNameHash => hash;
		public int nameHash => hash;
		public bool loop => false;
		public bool IsName(string name) => Animator.StringToHash(name) == hash;
		public bool IsTag(string tag) => false;
	}

	/// <summary>
	/// Keeps the parameters the code sets and a current state named after the last trigger (or "bool=True"); plays no
	/// clips, but puts named children where the state's animation ends, and shows or hides the objects it ends with
	/// shown or hidden, when the animator's data holds that pose.
	/// </summary>
	public class Animator : Behaviour
	{
		public const float StateLength = 0.5f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>The triggers set, in order (what the animations would have been).</summary>
		public readonly List<string> triggers = new List<string>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public AnimatorUpdateMode updateMode;
		/// <summary>The pose each state's animation ends in: per state, the local positions of named children.</summary>
		public Dictionary<string, Dictionary<string, Vector3>> poses;
		/// <summary>The objects each state's animation ends with shown or hidden, by name ("" the animator's own).</summary>
		public Dictionary<string, Dictionary<string, bool>> shown;
		string state = "Entry";
		float stateStart;

		/// <summary>
		/// Uses string.GetHashCode, not Unity's hash, so a hash saved from Unity will not match.
		/// </summary>
		public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();
		void Enter(string name)
		{
			state = name;
			stateStart = Time.time;
			if (poses != null && poses.TryGetValue(name, out var pose))
				foreach (var child in pose) transform.Find(child.Key).localPosition = child.Value;
			if (shown != null && shown.TryGetValue(name, out var objects))
				foreach (var o in objects) (o.Key == "" ? transform : transform.Find(o.Key)).gameObject.SetActive(o.Value);
		}

		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); Enter(name); }
		public void SetTrigger(int id) => SetTrigger(id.ToString());
		public void ResetTrigger(string name) => parameters.Remove(name);
		public void SetBool(string name, bool value) { if (!parameters.TryGetValue(name, out var v) || !Equals(v, value)) Enter(name + "=" + value); parameters[name] = value; }
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public void SetInteger(string name, int value) { parameters[name] = value; Enter(name + "=" + value); }
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(stateName);
		public void Play(int stateHash, int layer = -1, float normalizedTime = 0f) => Enter(stateHash.ToString());
		public void CrossFade(string stateName, float duration) => Enter(stateName);
		public void Rebind() { parameters.Clear(); Enter("Entry"); }
		/// <summary>
		/// Does nothing; states change only through the setters and Play, with no transitions.
		/// </summary>
		public void Update(float deltaTime) { }
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
			=> new AnimatorStateInfo { hash = StringToHash(state), elapsed = (Time.time - stateStart) * speed, clipLength = StateLength };
		public string currentState => state;
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		/// <summary>
		/// Play always reports true and isPlaying is always false; no clip runs.
		/// </summary>
		public bool Play() => true;
		public bool Play(string name) => true;
		public bool isPlaying => false;
	}

	/// <summary>Keeps what it was told to play; a clip plays for its length.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public float time => playing ? Time.unscaledTime - startedAt : 0f;
		/// <summary>Every clip this source played, in order.</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();
		bool playing, paused;
		float startedAt;

		public bool isPlaying => playing && !paused && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);
		public void Play() { if (clip != null) played.Add(clip); playing = true; paused = false; startedAt = Time.unscaledTime; }
		/// <summary>
		/// The delay is ignored and the clip starts at once, unlike Unity.
		/// </summary>
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) => Play();
		public void PlayOneShot(AudioClip c) { if (c != null) played.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
		public void Stop() => playing = false;
		public void Pause() => paused = true;
		public void UnPause() => paused = false;
		/// <summary>
		/// Plays nothing and creates no object, whereas Unity plays the clip from a temporary
		/// object.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>Plays for its duration (or until stopped when it loops); emits nothing.</summary>
	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			internal ParticleSystem system;
			public bool playOnAwake { get => system.playOnAwake; set => system.playOnAwake = value; }
			public float duration { get => system.duration; set => system.duration = value; }
			public bool loop { get => system.loop; set => system.loop = value; }
			public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
		}
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
		}

		public bool playOnAwake = true, loop;
		public float duration = 1f;
		public MinMaxGradient startColor = Color.white;
		internal bool emissionEnabled = true;
		bool playing;
		float startedAt;

		public MainModule main => new MainModule { system = this };
		public EmissionModule emission => new EmissionModule { system = this };
		public bool isPlaying => playing && (loop || Time.time - startedAt < duration);
		public bool isStopped => !isPlaying;
		public bool isEmitting => isPlaying && emissionEnabled;
		public int particleCount => isPlaying ? 1 : 0;
		public void Play() => Play(true);
		public void Play(bool withChildren) { playing = true; startedAt = Time.time; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => playing = false;
		public void Pause(bool withChildren = true) => playing = false;
		public void Clear(bool withChildren = true) { }
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { }
		public void Emit(int count) { }
	}

	namespace Rendering
	{
		public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
		public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public Material sharedMaterial;
		public Rendering.ReflectionProbeUsage reflectionProbeUsage;
		public Rendering.ShadowCastingMode shadowCastingMode;
		public bool receiveShadows;
		public Material material { get => sharedMaterial ?? (sharedMaterial = new Material((Shader)null)); set => sharedMaterial = value; }
		/// <summary>
		/// Returns only the one material, and a set keeps only the first element; Unity handles
		/// every material slot.
		/// </summary>
		public Material[] materials { get => new[] { material }; set => sharedMaterial = value.Length > 0 ? value[0] : null; }
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		/// <summary>
		/// A unit cube at the position, not the drawn extent Unity gives.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.one);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public Vector2 size = Vector2.one;
	}

	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class LineRenderer : Renderer
	{
		public int positionCount;
		public float startWidth, endWidth;
		public Color startColor, endColor;
		readonly Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();
		public void SetPosition(int index, Vector3 p) => points[index] = p;
		public Vector3 GetPosition(int index) => points.TryGetValue(index, out var p) ? p : Vector3.zero;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
		public Font font;
		public TextAnchor anchor;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public RenderMode renderMode;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool overrideSorting;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
		/// <summary>
		/// Always 1, whatever SetAlpha was given.
		/// </summary>
		public float GetAlpha() => 1f;
	}
}
