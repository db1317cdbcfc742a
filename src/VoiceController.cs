using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラボイスの管理と再生
/// キャラごとのボイスは、ボイスのアセットバンドル(キャラのcore_voice_name)に入っているCSV
///   「カテゴリ名,サウンド名[,サウンド名...]」（カテゴリ名はeVoiceCategoryの名前）
/// から登録し、PlayVoiceでカテゴリの中から1つを選んで再生する
/// </summary>
public class VoiceController
{
	private const string _tagLog = "VoiceController";

	/// <summary>
	/// ボイスの種類
	/// </summary>
	public enum eVoiceCategory
	{
		Turn = 0,				// ターン開始
		NormalAttack,			// 通常攻撃
		RushAttack,				// ラッシュ攻撃
		RushFinish,				// ラッシュフィニッシュ
		SPAttack,				// 必殺技
		Damage1,				// 被ダメージ1
		Damage2,				// 被ダメージ2
		Damage3,				// 被ダメージ3
		Damage4,				// 被ダメージ4
		Down1,					// 戦闘不能1
		Down2,					// 戦闘不能2
		Rivaival,				// 復活
		Henshin,				// 変身
		Win,					// 勝利
		YuujyouGattaiAttack,	// 友情合体攻撃
		YuujyouGattaiDamage,	// 友情合体被ダメージ
		YuujyouGattaiFinish,	// 友情合体フィニッシュ
		Gacha,					// ガチャ
	}

	/// <summary>
	/// バトルで使う共通SEのアセットバンドル
	/// </summary>
	public static readonly List<string> LoadAssetBundleCommonSE = new List<string>() {
		"se_spn_common",
		"se_ui_bt",
	};

	private static readonly VoiceController _instance = new VoiceController();

	public static VoiceController Instance {
		get { return _instance; }
	}

	private readonly Dictionary<int, Dictionary<eVoiceCategory, List<string>>> _voiceData = new Dictionary<int, Dictionary<eVoiceCategory, List<string>>>();
	private readonly List<string> _voiceAB = new List<string>();
	private readonly System.Random _random = new System.Random();

	/// <summary>
	/// 全キャラのボイス登録を消す
	/// </summary>
	public void ClearVoiceData()
	{
		_voiceData.Clear();
	}

	/// <summary>
	/// キャラのボイス登録を初期化する
	/// </summary>
	public void InitVoiceData(int charId)
	{
		_voiceData[charId] = new Dictionary<eVoiceCategory, List<string>>();
	}

	/// <summary>
	/// ロード済みのボイスのアセットバンドルからキャラのボイスを登録する
	/// </summary>
	public void SetVoiceData(int charId, string abName)
	{
		if (!_voiceData.ContainsKey(charId)) {
			InitVoiceData(charId);
		}
		if (!_voiceAB.Contains(abName)) {
			_voiceAB.Add(abName);
		}
		Dictionary<string, UnityEngine.Object> dic = LanritecAssetBundleLoader.GetAssetDic(abName, false);
		if (dic == null) {
			LanritecDebug.LogErrorContinue("ボイスが未ロード: " + abName, _tagLog);
			return;
		}
		Dictionary<eVoiceCategory, List<string>> data = _voiceData[charId];
		foreach (UnityEngine.Object asset in dic.Values) {
			TextAsset csv = asset as TextAsset;
			if (csv == null) {
				continue;
			}
			foreach (string line in LanritecUtilSmallThings.StrSplitLine(csv.text)) {
				string[] words = LanritecUtilSmallThings.StrDelCommentSplit(line);
				eVoiceCategory category;
				if (words.Length < 2 || !LanritecUtilSmallThings.Str2enum(words[0], out category, false)) {
					continue;
				}
				if (!data.ContainsKey(category)) {
					data[category] = new List<string>();
				}
				for (int i = 1; i < words.Length; i++) {
					data[category].Add(words[i]);
				}
			}
		}
	}

	/// <summary>
	/// 登録したボイスのサウンドを解放する
	/// </summary>
	public void UnloadVoiceData()
	{
		foreach (string abName in _voiceAB) {
			SoundUtil.SoundUnload(abName, InterfaceABCache.eGroup.CharSeVo);
		}
		_voiceAB.Clear();
		_voiceData.Clear();
	}

	/// <summary>
	/// キャラのボイスを再生する（カテゴリに複数あればランダム）
	/// </summary>
	public void PlayVoice(int charId, eVoiceCategory category)
	{
		Dictionary<eVoiceCategory, List<string>> data;
		List<string> list;
		if (!_voiceData.TryGetValue(charId, out data) || !data.TryGetValue(category, out list) || list.Count == 0) {
			LanritecDebug.Log("ボイス未登録 [" + charId + ":" + category + "]", _tagLog);
			return;
		}
		string sndName = list[_random.Next(list.Count)];
		LanritecSndChannel.Instance.PlaySE(sndName, LanritecSndGroup.eSubGroup.Non);
	}
}
