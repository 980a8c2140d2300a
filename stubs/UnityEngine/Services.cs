// Stand-in for the Unity player's services: Time (one fixed clock), Debug (to standard output), Application
// (data folder from LANNODEX_DATA), PlayerPrefs (persisted there), Screen, Input (fed by the start),
// Camera (orthographic screen <-> world), SystemInfo and Handheld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// realtimeSinceStartup follows the stepped clock that Advance moves, not wall-clock time
		/// as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float fixedDeltaTime { get; set; } = UnityPlayer.FrameStep;
		/// <summary>
		/// fixedTime is simply time here, whereas Unity gives the time at which the latest fixed
		/// step began.
		/// </summary>
		public static float fixedTime => time;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// No smoothing is done, unlike Unity; this always equals deltaTime.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		internal static float levelLoadTime;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Where the log goes (standard output unless the start or a test points it elsewhere).</summary>
		public static TextWriter output = Console.Out;
		public static bool isDebugBuild => true;
		public static event Action<string, LogType> logged;

		static void Write(string prefix, object message, LogType type)
		{
			string text = prefix + message;
			output.WriteLine(text);
			logged?.Invoke(message?.ToString(), type);
		}
		public static void Log(object message) => Write("", message, LogType.Log);
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogError(object message) => Write("Error: ", message, LogType.Error);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception: ", exception, LogType.Exception);
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
		public static void Break() { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Application
	{
		/// <summary>The data folder: LANNODEX_DATA, else ./data in the working directory.</summary>
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("LANNODEX_DATA");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string temporaryCachePath { get { var d = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(d); return d; } }
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string version => "1.0.0";
		public static string unityVersion => "5.6.0f3";
		public static string identifier => "com.quamevio.lannodex";
		public static string productName => "Lannodex";
		public static string companyName => "QuameVio";
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = 30;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The addresses the game asked the system to open (a browser, the mail app, a store page).</summary>
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested { get; private set; }
		/// <summary>
		/// OpenURL only records and logs the address, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Quit does not end the process, unlike Unity; it sets quitRequested and sends
		/// OnApplicationQuit.
		/// </summary>
		public static void Quit() { quitRequested = true; UnityPlayer.SendApplicationMessage("OnApplicationQuit", null); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				}
				return values;
			}
		}
		/// <summary>
		/// Every set, delete and clear writes the whole file at once, whereas Unity writes on Save
		/// or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToSingle(v) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
	}

	public struct Resolution { public int width, height, refreshRate; }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static float dpi => 320;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		/// <summary>
		/// The fullscreen argument is ignored, where Unity applies it along with the size.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Period, Slash, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Underscore = 95, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Input as the start feeds it: one mouse (the touch screen's finger) and the keyboard.</summary>
	public static class Input
	{
		static Vector3 position;
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();

		public static bool mousePresent => true;
		public static Vector3 mousePosition => position;
		public static bool touchSupported => false;
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
		public static Touch[] touches => new Touch[0];
		public static bool GetMouseButton(int b) => held[b];
		public static bool GetMouseButtonDown(int b) => down[b];
		public static bool GetMouseButtonUp(int b) => up[b];
		public static bool GetKey(KeyCode k) => keysHeld.Contains(k);
		public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
		public static bool GetKeyUp(KeyCode k) => keysUp.Contains(k);
		/// <summary>
		/// Key names are parsed as KeyCode enum names, ignoring case; an unknown name becomes
		/// KeyCode.None and gives false, where Unity throws an ArgumentException.
		/// </summary>
		public static bool GetKey(string k) => GetKey(ParseKey(k));
		public static bool GetKeyDown(string k) => GetKeyDown(ParseKey(k));
		public static bool anyKey => keysHeld.Count > 0 || held.Any(h => h);
		public static bool anyKeyDown => keysDown.Count > 0 || down.Any(d => d);
		/// <summary>The characters typed this frame (a key's own character; '\b' backspace, '\n' return).</summary>
		public static string inputString => typed.ToString();
		static readonly System.Text.StringBuilder typed = new System.Text.StringBuilder();
		/// <summary>
		/// GetAxis always gives 0 and GetButtonDown always gives false, whatever the input; Unity
		/// reads the configured axes and buttons.
		/// </summary>
		public static float GetAxis(string axis) => 0f;
		public static bool GetButtonDown(string button) => false;
		static KeyCode ParseKey(string k) => Enum.TryParse(k, true, out KeyCode c) ? c : KeyCode.None;

		/// <summary>Moves the pointer (screen pixels) and presses or lifts the button, as of the next frame.</summary>
		public static void FeedMouse(Vector2 screenPosition, bool? pressed, int button = 0)
		{
			position = new Vector3(screenPosition.x, screenPosition.y, 0);
			if (pressed == true && !held[button]) { held[button] = true; down[button] = true; }
			if (pressed == false && held[button]) { held[button] = false; up[button] = true; }
		}

		/// <summary>Holds a key down for one frame.</summary>
		public static void FeedKey(KeyCode key)
		{
			keysHeld.Add(key); keysDown.Add(key); releaseNext.Add(key);
			if (key == KeyCode.Backspace || key == KeyCode.Return || (int)key >= 32 && (int)key < 127) typed.Append(key == KeyCode.Return ? '\n' : (char)key);
		}

		internal static void BeginFrame() { }

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) down[i] = up[i] = false;
			keysDown.Clear(); keysUp.Clear(); typed.Clear();
			foreach (var k in releaseNext) { keysHeld.Remove(k); keysUp.Add(k); }
			releaseNext.Clear();
		}

		internal static void EndKeyUps() => keysUp.Clear();
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) => origin + direction * d;
	}

	/// <summary>An orthographic camera looking down +z: maps screen pixels to world units and back.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		float? fixedAspect;

		public static Camera main => UnityPlayer.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.CompareTag("MainCamera")).OrderByDescending(c => c.depth).FirstOrDefault();
		public static Camera[] allCameras => UnityPlayer.FindObjects(typeof(Camera)).Cast<Camera>().ToArray();
		public static int allCamerasCount => allCameras.Length;

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float aspect { get => fixedAspect ?? pixelRect.width / pixelRect.height; set => fixedAspect = value; }
		public void ResetAspect() => fixedAspect = null;

		/// <summary>
		/// Every camera is treated as orthographic, unrotated and looking down +z; rotation, the
		/// orthographic flag and fieldOfView are ignored, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var r = pixelRect;
			float unitsPerPixel = 2f * orthographicSize / r.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - r.x - r.width / 2f) * unitsPerPixel * (aspect / (r.width / r.height)),
				c.y + (p.y - r.y - r.height / 2f) * unitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var r = pixelRect;
			float unitsPerPixel = 2f * orthographicSize / r.height;
			var c = transform.position;
			return new Vector3(r.x + r.width / 2f + (w.x - c.x) / (unitsPerPixel * (aspect / (r.width / r.height))),
				r.y + r.height / 2f + (w.y - c.y) / unitsPerPixel, w.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(pixelRect.x + v.x * pixelRect.width, pixelRect.y + v.y * pixelRect.height, v.z));
		public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3((s.x - pixelRect.x) / pixelRect.width, (s.y - pixelRect.y) / pixelRect.height, s.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / pixelRect.width, (s.y - pixelRect.y) / pixelRect.height, s.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(pixelRect.x + v.x * pixelRect.width, pixelRect.y + v.y * pixelRect.height, v.z);
		/// <summary>
		/// The ray always points along Vector3.forward, ignoring the camera's rotation.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
		/// <summary>
		/// Render draws nothing here.
		/// </summary>
		public void Render() { }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("LANNODEX_DEVICE_ID") ?? "device-" + Environment.MachineName.ToLowerInvariant();
		public static string deviceModel => "Stand-in device";
		public static string deviceName => "Stand-in";
		public static string operatingSystem => "Android OS 9 / API-28";
		public static int systemMemorySize => 4096;
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
		/// <summary>
		/// Vibrate does nothing, where Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { }
	}
}
