using UnityEngine;

/// <summary>
/// ファイル入出力の基底（保存先の用途と、その実パスの一覧）
/// 実際の読み書きはLanritecStorage
/// </summary>
public abstract class InterfaceFileIO
{
	/// <summary>
	/// ストレージの用途
	/// </summary>
	public enum eUse
	{
		StreamAsset		= 0,	// StreamingAssets（読み込みのみ）
		BaseDownload	= 1,	// ダウンロードしたリソース
		BaseScreenshot	= 2,	// スクリーンショット
		BaseTemp		= 3,	// 一時ファイル
	}

	protected static bool		_initialize = false;
	protected static string[]	_pathList;

	/// <summary>
	/// 用途ごとの実パスを作る（eUseの順）
	/// </summary>
	protected static void InitPathList()
	{
		_pathList = new string[] {
			Application.streamingAssetsPath,
			Application.persistentDataPath + "/Download",
			Application.persistentDataPath + "/Screenshot",
			Application.temporaryCachePath + "/Temp",
		};
		_initialize = true;
	}
}
