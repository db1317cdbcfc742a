using UnityEngine;

/// <summary>
/// アプリ固有データの初期化（LanritecAppDataから起動時に呼ばれる）
/// 端末に保存しているユーザー設定を読み込む
/// </summary>
public class InterfaceAppData : MonoBehaviour
{
	private bool _initialized = false;

	public bool IsInitialized {
		get { return _initialized; }
	}

	public void Initialize()
	{
		// 端末固有ID（APIのlidで使う）が無ければここで作成して保存しておく
		string guid = LanritecApi.Guid;
		LanritecDebug.Log("アプリデータ初期化 guid=" + guid, GetType().Name);
		// ゲームデータの保持クラス（各コンストラクタで自身を Data / Instance に登録する）
		new DataUserInfo();
		new DataCommon();
		new DataQuest();
		new DataOnline();
		new DataStore();
		new DataGacha();
		new DataMission();
		new DataCampaign();
		new DataEvent();
		new DataStudent();
		new DataSpeech();
		_initialized = true;
	}
}
