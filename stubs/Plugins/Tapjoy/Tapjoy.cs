// Stand-in for the Tapjoy ad SDK (namespace Tapjoy): calls are accepted and do nothing; the SDK never connects and
// no placement ever has content. The game only imports the namespace (BackgroundLoading.cs); TapjoyMgr is the game's own.
namespace Tapjoy
{
	public static class Tapjoy
	{
		public static bool IsConnected { get { return false; } }
		public static void Connect() { }
		public static void Connect(string sdkKey) { }
	}

	public class TJPlacement
	{
		public string placementName { get; private set; }
		TJPlacement(string name) { placementName = name; }
		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }
		public void RequestContent() { }
		public void ShowContent() { }
		public bool IsContentReady() { return false; }
		public bool IsContentAvailable() { return false; }
	}
}
