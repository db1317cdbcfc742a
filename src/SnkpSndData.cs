/*
 * Singleton sound store. AudioClipList runs parallel to SoundInfoData.param: slot i holds the clip
 * for param[i], and LanritecSndEnum.eName values are cast straight to that index. SoundInfoData is
 * either assigned in the inspector and used in Start, or loaded by CrGetScriptableObject from an
 * asset bundle. Either path sizes the array and calls LoadAll for the sounds that load at startup.
 * String lookups go through GetSndInfoIndex, which caches name-to-index results. Release methods
 * only null array slots.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// サウンドデータ管理クラス
/// </summary>
public class SnkpSndData : LanritecSingletonMonoBehaviour
{
	/// <summary>
	/// The order of its param list fixes the index of every clip in AudioClipList.
	/// </summary>
	public	LanritecSndInfo		SoundInfoData;				///< サウンドのパラメーター
	private	string			_tagLog;

	/// <summary>
	/// Misses are cached as -1 too, and no shown code clears this cache, so results persist even if
	/// SoundInfoData is replaced.
	/// </summary>
	private	Dictionary<string, int>		_sndIndexDic = new Dictionary<string, int>();	///< サウンド名から対応するIndex値を参照するバッファ（毎回参照しないように生成する）

	/// <summary>
	/// Set in Awake to the first instance.
	/// </summary>
	public	static	SnkpSndData		Instance;
	/// <summary>
	/// Null until Start or CrGetScriptableObject sizes it to param.Count. The index-based methods
	/// assume it exists.
	/// </summary>
	[NonSerialized] public	AudioClip[]	AudioClipList;						///< サウンドリソース列

	//------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// A second instance destroys its own GameObject and keeps the first.
		if (Instance != null) {
			LanritecDebug.LogError("シングルトン二重起動", "?");
			Destroy(gameObject);
			return;
		}
		Instance = this;
		_tagLog = GetType().Name;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		if (SoundInfoData == null) {
			LanritecDebug.LogError("SoundInfoDataが設定されていない", "?");			
		} else {
			// When SoundInfoData is null, AudioClipList stays null and FinishInitialize still
			// runs.
			AudioClipList = new AudioClip[SoundInfoData.param.Count];

			// 常時ロードされるサウンドデータのみロード
			Instance.LoadAll();
		}

		FinishInitialize();
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public	IEnumerator CrGetScriptableObject()
	{
		// Waits for the bundle to load before reading its asset dictionary.
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle("SndScriptableObj", InterfaceABCache.eGroup.Temp, 0));
		Dictionary<string, UnityEngine.Object> dic = LanritecAssetBundleLoader.GetAssetDic("SndScriptableObj", true);
		if( dic == null || !dic.ContainsKey("RTA_SnkpSndInfo.asset") ){
			LanritecDebug.LogErrorContinue("SoundInfoDataが設定されていない", "?");
		}else{
			SoundInfoData = (LanritecSndInfo)dic["RTA_SnkpSndInfo.asset"];
			// Builds a new array, which drops any clips loaded earlier.
			AudioClipList = new AudioClip[SoundInfoData.param.Count];

			// 常時ロードされるサウンドデータのみロード
			Instance.LoadAll();
		}
		// The Temp group is released whether or not the asset was found.
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Temp);
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 対象サウンドデータのIndex値を取得する
	/// @param	Enumリストを使用せずに、サウンドを読み込んでみたるｽｺｺ
	/// </summary>
	public int GetSndInfoIndex(string sndName)
	{
		int ret = -1;

		if (_sndIndexDic.ContainsKey(sndName)) { return _sndIndexDic[sndName]; }

		// Matches on the source file name without extension; for example, SrcName "Se/Click.wav"
		// matches "Click". The first match wins, and the result is -1 when nothing matches.
		ret = SoundInfoData.param.FindIndex(x => Path.GetFileNameWithoutExtension(x.SrcName) == sndName);

		// Safe from a duplicate key because cached names returned above.
		_sndIndexDic.Add(sndName, ret);				// ローカルバッファを作成する（引数の少ないほうを高速に設定する）
		
		return ret;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// すべてのサウンドに対して、常時ロードが設定されていればロードする
	/// </summary>
	public	void LoadAll()
	{
		for (int i = 0; i < SoundInfoData.param.Count; i++)
		{
			// Entries whose subgroup is out of range are skipped before indexing SubGroupList.
			if( !LanritecSndGroup.CheckRangeSubGroup(SoundInfoData.param[i].SubGroup) ) continue;
			
			LanritecSndGroup.SubGroup subGrpInfo = LanritecSndGroup.SubGroupList[(int)SoundInfoData.param[i].SubGroup];
			// Only entries whose subgroup has EveryLoadFlag false and that have a non-empty
			// SrcName are loaded here.
			if (subGrpInfo.EveryLoadFlag == false
				&& !string.IsNullOrEmpty(SoundInfoData.param[i].SrcName)
			) {
				AudioClipList[i] = Resources.Load<AudioClip>(SoundInfoData.param[i].SrcName);
				// Unity's object comparison makes this true when the load returned no clip.
				if (AudioClipList[i] == false)
				{
					LanritecDebug.LogErrorContinue("リソースロード:失敗 [" + SoundInfoData.param[i].Name + "]", _tagLog);
				}
			}
		}
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// すべてのサウンドデータを破棄する
	/// </summary>
	public	void ReleaseAll()
	{
		// リソース破棄
		for (int i = 0; i < AudioClipList.Length; i++)
		{
			if (AudioClipList[i] == null) continue;
			
			AudioClipList[i] = null;			
		}		
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したサブグループのリソースを破棄する
	/// </summary>
	/// <param name="subGrp">サブグループ名</param>
	public	void ReleaseSubGrp(LanritecSndGroup.eSubGroup subGrp)
	{
		if (!LanritecSndGroup.CheckRangeSubGroup(subGrp)) {
			LanritecDebug.LogErrorContinue("リソース破棄:サブグループ名が不正[" + subGrp + "]", _tagLog);
			return;
		}
		
		// リソース破棄
		for (int i = 0; i < AudioClipList.Length; i++)
		{
			if (AudioClipList[i] == null) continue;

			// Slots outside the requested subgroup are kept.
			if (SoundInfoData.param[i].SubGroup != subGrp) continue;
			
			AudioClipList[i] = null;			
		}		
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したアセットバンドルのリソースを破棄する
	/// </summary>
	/// <param name="abName">AssetBundle名</param>
	public	void ReleaseAssetBundle(string abName)
	{
		// リソース破棄
		for (int i = 0; i < AudioClipList.Length; i++)
		{
			if (AudioClipList[i] == null) continue;
			// Slots from other asset bundles are kept.
			if (SoundInfoData.param[i].AssetBundleName != abName) continue;
			
			AudioClipList[i] = null;			
		}
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したサウンドリソースを破棄する
	/// </summary>
	/// <param name="name">Sound名</param>
	public	void Release(LanritecSndEnum.eName name)
	{
		// The enum value is used as the index with no check, so a value past the array length
		// throws.
		AudioClipList[(int)name] = null;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したサウンドリソースを破棄する
	/// </summary>
	/// <param name="name">Sound名</param>
	public	void Release(string name)
	{
		// Unknown names give -1, and the failure is only logged.
		int idx = GetSndInfoIndex(name);
		if (idx >= 0) {
			AudioClipList[idx] = null;
		} else {
			LanritecDebug.LogErrorContinue("サウンド破棄失敗:" + name, _tagLog);
		}
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したサウンドリソースがロードされているかどうか
	/// </summary>
	/// <param name="name">Sound名</param>
	public	bool IsLoaded(LanritecSndEnum.eName name)
	{
		// True only when the slot holds a clip.
		if (AudioClipList[(int)name] != null)	return true;
		return	false;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// 指定したサウンドリソースがロードされているかどうか
	/// </summary>
	/// <param name="name">Sound名</param>
	public	bool IsLoaded(string name)
	{
		int idx = GetSndInfoIndex(name);
		if (idx >= 0) {
			if (AudioClipList[idx] != null)	return true;
			else							return false;
		}
		
		// Unknown names log and report not loaded.
		LanritecDebug.LogErrorContinue("ロード判定失敗: " + name, _tagLog);
		return	false;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// ResourcesのAssetsからサウンドデータをロードする
	/// </summary>
	/// <param name="name">サウンド名</param>
	public	void		LoadFromResources(LanritecSndEnum.eName name)
	{
		if (IsLoaded(name) == false)
		{
			// Loads only into an empty slot, so a clip already loaded is not reloaded.
			AudioClipList[(int)name] = Resources.Load<AudioClip>(SoundInfoData.param[(int)name].SrcName);			
		}
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// ResourcesのAssetsからサウンドデータをロードする
	/// </summary>
	/// <param name="name">サウンド名</param>
	public	void		LoadFromResources(string name)
	{
		// Unknown names are logged and nothing is loaded.
		int idx = GetSndInfoIndex(name);
		if (idx >= 0) {
			if (AudioClipList[idx] == null) {
				AudioClipList[idx] = Resources.Load<AudioClip>(SoundInfoData.param[idx].SrcName);
			}
			return;
		}
		LanritecDebug.LogErrorContinue("サウンドロード失敗: " + name, _tagLog);
	}
}
