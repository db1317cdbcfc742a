using UnityEngine;
using System;

/// <summary>
/// バトル演出用のサウンド再生
/// ステージ（ウェーブ）に設定されたBGMを鳴らす
/// </summary>
public class BattleFuncEffectSE : MonoBehaviour
{
	private static BattleFuncEffectSE _instance;

	public static BattleFuncEffectSE Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<BattleFuncEffectSE>();
				if (_instance == null) {
					_instance = new GameObject("BattleFuncEffectSE").AddComponent<BattleFuncEffectSE>();
				}
			}
			return _instance;
		}
	}

	private const string _tagLog = "BattleFuncEffectSE";

	void OnDestroy()
	{
		if (_instance == this) {
			_instance = null;
		}
	}

	/// <summary>
	/// ステージBGMを再生する
	/// </summary>
	/// <param name="bgmNo">0:StageBGM 1:StageBGM2（未設定ならStageBGM）</param>
	/// <param name="waveNo">ウェーブ番号（負なら現在のウェーブ）</param>
	public void SoundPlayBGM(int bgmNo, int waveNo = -1)
	{
		GameObject bmObj = GameObject.FindWithTag("BattleManager");
		BattleManager b_Mgr = (bmObj != null) ? bmObj.GetComponent<BattleManager>() : null;
		if (b_Mgr == null) {
			LanritecDebug.LogError("BattleManager取得失敗", _tagLog);
			return;
		}

		DataBattle.BattleData data = b_Mgr.GetBattleData();
		if (data == null || data.AllBattleData == null || data.AllBattleData.Count == 0) {
			LanritecDebug.LogError("ウェーブデータがない", _tagLog);
			return;
		}

		int wave = (waveNo < 0) ? b_Mgr.NowWave : waveNo;
		wave = Mathf.Clamp(wave, 0, data.AllBattleData.Count - 1);

		string bgmName = data.AllBattleData[wave].StageBGM;
		if (bgmNo == 1 && !string.IsNullOrEmpty(data.AllBattleData[wave].StageBGM2)) {
			bgmName = data.AllBattleData[wave].StageBGM2;
		}

		if (string.IsNullOrEmpty(bgmName) || !Enum.IsDefined(typeof(LanritecSndEnum.eName), bgmName)) {
			LanritecDebug.LogError("BGM名が不正:" + bgmName, _tagLog);
			return;
		}

		LanritecSndChannel.Instance.PlayBGM(
			(LanritecSndEnum.eName)Enum.Parse(typeof(LanritecSndEnum.eName), bgmName),
			LanritecSndChannel.eSwicthBgm.Fade,
			LanritecSndGroup.eSubGroup.Non,
			0.0f);
	}
}
