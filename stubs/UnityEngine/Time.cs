// Stand-in for UnityEngine.Time: the clock advances a fixed step each frame, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
		internal static float LevelLoadTime;
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			deltaTime = Step * timeScale;
			time += deltaTime;
			unscaledTime += Step;
			realtimeSinceStartup += Step;
		}
		internal static void Reset()
		{
			timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = LevelLoadTime = 0f; frameCount = 0;
		}
	}
}
