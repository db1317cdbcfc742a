// Stand-in for Unity's Application, SystemInfo, Screen, QualitySettings, Caching and Handheld: plain values that the start may set.
// Data folders lie under UNITY_DATA_PATH (or a folder in the temp directory); OpenURL records the url; Quit sets a flag the start reads.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Japanese = 22, English = 10, Chinese = 6, Korean = 23, Unknown = 42 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Application
	{
		static string _dataRoot;
		static string DataRoot
		{
			get
			{
				if (_dataRoot == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
					_dataRoot = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin") : env;
				}
				return _dataRoot;
			}
		}
		static string Dir(string name) { string p = Path.Combine(DataRoot, name); Directory.CreateDirectory(p); return p.Replace('\\', '/'); }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
		public static bool isPlaying { get; set; } = true;
		public static bool isFocused { get; set; } = true;
		public static bool runInBackground { get; set; }
		public static string persistentDataPath => Dir("persistent");
		public static string temporaryCachePath => Dir("cache");
		static string _streamingAssetsPath;
		/// <summary>The build's own read-only data (the start points it at the data it ships).</summary>
		public static string streamingAssetsPath { get => _streamingAssetsPath ?? Dir("StreamingAssets"); set => _streamingAssetsPath = value; }
		public static string dataPath => Dir("Data");
		/// <summary>Sets the folder the data paths lie under (instead of UNITY_DATA_PATH).</summary>
		public static void SetDataRoot(string path) { _dataRoot = path; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static string version { get; set; } = "1.0";
		public static string unityVersion => "2017.4.0f1";
		public static string identifier { get; set; } = "com.example.game";
		public static string bundleIdentifier { get => identifier; set => identifier = value; }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static bool genuine { get; set; } = true;
		public static bool genuineCheckAvailable { get; set; } = true;
		public static string absoluteURL => "";
		public static int backgroundLoadingPriorityValue;

		/// <summary>Every url OpenURL was asked to open, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		public static void OpenURL(string url) { lock (OpenedUrls) OpenedUrls.Add(url); }
		/// <summary>Set by Quit(); the start reads it and stops.</summary>
		public static bool QuitRequested { get; set; }
		public static void Quit() { QuitRequested = true; }
		public static void Quit(int exitCode) { QuitRequested = true; }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}
		[Obsolete] public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }
		public static event Action<bool> focusChanged;
		public static event Action quitting;
		/// <summary>Raises Application.quitting (the start calls it when it ends).</summary>
		public static void RaiseQuitting() => quitting?.Invoke();
		public static void RaiseFocusChanged(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "StandIn Device";
		public static string deviceName { get; set; } = "standin";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000001";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
		public static OperatingSystemFamily operatingSystemFamily { get; set; } = OperatingSystemFamily.Linux;
		public static int systemMemorySize { get; set; } = 4096;
		public static string processorType { get; set; } = "ARMv7 VFPv3 NEON";
		public static int processorCount { get; set; } = 8;
		public static int processorFrequency { get; set; } = 2000;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static string graphicsDeviceVendor { get; set; } = "StandIn";
		public static int graphicsDeviceID { get; set; } = 0;
		public static int graphicsDeviceVendorID { get; set; } = 0;
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = Rendering.GraphicsDeviceType.OpenGLES3;
		public static bool graphicsMultiThreaded { get; set; } = true;
		public static int graphicsShaderLevel { get; set; } = 35;
		public static int maxTextureSize { get; set; } = 4096;
		public static int supportedRenderTargetCount { get; set; } = 4;
		public static int supportsStencil { get; set; } = 1;
		public static bool supportsShadows { get; set; } = true;
		public static bool supportsSparseTextures { get; set; } = false;
		public static bool supportsRenderToCubemap { get; set; } = true;
		public static bool supports3DTextures { get; set; } = true;
		public static bool supportsRenderTextures { get; set; } = true;
		public static bool supportsImageEffects { get; set; } = true;
		public static bool supportsInstancing { get; set; } = true;
		public static bool supportsComputeShaders { get; set; } = false;
		public static bool supportsAccelerometer { get; set; } = true;
		public static bool supportsGyroscope { get; set; } = true;
		public static bool supportsLocationService { get; set; } = true;
		public static bool supportsVibration { get; set; } = true;
		public static bool SupportsTextureFormat(TextureFormat format) => true;
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
	}
	public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

	public struct Resolution { public int width, height, refreshRate; }

	public static class Screen
	{
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
		public static float dpi { get; set; } = 326f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static int GetQualityLevel() => _level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { _level = index; }
		static int _level = 0;
		public static string[] names => new[] { "Default" };
	}

	public static class Caching
	{
		public static bool compressionEnabled { get; set; } = true;
		public static bool ready => true;
		public static long spaceOccupied => 0;
		public static bool CleanCache() => true;
		public static bool ClearCache() => true;
	}

	public static class Handheld
	{
		/// <summary>Every movie asked for, in order (nothing is shown).</summary>
		public static readonly List<string> PlayedMovies = new List<string>();
		public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { lock (PlayedMovies) PlayedMovies.Add(path); return true; }
		public static void Vibrate() { }
		public static void SetActivityIndicatorStyle(int style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Vulkan = 21 }
}
