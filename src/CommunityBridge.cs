using System;
using UnityEngine;

/// <summary>
/// Class for bridge to Lobi-community of app-browser
/// </summary>
public class CommunityBridge
{
#if UNITY_ANDROID
	private static void OpenOfficialCommunity_android()
	{
		using (AndroidJavaClass jclassUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject jobjActivity = jclassUnity.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject jobjPackageManager = jobjActivity.Call<AndroidJavaObject> ("getPackageManager"))
		{
			AndroidJavaObject jobjLobi = null;
			try {
				jobjLobi = jobjPackageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage", "com.kayac.nakamap");
			} catch (Exception) {
			}

			if (jobjLobi == null) {
				// 未インストールならブラウザを起動
				Application.OpenURL("https://web.lobi.co/special/community-lp/kimihero");
			} else {
				// インストール済みならアプリ起動
				jobjLobi.Dispose();

				using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
				using (AndroidJavaClass uriclass = new AndroidJavaClass("android.net.Uri"))
				{
					intent.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
					intent.Call<AndroidJavaObject>("setData", uriclass.CallStatic<AndroidJavaObject>("parse", "lobi://game_community?gameId=kimihero"));
					jobjActivity.Call("startActivity", intent);
				}
			}
		}
	}

#endif

	/// <summary>
	/// Handler method called by unity-side
	/// </summary>
	public static void officialCommunityHandler()
	{
#if UNITY_ANDROID
		OpenOfficialCommunity_android();
#endif
	}
}
