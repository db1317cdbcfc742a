using System.Collections.Generic;

/// <summary>
/// アセットバンドル管理
/// ダウンロードリスト(resource/get_download_contents の type 2)で受け取ったアセットバンドルの情報を持ち、
/// ダウンロードの初期化状態(IsInited)を管理する
/// </summary>
public static class LanritecAssetBundleManager
{
	private const string _tagLog = "LanritecAssetBundleManager";

	/// <summary>
	/// 初期化状態
	/// </summary>
	public enum eInitState
	{
		NotYet = 0,		// 未初期化
		Initializing,	// ダウンロード中
		Done,			// 完了
		Error,			// エラー
	}

	private static eInitState _isInited = eInitState.NotYet;
	private static Dictionary<string, LanritecDlRes.ABDlList> _abList = new Dictionary<string, LanritecDlRes.ABDlList>();

	/// <summary>
	/// 開始したアセットバンドル読み込みの数（バトルの読み込み進行）
	/// </summary>
	public static int LoadAssetBundleCount { get; set; }

	public static eInitState IsInited {
		get { return _isInited; }
		set { _isInited = value; }
	}

	/// <summary>
	/// 起動時(再起動時)の初期化：アセットバンドル情報を破棄して未初期化に戻す
	/// </summary>
	public static void BootResetInitialize()
	{
		_abList.Clear();
		_isInited = eInitState.NotYet;
		LoadAssetBundleCount = 0;
		LanritecAssetBundleLoader.ReleaseAll();
		LanritecDebug.Log("アセットバンドル管理を初期化", _tagLog);
	}

	/// <summary>
	/// アセットバンドルの情報を登録する（同名は上書き）
	/// </summary>
	public static void AddAssetBundle(LanritecDlRes.ABDlList ab)
	{
		_abList[ab.name] = ab;
	}

	/// <summary>
	/// アセットバンドルの情報を取得する（無ければnull）
	/// </summary>
	public static LanritecDlRes.ABDlList GetAssetBundleInfo(string abName)
	{
		LanritecDlRes.ABDlList ab;
		if (_abList.TryGetValue(abName, out ab)) {
			return ab;
		}
		return null;
	}
}
