/*
 * Runs scripted story scenes on an NGUI canvas through a single component instance, reachable from
 * the static Instance field that Awake sets. The instance loads a story's text script from an
 * asset bundle, loads every bundle the script names, and then plays the script command by command.
 * The usual order is CreateStory to instantiate the prefab, then CrLoadStoryData to load and scan
 * the script with modeLoad true, then CrStartStory to run the same script with modeLoad false,
 * then DestroyStory. OnDestroy stops the sound groups and releases all story bundle groups.
 * CrAnalyzeCommand is a line-based interpreter whose running commands wait in coroutines on flags
 * set by the UI callbacks and static methods, such as _onMessageRelease, _pushSkip, _flagTrigger
 * and _finishStatus.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// ストーリー部品
/// </summary>
public class StoryBase : MonoBehaviour
{
	#region field
	/// <summary>
	/// Fixed bundle name shared by CrLoadAssetBundleIcon and SetIcon. SetIcon takes its UIAtlas
	/// from the first GameObject found in this bundle.
	/// </summary>
	private const string _iconABName = "StoryIcon";		// アイコン用アセットバンドル名(新方式では固定値)

	private const string _tagLog = "StoryBase";
	/// <summary>
	/// Sizes _charData and the TALK flag array, so character ids 0 to 3 are the valid ones. TALK
	/// rejects any id outside that range.
	/// </summary>
	private const int _maxCharacter = 4;				// 管理キャラクター最大数
	/// <summary>
	/// Added to every character texture depth. MakeCharTexture and ChangeDepth use depth*2 for the
	/// body and depth*2+1 for the face, so script depth 1 gives 3190002 and 3190003. ChangeFace
	/// subtracts this value back out to recover the script-level depth.
	/// </summary>
	private const int _charBaseDepth = 3190000;			// キャラクター表示デプスの補正値(ボタン以下の設定なら可変でも良いがノータッチならストーリーのみ)
	/// <summary>
	/// Read by NAME and TEXT. When true, the second token is a localization id; otherwise it is the
	/// literal string. GetStoryScript sets it to false.
	/// </summary>
	private bool _useLocalizeText;                      // ローカライズテキストを使用するか
	/// <summary>
	/// Checked by CrLoadAssetBundleIcon to skip loading the icon bundle again.
	/// </summary>
	private bool _isLoadIcon;							// アイコンをロードした(ロードしないとDestroyできないので)
	/// <summary>
	/// Names passed to CrLoadAssetBundleSeVo, kept without duplicates so that OnDestroy unloads
	/// each sound bundle exactly once.
	/// </summary>
	private List<string> _seVoABNameList;               // SEやVOでロードしたAssetBundle名

	/// <summary>
	/// Static so that FinishStatus can still be read after the story component is destroyed.
	/// CrStartStory resets it to Normal, and the Close and Mission button handlers change it.
	/// </summary>
	private static eFinishStatus		_finishStatus;	// ストーリーの終了状態
	#endregion

	#region constructor
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StoryBase()
	{
		// One slot per character id. A slot stays null until CHARIN fills it, and DestroyCharData
		// sets it back to null.
		_charData					= new CharData[_maxCharacter];
		_useLocalizeText			= true;				// デフォルトでローカライズテキストを使用
		_seVoABNameList				= new List<string>();
	}
	#endregion

	#region 内部用static(Instance代替)メソッド
	/// <summary>
	/// スクリプトを取得する
	/// </summary>
	/// <value>The script.</value>
	private static TextAsset GetStoryScript(int storyId)
	{
		TextAsset ta            = null;
		// Looks up the already loaded bundle story_NNNN and takes the asset keyed by the same name
		// plus .txt. CrLoadAssetBundleText must therefore have run for this storyId first;
		// CrLoadStoryData does that.
		Dictionary<string,UnityEngine.Object> dicObj = LanritecAssetBundleLoader.GetAssetDic( GetTextAssetBundleName(storyId) );
		ta						= dicObj[ GetTextAssetBundleName(storyId) + ".txt"] as TextAsset; 

		// Clearing the flag here makes NAME and TEXT commands in the script that follows read
		// their second token as literal text instead of a localization id.
		Instance._useLocalizeText = false;						// ローカライズ文字列テキストを使わない
		return ta;
	}

	/// <summary>
	/// アセットバンドル解放
	/// </summary>
	private static void UnloadAssetBundle()
	{
		// メインプレハブアセットバンドル
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StoryBase );

		// キャラ
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StoryChar );

		// 背景
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StoryBg );

		// アイコン
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StoryIcon );

		// BGM
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StoryBgm );

		// SEVO
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StorySeVo );

	}

	/// <summary>
	/// テキストアセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleText(int storyId)
	{
		// Loads into the StoryBase group so that UnloadAssetBundle releases it with the other
		// story bundles. The coroutine runs on the instance because this method is static.
		yield return Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle( GetTextAssetBundleName(storyId), InterfaceABCache.eGroup.StoryBase) );
	}

	/// <summary>
	/// テキストアセットバンドルロード - アセットバンドル名取得
	/// </summary>
	/// <returns>The name ab story.</returns>
	/// <param name="storyId">Story identifier.</param>
	private static string GetTextAssetBundleName(int storyId)
	{
		// Pads the id to at least four digits: storyId 42 gives story_0042, while 12345 gives
		// story_12345.
		return string.Format ("story_{0:0000}", storyId);
	}

	/// <summary>
	/// キャラアセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleChar(string name)
	{
		// Each character image has its own bundle, released with the StoryChar group.
		// LoadTexture2D later reads the image from that bundle.
		yield return Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle( GetABNameChar(name), InterfaceABCache.eGroup.StoryChar) );
	}

	/// <summary>
	/// キャラアセットバンドルロード - アセットバンドル名取得
	/// </summary>
	/// <returns>The name ab char.</returns>
	/// <param name="name">Name.</param>
	private static string GetABNameChar(string name)
	{
		// Example: the name face01 gives StChar_face01, and LoadTexture2D then looks for
		// face01.png inside it.
		return "StChar_" + name;
	}

	/// <summary>
	/// 背景アセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleBg(string name)
	{
		// Background bundle, released with the StoryBg group. SetBg later reads bgName.png from
		// it.
		yield return Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle( GetABNameBg(name), InterfaceABCache.eGroup.StoryBg) );
	}

	/// <summary>
	/// 背景アセットバンドルロード - アセットバンドル名取得
	/// </summary>
	/// <returns>The name bg.</returns>
	/// <param name="name">Name.</param>
	private static string GetABNameBg(string name)
	{
		// Example: the bgName room gives StoryBg_room.
		return "StoryBg_" + name;
	}

	/// <summary>
	/// アイコンアセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleIcon()
	{
		// 同じストーリー部品は再起動しないという仮定で(開発中だけなら多少は再起動する事もあるかも)

		if (Instance._isLoadIcon) {
			// Skips the load when the flag marks the icon bundle as present. The bundle name is
			// fixed, so one load serves every ICON command.
			yield break;
		}

		yield return Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle (_iconABName, InterfaceABCache.eGroup.StoryIcon));
	}

	/// <summary>
	/// BGMアセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleBgm(string name)
	{
		// The BGM bundle uses the raw script name with no prefix. The BGM command later reads its
		// AudioClips with GetAssetDic under that same name.
		yield return Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle (name, InterfaceABCache.eGroup.StoryBgm));
	}

	/// <summary>
	/// SEのアセットバンドルロード
	/// </summary>
	/// <returns>The load asset bundle.</returns>
	private static IEnumerator CrLoadAssetBundleSeVo(string name)
	{
		// Sound bundles go through SoundUtil instead of the bundle loader. OnDestroy unloads them
		// again through SoundUtil, using the names recorded below.
		yield return SoundUtil.CrSoundDownload (name, InterfaceABCache.eGroup.StorySeVo);

		// 重複は記録しない
		if(Instance._seVoABNameList.FindIndex(d => d == name) < 0) {
			// FindIndex returns -1 when the name is absent. A name loaded twice, such as se_story
			// on every run, is therefore recorded once and unloaded once.
			Instance._seVoABNameList.Add (name);
		}
	}
	#endregion

	#region public static プロパティ
	/// <summary>
	/// ストーリーの終了状態
	/// </summary>
	/// <value>The finish status.</value>
	public static eFinishStatus FinishStatus
	{
		get { return _finishStatus; }
	}
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// 有効化
	/// </summary>
	private void Awake()
	{
		// 自己参照 
		Instance = this;

		// Every story element starts hidden. CrStartScript turns the UI on only when a story
		// actually runs, not during the load pass.
		SetStoryUIEnable(false);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	private void OnDestroy()
	{
		// BGM, SEストップ
		if(_flagStopBgm) {
			// BGM is faded only when a BGM command started music during this story. Music that was
			// playing before the story, with no BGM command, is left alone.
			LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0f, -2, true);
		}
		// The SE and VOICE groups are faded whenever the story component goes away.
		LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.SE, 0f, -2, true);
		LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.VOICE, 0f, -2, true);

		// SEVOの解放
		foreach (string seVoABName in _seVoABNameList) {
			// Unloads each sound bundle recorded by CrLoadAssetBundleSeVo. UnloadAssetBundle then
			// releases the six story bundle groups.
			SoundUtil.SoundUnload (seVoABName, InterfaceABCache.eGroup.StorySeVo);
		}

		// アセットバンドル解放
		UnloadAssetBundle();
	}
	#endregion

	#region プレハブソース
	/// <summary>
	/// Static, so after the first Resources.Load the prefab is reused by every later CreateStory.
	/// </summary>
	static private GameObject _prefStory = null;					// ストーリー部品のプレハブ
	/// <summary>
	/// Root of the instantiated prefab. DestroyStory destroys it, SetUIObjectParent and
	/// GetUIObjectParent move or read its parent, and the UIRootScale on that parent supplies the
	/// screen height used for layout.
	/// </summary>
	private GameObject _objStoryUIRoot;								// ストーリーのUI根本となるオブジェクト
	#endregion

	#region ストーリー起動 & 部品生成
	/// <summary>
	/// ストーリーを起動するためのストーリー部品を生成
	/// </summary>
	/// <param name="objParent">Object parent.</param>
	static public void CreateStory(GameObject objParent = null, bool permitDoubleStart = false)
	{
		// Unity's overloaded null check makes a destroyed Instance compare equal to null, so a new
		// story can be created once DestroyStory has taken effect. While an instance still exists,
		// the call does nothing; permitDoubleStart only silences the warning.
		if(Instance != null) {
			// 念のための重複警告
			if(!permitDoubleStart) {
				LanritecDebug.LogWarning("ストーリーを二重起動した", _tagLog);
			}
			return;
		}

		if(_prefStory == null) {
			_prefStory = Resources.Load<GameObject>("Prefabs/MetaGame/Story/StoryParts");
		}

		if(objParent == null) {
			// Without an explicit parent, the prefab goes under the common scene's story UI root.
			objParent = CommonScene.Instance.StoryUIRoot;
		}

		// AddChild instantiates the prefab under the parent. The next line reads Instance, so the
		// prefab's StoryBase must have run Awake by then.
		GameObject go = NGUITools.AddChild(objParent, _prefStory);
		Instance._objStoryUIRoot = go;
	}


	/// <summary>
	/// プレハブ生成したのを的のGameObjectに移す
	/// </summary>
	static public void SetUIObjectParent(GameObject objParent)
	{
		// Requires CreateStory first. The root is placed at the new parent's origin with unit
		// scale.
		Instance._objStoryUIRoot.transform.parent = objParent.transform;
		Instance._objStoryUIRoot.transform.localPosition = new Vector3(0f,0f,0f);
		Instance._objStoryUIRoot.transform.localScale = Vector3.one;

		// Sorting Orderなどを手動変更してる場合への対応で色々忘却対策
		Instance._objStoryUIRoot.SetActive(false);
		// Turning the root off and on runs OnDisable and OnEnable again under the new parent, so
		// the NGUI components below it recompute their panel and draw order.
		Instance._objStoryUIRoot.SetActive(true);
	}


	/// <summary>
	/// SetUIObjectParent関数で紐付けられたオブジェクトを返す
	/// </summary>
	/// <returns>The UI object parent.</returns>
	static public GameObject GetUIObjectParent()
	{
		// Returns the current parent, whether CreateStory or SetUIObjectParent set it.
		return Instance._objStoryUIRoot.transform.parent.gameObject;
	}
	#endregion

	#region ストーリーのデータロード
	/// <summary>
	/// ストーリーのロードと実行が終わるまで待機する
	/// </summary>
	static public IEnumerator WaitAvailable()
	{
		// With no story component there is nothing to wait for, so the coroutine ends at once.
		if(Instance == null) {
			yield break;
		}

		// Waits for loading first and then for running. A story started during loading is still
		// covered, because the second loop is checked only after the first one ends.
		while(Instance._isLoadStoryData) {
			yield return null;
		}
		while(Instance._isRunStory) {
			yield return null;
		}
	}


	/// <summary>
	/// ストーリーデータをロードするか
	/// </summary>
	public static bool IsLoadStory
	{
		get { return (Instance == null) ? false : Instance._isLoadStoryData; }
	}


	/// <summary>
	/// ストーリーのデータをロードする
	/// </summary>
	/// <returns>The load story data.</returns>
	/// <param name="storyId">Story identifier.</param>
	static public IEnumerator CrLoadStoryData(int storyId)
	{
		// A second load while one is in progress is logged but still proceeds. Both loads share
		// the flag, so it turns false as soon as either of them finishes.
		if(Instance._isLoadStoryData) {
			LanritecDebug.LogError("同時に複数のストーリーをロードしようとした : " + Instance._lastLoadStoryId + " => " + storyId, _tagLog);
		}
		Instance._isLoadStoryData = true;
		Instance._lastLoadStoryId = storyId;

		// アセットバンドルのロードとスクリプト解析のみ
		yield return Instance.StartCoroutine(CrLoadAssetBundleText(storyId));
		// modeLoad true makes CrAnalyzeCommand only load the bundles the script names
		// (backgrounds, icon, characters, BGM, voices) and show nothing. CrStartStory can then run
		// the script without loading waits.
		yield return Instance.StartCoroutine(Instance.CrStartScript(storyId, true));

		Instance._isLoadStoryData = false;
	}
	#endregion

	#region ストーリーの開始/終了
	/// <summary>
	/// ストーリーを実行しているか
	/// </summary>
	/// <value><c>true</c> if this instance is run story; otherwise, <c>false</c>.</value>
	public static bool IsRunStory
	{
		get { return (Instance == null) ? false : Instance._isRunStory; }
	}


	/// <summary>
	/// 実行しているストーリーID
	/// </summary>
	/// <value>The story identifier.</value>
	static public int StoryId
	{
		// Returns -1 when no story component exists, -2 when one exists but no story is running,
		// and otherwise the id given to CrStartStory.
		get { return (Instance == null) ? -1 : !Instance._isRunStory ? -2 : Instance._storyId; }
	}


	/// <summary>
	/// ストーリースクリプトを実行し終わるのを待機する
	/// </summary>
	/// <returns>The start story.</returns>
	/// <param name="storyId">Story identifier.</param>
	/// <param name="enableObjList">ストーリー上でも表示を許可する、親子関係外れる別ゲームオブジェクト 現在はマスクUIのみ対応</param>
	/// <param name="targetAttention">ストーリー後半 設定されていれば クリック誘導オブジェクトを表示 </param>
	/// <param name="prefAttention">ストーリー後半 クリック誘導オブジェクト</param>
	/// <param name="args">string.Formatと同様に[]タグで括った文字は引数で置き換え</param>
	static public IEnumerator CrStartStory(
		int storyId,
		List<GameObject> enableObjList = null,
		GameObject targetAttention = null,
		GameObject prefAttention = null,
		Action finishAction = null,
		bool enableObjFinishDelete = false,
		params object[] args)
	{
		// Records of the reparented objects and of their original sorting order and depth.
		// MigrationParent fills them and ReturnParent consumes them.
		List<ObjParentData> objParent = new List<ObjParentData>();
		List<ObjParamData> objParam = new List<ObjParamData>();
		// Starting a second story while one runs is only logged. The new call then overwrites the
		// shared flags and the story id.
		if(Instance._isRunStory) {
			LanritecDebug.LogError("同時に複数のストーリーを開始しようとした : " + storyId, _tagLog);
		}
		Instance._isRunStory = true;
		Instance._storyId = storyId;
		Instance._enableObjFinishDelete = enableObjFinishDelete;

		// チュートリアルKPI
		if(DataUserInfo.Data.IsTutorial) {
			// SendTutorialKpi sends only for the story ids it lists. Any other id returns without
			// an API call.
			SendTutorialKpi(storyId);
		}

		// 有効化親子付け替え
		MigrationParent(objParent, objParam, enableObjList);

		// クリック誘導オブジェクト生成
		if(targetAttention != null) {
			// The guidance object is created hidden under the target. Only FINGER commands show or
			// hide it, and it is destroyed after the script ends.
			Instance.objAttention = NGUITools.AddChild(targetAttention, prefAttention);
			Instance.objAttention.SetActive(false);
		} else {
			Instance.objAttention = null;
		}
		// Clears any trigger set before the story started, so a TRIGGER command waits for a
		// SetTrigger call made during this run.
		Instance._flagTrigger = false;

		// Reset before running so that a BUTTON command waits for a fresh Close or Mission press.
		_finishStatus = eFinishStatus.Normal;

		// CrLoadStoryData must already have loaded this storyId. CrStartScript reads the text
		// bundle and the script's assets without loading them; only the shared se_story sound is
		// loaded here.
		yield return Instance.StartCoroutine(Instance.CrStartScript(storyId, false, args));

		if(Instance.objAttention != null) {
			Destroy(Instance.objAttention);
		}

		// 有効化親子付け替え解除
		ReturnParent(objParent, objParam);

		// Hides the story UI again and then clears the run flag that WaitAvailable and IsRunStory
		// read.
		Instance.SetStoryUIEnable(false);
		Instance._isRunStory = false;

		if(finishAction != null) {
			// Called last, after the run flag is cleared, so the callback already sees IsRunStory
			// as false.
			finishAction();
		}
	}


	/// <summary>
	/// スクリプトのトリガーをセットする
	/// </summary>
	/// <returns>The trigger.</returns>
	static public void SetTrigger()
	{
		// A waiting TRIGGER command consumes the flag and clears it again. A flag set before
		// CrStartStory is cleared when the story starts.
		Instance._flagTrigger = true;
	}


	/// <summary>
	/// ロードしたリソースをアンロード
	/// </summary>
	static public void UnloadAllResources()
	{
		// Releases the six story bundle groups without destroying the story. OnDestroy performs
		// the same release.
		UnloadAssetBundle();
	}


	/// <summary>
	/// ストーリー終了時にストーリー部品を破棄
	/// </summary>
	static public void DestroyStory()
	{
		if(Instance == null) {
			LanritecDebug.LogErrorContinue("ストーリーを起動していないのに破棄しようとした。", _tagLog);
			return;
		}

		if(Instance._isRunStory) {
			// Destroying while a story runs is logged but still carried out.
			LanritecDebug.LogError("ストーリーを実行中なのに破棄しようとした。", _tagLog);
		}

		// Destroys the prefab root made by CreateStory, together with everything parented under
		// it.
		Destroy(Instance._objStoryUIRoot);
	}


	/// <summary>
	/// ゲームオブジェクトの親移し替え
	/// </summary>
	private class ObjParentData
	{
		/// <summary>
		/// The object moved under the story UI, plus the parent it had before. That parent is null
		/// for a scene root object.
		/// </summary>
		public GameObject MyObj;
		public Transform OrigParent;
	}

	/// <summary>
	/// Original sorting order and depth of one object. The fields stay 0 when the object has no
	/// UIPanel or UIWidget, and ReturnParam writes back only to components that exist.
	/// </summary>
	private class ObjParamData
	{
		public GameObject MyObj;

		public int SortingOrder;
		public int Depth;
	}

	/// <summary>
	/// 移し替えメソッド
	/// </summary>
	static private void MigrationParent(List<ObjParentData> objParent, List<ObjParamData> objParam, List<GameObject> objList)
	{
		// A null list means the caller passed no objects, so nothing is moved.
		if(objList == null) {
			return;
		}

		foreach (GameObject obj in objList) {
			if(obj == null) {
				continue;
			}

			// 親対比テーブルにおとしてから
			ObjParentData dest = new ObjParentData();
			dest.MyObj = obj;
			// The original parent is saved before reparenting so ReturnParent can restore it.
			dest.OrigParent = obj.transform.parent;
			objParent.Add(dest);

			// 最前面に付け替え
			obj.transform.parent = Instance._objStoryStdUI.transform;

			// 同時にハンドリングしてるパネルやスプライトなどのパラメータは一時控える
			MigrationParam(objParam, obj);

			// 再描画
			RefreshUI(obj);
		}
	}


	/// <summary>
	/// ゲームオブジェクトパラメータ付け替え
	/// </summary>
	static private void MigrationParam(List<ObjParamData> objParam, GameObject obj)
	{
		// Raises each panel's sorting order by 1000 and each widget's depth by 4000000, so the
		// object draws above the story UI. For example, a widget at depth 10 becomes 4000010, and
		// ReturnParam sets it back to 10.
		ObjParamData dest = new ObjParamData();
		dest.MyObj = obj;
		UIPanel panel = obj.GetComponent<UIPanel>();
		if(panel != null) {
			dest.SortingOrder = panel.sortingOrder;
			panel.sortingOrder += 1000;
		}

		UIWidget widget = obj.GetComponent<UIWidget>();
		if(widget != null) {
			dest.Depth = widget.depth;
			widget.depth += 4000000;
		}

		// The object is recorded before its children, and the loop below recurses depth first.
		// ReturnParam therefore restores every descendant as well.
		objParam.Add(dest);

		// 子優先で対応
		foreach (Transform ch in obj.transform) {
			MigrationParam(objParam, ch.gameObject);
		}
	}


	/// <summary>
	/// 親移し替え解除
	/// </summary>
	static private void ReturnParent(List<ObjParentData> objParent, List<ObjParamData> objParam)
	{
		// When CrStartStory was given enableObjFinishDelete, the moved objects are destroyed
		// instead of returned, and the saved parameters are dropped.
		if(!Instance._enableObjFinishDelete) {
			foreach(ObjParentData pd in objParent) {
				// Restores the original parent, then refreshes so NGUI redraws the object under
				// it.
				pd.MyObj.transform.parent = pd.OrigParent;
				RefreshUI(pd.MyObj);
			}
			objParent.Clear();

			// Sorting order and depth are restored only in this branch.
			ReturnParam(objParam);
		} else {
			foreach(ObjParentData pd in objParent) {
				Destroy(pd.MyObj);
			}
			objParent.Clear();
			objParam.Clear();
		}
	}


	/// <summary>
	/// 移し替え解除メソッド
	/// </summary>
	static private void ReturnParam(List<ObjParamData> objParam)
	{
		foreach(ObjParamData pd in objParam) {
			// Each recorded object gets back only the values of the components it has.
			UIPanel panel = pd.MyObj.GetComponent<UIPanel>();
			if(panel != null) {
				panel.sortingOrder = pd.SortingOrder;
			}

			UIWidget widget = pd.MyObj.GetComponent<UIWidget>();
			if(widget != null) {
				widget.depth = pd.Depth;
			}
		}
		objParam.Clear();
	}


	/// <summary>
	/// UI再描画メソッド
	/// </summary>
	static private void RefreshUI(GameObject obj)
	{
		// Toggling re-runs OnDisable and OnEnable so that NGUI rebuilds the draw order. Objects
		// that are not active are left untouched.
		if(NGUITools.GetActive(obj)) {
			obj.SetActive(false);
			obj.SetActive(true);
		}
	}


	/// <summary>
	/// チュートリアル用のKPIを発行する
	/// </summary>
	static private void SendTutorialKpi(int storyId)
	{
		Api_23003_TutorialLucky.eKPI info;
		// Only the story ids in the case labels map to a KPI value.
		switch (storyId) {
		case 9801: info = Api_23003_TutorialLucky.eKPI.PreOpening; break;
		case 9803: info = Api_23003_TutorialLucky.eKPI.PostOpening; break;
		case 9805: info = Api_23003_TutorialLucky.eKPI.OpStory; break;
		case 9810: info = Api_23003_TutorialLucky.eKPI.Gacha_Home; break;			// ガチャ
		case 9811: info = Api_23003_TutorialLucky.eKPI.Gacha_Start; break;			// ガチャを引く
		case 9812: info = Api_23003_TutorialLucky.eKPI.Gacha_Quest; break;			
		case 9900: info = Api_23003_TutorialLucky.eKPI.Quest1_Stage; break;			// +クエスト1
		case 9901: info = Api_23003_TutorialLucky.eKPI.Quest1_Quest; break;
		case 9902: info = Api_23003_TutorialLucky.eKPI.Quest1_Ready; break;
		case 9903: info = Api_23003_TutorialLucky.eKPI.Quest1_Helper; break;
		case 9904: info = Api_23003_TutorialLucky.eKPI.Quest1_Party; break;
		case 9905: info = Api_23003_TutorialLucky.eKPI.Quest1_Char; break;
		case 9906: info = Api_23003_TutorialLucky.eKPI.Quest1_Start; break;
		case 110:  info = Api_23003_TutorialLucky.eKPI.Quest1_Story; break;
		case 9910: info = Api_23003_TutorialLucky.eKPI.Level_Hero; break;			// +浸潤
		case 9911: info = Api_23003_TutorialLucky.eKPI.Level_Powup; break;
		case 9912: info = Api_23003_TutorialLucky.eKPI.Level_Item; break; 
		case 9913: info = Api_23003_TutorialLucky.eKPI.Level_Quest; break; 
		case 9920: info = Api_23003_TutorialLucky.eKPI.Quest2_Stage; break;			// +クエスト2
		case 9921: info = Api_23003_TutorialLucky.eKPI.Quest2_Quest; break; 
		case 9922: info = Api_23003_TutorialLucky.eKPI.Quest2_Ready; break; 
		case 9923: info = Api_23003_TutorialLucky.eKPI.Quest2_Helper; break;
		case 9924: info = Api_23003_TutorialLucky.eKPI.Quest2_Start; break; 
		case 111: info = Api_23003_TutorialLucky.eKPI.Quest2_Story; break; 
		case 9840: info = Api_23003_TutorialLucky.eKPI.Powup_Hero; break;			// +リンクルーン
		case 9841: info = Api_23003_TutorialLucky.eKPI.Powup_Powup; break;
		case 9842: info = Api_23003_TutorialLucky.eKPI.Powup_Tab; break;
		case 9843: info = Api_23003_TutorialLucky.eKPI.Powup_Enter; break;
		case 9844: info = Api_23003_TutorialLucky.eKPI.Powup_Quest; break;
		case 9990: info = Api_23003_TutorialLucky.eKPI.EndMessage; break; 

		// Unlisted ids return here, so no KPI is sent.
		default: return;
		}

		// チュートリアルKPI
		Api_23003_TutorialLucky.ApiComm(info);
	}
	#endregion

	#region 共通
	/// <summary>
	/// ストーリーUIの有効化設定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void SetStoryUIEnable(bool enable)
	{
		// Enabling shows only the mask, the standard UI and the front layer. The window, name,
		// icon and characters appear later through script commands.
		if(enable) {
			_colliderMask.SetActive(true);
			_objStoryStdUI.SetActive(true);
			_objStoryFront.SetActive(true);
		} else {
			// 全部消す
			SetBgMaskEnable(false);
			// Disabling also clears the texts, icon and skip button, and InitCharacter destroys
			// every character texture. The next run therefore starts from an empty stage.
			SetBgEnable(false);
			_colliderMask.SetActive(false);
			_objStoryStdUI.SetActive(false);
			_objStoryFront.SetActive(false);
			_objWindow.SetActive(false);
			_objDelta.SetActive(false);
			_textMessage.text = _textName.text = string.Empty;
			_objName.SetActive(false);
			SetIcon(null);
			SetSkipEnable(false);
			SetTopMaskEnable(false);
			InitCharacter();
		}
	}
	#endregion

	#region 外部記述パラメータ
	/// <summary>
	/// Default target alpha for BGFADE ON and the basis of the fade rate in CrBgMaskFade.
	/// </summary>
	[SerializeField] private float _bgAlpha;						// 外部記述用：背景ブラックアウト率
	/// <summary>
	/// Seconds that a fade between 0 and _bgAlpha takes in CrBgMaskFade.
	/// </summary>
	[SerializeField] private float _bgFadeTime;						// 外部記述用：背景ブラックアウトの速度
	/// <summary>
	/// Seconds for character fade-in, fade-out and the StoryChar color change.
	/// </summary>
	[SerializeField] private float _charFadeTime;					// 外部記述用：キャラクターフェードの速度
	/// <summary>
	/// Grey level used in each color channel for characters that TALK does not name; their alpha
	/// stays 1.
	/// </summary>
	[SerializeField] private float _charNotTalkBright;				// 外部記述用：話してないキャラクターの明るさ設定
	/// <summary>
	/// Seconds per letter at the start of every TEXT, until a [sp] code changes it.
	/// </summary>
	[SerializeField] private float _textSpeedDefault;				// 外部記述用：文字表示スピードデフォルト
	#endregion

	#region 外部記述ゲームオブジェクト参照
	[SerializeField] private GameObject _colliderMask;				// 外部記述用：マスク
	[SerializeField] private UITexture _texBackMask;				// 外部記述用：背景ブラックパネル
	[SerializeField] private UITexture _texBackGround;				// 外部記述用：背景
	/// <summary>
	/// Public; MigrationParent reparents the callers' objects under this layer.
	/// </summary>
	[SerializeField] public GameObject _objStoryStdUI;				// 外部記述用：ストーリー標準UIオブジェクト
	/// <summary>
	/// Parent of every character texture and special effect prefab.
	/// </summary>
	[SerializeField] public GameObject _objStoryFront;				// 外部記述用：ストーリー最前面UIオブジェクト
	[SerializeField] private GameObject _objWindow;					// 外部記述用：メッセージウィンドウ
	/// <summary>
	/// Group 0 plays the opening and group 1 the closing. CrMessageWindowCtrl then waits until
	/// OnWindowAnimFinish is called.
	/// </summary>
	[SerializeField] private UIPlayTween _playTween;					// 外部記述用：アニメーションプレイヤー
	[SerializeField] private GameObject _objName;					// 外部記述用：名前ウィンドウ
	[SerializeField] private UILabel _textName;						// 外部記述用：名前
	[SerializeField] private UILabel _textMessage;					// 外部記述用：会話メッセージ
	/// <summary>
	/// Shown while TEXT waits for a tap. SetIcon shifts its x position.
	/// </summary>
	[SerializeField] private GameObject _objDelta;					// 外部記述用：次へ誘導デルタ
	[SerializeField] private GameObject _objIcon;					// 外部記述用：右下アイコン
	[SerializeField] private GameObject _objSkip;					// 外部記述用：スキップボタン
	[SerializeField] private UITexture _texTopMask;					// 外部記述用：最前面ブラックパネル
	[SerializeField] private GameObject _objBtnClose;				// 外部記述用：Closeボタン
	[SerializeField] private GameObject _objBtnMission;				// 外部記述用：Missionボタン
	/// <summary>
	/// Atlas for the framed standard window. The skeleton window clears the sprite's atlas instead.
	/// </summary>
	[SerializeField] private UIAtlas _atlas;						// 外部記述用：ウィンドウアトラス
	/// <summary>
	/// Indexed by the number in PREFAB commands.
	/// </summary>
	[SerializeField] private GameObject[] _specialPrefab;			// 外部記述用：特殊演出プレハブ
	#endregion

	#region Instance代替パラメータ
	// 基本
	static private StoryBase Instance;								// 自己参照
	/// <summary>
	/// Public and also readable through IsLoadStory. It is true from the start of CrLoadStoryData
	/// until its scan ends.
	/// </summary>
	public bool _isLoadStoryData;									// ストーリーデータロードフラグ
	/// <summary>
	/// Used only in the message logged when loads overlap.
	/// </summary>
	private int _lastLoadStoryId;									// ストーリーデータロード重複削除用の最終ロードしたストーリーID
	private bool _isRunStory;										// ストーリー実行フラグ
	/// <summary>
	/// Returned by StoryId while a story runs.
	/// </summary>
	private int _storyId;											// 実行ストーリーID
	/// <summary>
	/// Read by ReturnParent to choose between returning and destroying the moved objects.
	/// </summary>
	private bool _enableObjFinishDelete;							// ストーリー終了時にオブジェクトを削除するか

	// クリック誘導
	private GameObject objAttention;								// クリック誘導オブジェクト

	// スクリプト命令系
	private bool _flagTrigger;										// トリガーフラグ
	/// <summary>
	/// Set by OnWindowAnimFinish, and cleared by CrMessageWindowCtrl before and after each wait.
	/// </summary>
	private bool _finishWindowAnim;									// ウィンドウアニメ完了フラグ
	/// <summary>
	/// Atlas from the icon bundle, cached on the first ICON command that names an icon.
	/// </summary>
	private UIAtlas _iconAtlas;										// アイコンアトラス

	// キャラクター
	private CharData[] _charData;
	/// <summary>
	/// Body and face textures of one character. Body is null when CHARIN passed * as the body.
	/// </summary>
	private class CharData 
	{
		public UITexture Body;
		public UITexture Face;
	}

	// ボタン
	private bool _pushSkip;											// スキップボタンを押したか
	/// <summary>
	/// Set by CURSOR ON. TEXT then waits for a tap, and taps or a skip can cut letter and WAIT
	/// delays short.
	/// </summary>
	private bool _flagCursor;										// ボタンを押すと次へ進むのか

	// 付加情報
	private bool _flagStopBgm;										// BGM停止フラグ
	/// <summary>
	/// True only while a TRIGGER command is waiting; exposed through IsWaitTrigger.
	/// </summary>
	private bool _waitTrigger;										// 誘導：トリガー待ちフラグ

	// メッセージ
	private bool _onMessageRelease;									// メッセージ解除フラグ
	#endregion

	#region 管理者
	/// <summary>
	/// ストーリーの終了状態
	/// </summary>
	public enum eFinishStatus {
		/// <summary>
		/// Normal keeps a BUTTON command waiting. Close and ToMission are set by the two button
		/// handlers.
		/// </summary>
		Normal,
		Close,
		ToMission,
	}


	/// <summary>
	/// メッセージウィンドウの種類
	/// </summary>
	private enum eWinType {
		/// <summary>
		/// Off closes the window, Standard draws the framed sprite with left-aligned text, and
		/// Skelton removes the sprite's atlas and centers the text.
		/// </summary>
		Off,
		Standard,
		Skelton,
	}


	/// <summary>
	/// メッセージウィンドウの縦位置
	/// </summary>
	private enum eWinYPos {
		/// <summary>
		/// Chosen by TOP, MID and BTM in a WINDOW command. CrMessageWindowCtrl turns it into a y
		/// position.
		/// </summary>
		Top,
		Middle,
		Bottom,
	}


	/// <summary>
	/// 背景マスク有効設定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void SetBgMaskEnable(bool enable)
	{
		if(enable) {
			// Starts fully transparent so that CrBgMaskFade raises the alpha from 0.
			_texBackMask.alpha = 0f;
			_texBackMask.gameObject.SetActive(true);
		} else {
			_texBackMask.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// 背景マスク表示ステータス設定
	/// </summary>
	/// <param name="fadeIn">If set to <c>true</c> fade in.</param>
	/// <param name="alpha">Alpha.</param>
	private IEnumerator CrBgMaskFade(bool fadeIn, float alpha = -1)
	{
		// The alpha changes by _bgAlpha/_bgFadeTime per second in both directions. With _bgAlpha
		// 0.5 and _bgFadeTime 0.25 the rate is 2 per second, so the default fade takes 0.25 s and
		// an explicit alpha of 1 takes 0.5 s.
		if(fadeIn) {
			// A negative alpha, the default when BGFADE has no third token, falls back to
			// _bgAlpha.
			float ed = alpha < 0 ? _bgAlpha : alpha;
			SetBgMaskEnable(true);
			while(_texBackMask.alpha < ed) {
				yield return null;
				_texBackMask.alpha += (Time.deltaTime * _bgAlpha / _bgFadeTime);
			}
			// Sets the exact target, dropping the last frame's overshoot.
			_texBackMask.alpha = ed;
		} else {
			// Fade-out starts from the current alpha and hides the mask at the end.
			while(_texBackMask.alpha > 0) {
				yield return null;
				_texBackMask.alpha -= (Time.deltaTime * _bgAlpha / _bgFadeTime);
			}
			_texBackMask.alpha = 0;
			SetBgMaskEnable(false);
		}
	}


	/// <summary>
	/// 最前面全面マスク有効設定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void SetTopMaskEnable(bool enable)
	{
		if(enable) {
			// Starts transparent; CrTopMaskFade then drives the whole color, not just the alpha.
			_texTopMask.alpha = 0f;
			_texTopMask.gameObject.SetActive(true);
		} else {
			_texTopMask.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 最前面マスク表示ステータス設定
	/// </summary>
	/// <returns>The mask fade.</returns>
	/// <param name="fadeIn">フェードインかどうか</param>
	/// <param name="speed">フェードスピード</param>
	/// <param name="col">カラー設定</param>
	private IEnumerator CrTopMaskFade(bool fadeIn, float speed, Color col)
	{
		// Interpolates the full color over speed seconds. With a speed of 0 or less the loops
		// never run, and the end color is set at once.
		float elapsedTime = 0f;

		if(fadeIn) {
			// Fade-in goes from transparent black to col, so col's alpha sets the final coverage.
			Color stCol					= new Color(0,0,0,0);
			SetTopMaskEnable(true);
			while(elapsedTime < speed) {
				_texTopMask.color		= Color.Lerp(stCol, col, elapsedTime / speed);
				yield return null;
				elapsedTime				+= Time.deltaTime;
			}
			_texTopMask.color			= col;
		} else {
			// 色取得
			Color stCol					= _texTopMask.color;

			// Fade-out ignores col and goes from the mask's current color toward transparent
			// black, then hides the mask.
			Color edCol					= new Color(0,0,0,0);

			while(elapsedTime < speed) {
				_texTopMask.color		= Color.Lerp(stCol, edCol, elapsedTime / speed);
				yield return null;
				elapsedTime				+= Time.deltaTime;
			}
			_texTopMask.color			= edCol;

			SetTopMaskEnable(false);
		}

	}


	/// <summary>
	/// 背景有効設定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void SetBgEnable(bool enable)
	{
		// アトラスセットと同時に切り替えるロジックにしてる
		if(enable) {
			_texBackGround.gameObject.SetActive(true);
			// Resets the tint to white; SetBg sets the texture right after this.
			_texBackGround.color = Color.white;
		} else {
			// Drops the texture reference so that the hidden background holds nothing from the
			// bundle.
			_texBackGround.mainTexture = null;
			_texBackGround.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// 背景切り替え
	/// </summary>
	/// <param name="bgName">Bg name.</param>
	private void SetBg(string bgName)
	{
		// 空文字の場合は消去
		bool enable = string.IsNullOrEmpty(bgName) ? false : true;
		// A null or empty name hides and clears the background. Otherwise the bundle
		// StoryBg_<name> must already be loaded, as the load pass of a BG command does, and its
		// asset <name>.png becomes the texture.
		SetBgEnable(enable);
		if(!enable) {
			return;
		}

		Dictionary<string,UnityEngine.Object> dicObj = LanritecAssetBundleLoader.GetAssetDic( GetABNameBg(bgName) );
		_texBackGround.mainTexture	= dicObj[ bgName + ".png" ] as Texture;
	}


	/// <summary>
	/// 背景移動
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="time">Time.</param>
	private void MoveBg(float x, float y, float time)
	{
		// Moves the background with the StoryChar component on its object, the same mover the
		// characters use.
		_texBackGround.gameObject.GetComponent<StoryChar>().StartMove(_texBackGround, x, y, time);
	}


	/// <summary>
	/// メッセージウィンドウ表示制御
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="pos">Position.</param>
	private IEnumerator CrMessageWindowCtrl(eWinType type, eWinYPos pos)
	{
		// Cleared first so that a finish signal left over from an earlier animation cannot end
		// this wait.
		_finishWindowAnim = false;

		if(type != eWinType.Off) {
			// 解像度
			UIRootScale urs= Instance._objStoryUIRoot.transform.parent.GetComponent<UIRootScale>();
			// 640 is the fallback height when the root's parent has no UIRootScale.
			int dispHei	= (urs == null) ? 640 : urs.CurrentHeight;

			Vector3 locPos		= _objWindow.transform.localPosition;

			// 表示位置y座標設定
			switch(pos) {
			case eWinYPos.Top:
				// Top moves up by half of any height above 640, so at height 720 y = 215 + 40 =
				// 255.
				locPos.y = 215 + (dispHei - 640) / 2;
				break;

			case eWinYPos.Middle:
				locPos.y = 0 + 1;
				break;

			case eWinYPos.Bottom:
				// Bottom mirrors Top: at height 720 y = -213 - 40 = -253, and at 640 it stays
				// -213.
				locPos.y = -213 - (dispHei - 640) / 2;
				break;
			}

			_objWindow.transform.localPosition = locPos;

			// スケルトンウィンドウかどうか
			UISprite sprt				= _objWindow.GetComponent<UISprite>();
			if(type == eWinType.Skelton) {
				// Without an atlas the sprite draws no frame, so only the centered text shows.
				sprt.atlas = null;
				_textMessage.alignment = NGUIText.Alignment.Center;
			} else {
				sprt.atlas = _atlas;
				sprt.spriteName = "kiwwin_sita";
				sprt.color = Color.white;
				_textMessage.alignment = NGUIText.Alignment.Left;
			}

			// 表示ウィンドウアニメーション
			_textMessage.text = string.Empty;
			// The window starts flattened on y so the opening tween can grow it.
			_objWindow.transform.localScale = new Vector3(1f, 0f, 1f);
			_objWindow.SetActive(true);
			_playTween.tweenGroup = 0;			// ビヨーン

			_playTween.Play(true);
		} else {
			_playTween.tweenGroup = 1;			// ビョン

			_playTween.Play(true);
		}

		// アニメーション終了待ち
		if(NGUITools.GetActive(_objWindow)) {
			// The wait happens only while the window is active. Closing a window that is already
			// hidden returns at once.
			while(!_finishWindowAnim) {
				yield return null;
			}
		}
		_finishWindowAnim = false;

		if(type == eWinType.Off) {
			// The window is deactivated only after the closing animation has reported its end.
			_objWindow.SetActive(false);
		}
	}

	/// <summary>
	/// ウィンドウアニメ完了
	/// </summary>
	public void OnWindowAnimFinish()
	{
		// CrMessageWindowCtrl is the only reader of the flag set here.
		_finishWindowAnim = true;
	}

	/// <summary>
	/// アイコン切り替え
	/// </summary>
	/// <param name="name">Name.</param>
	private void SetIcon(string name)
	{
		// The next-arrow sits at x 416 without an icon and at x 245 with one.
		Vector3 deltaPos = _objDelta.transform.localPosition;

		if(string.IsNullOrEmpty(name)) {
			_objIcon.SetActive(false);
			deltaPos.x = 416f;
		} else {
			_objIcon.SetActive(true);

			// アトラス登録
			if(_iconAtlas == null) {
				// On the first named icon, the atlas is taken from the first GameObject in the
				// icon bundle and cached for later calls. The bundle must be loaded; the load pass
				// does that for any ICON with a name.
				Dictionary<string,UnityEngine.Object> dicObj = LanritecAssetBundleLoader.GetAssetDic( _iconABName );
				foreach (KeyValuePair<string, UnityEngine.Object> item in dicObj) {
					GameObject go			= item.Value as GameObject; 
					if(go == null) {
						continue;
					}

					// アトラスセット
					_iconAtlas = go.GetComponent<UIAtlas>();

					// アイコンは1つしかない前提(たまたま)
					break;
				}
			}

			// スプライトネームセット
			UISprite sprt = _objIcon.GetComponent<UISprite>();
			sprt.atlas = _iconAtlas;
			// The icon name from the script is used as the sprite name inside that atlas.
			sprt.spriteName = name;

			deltaPos.x = 245f;
		}

		_objDelta.transform.localPosition = deltaPos;
	}


	/// <summary>
	/// 名前変更
	/// </summary>
	/// <param name="name">Name.</param>
	private void SetName(string name)
	{
		// An empty name hides the name plate and clears the label.
		if(string.IsNullOrEmpty(name)) {
			_objName.SetActive(false);
			_textName.text = string.Empty;
		} else {
			_objName.SetActive(true);
			_textName.text = name;
		}
	}

	/// <summary>
	/// キャラクター画像関連
	/// </summary>
	private void InitCharacter()
	{
		// Clears every slot, including slots of characters that are still fading in or out.
		for(int i = 0; i < _charData.Length; i++) {
			DestroyCharData(i);
		}
	}


	/// <summary>
	/// キャラデータ削除
	/// </summary>
	private void DestroyCharData(int id)
	{
		// An empty slot has nothing to destroy.
		if(_charData[id] == null) {
			return;
		}

		if(_charData[id].Body != null) {
			// The texture reference is cleared before the object is destroyed; Unity's Destroy
			// takes effect at the end of the frame.
			_charData[id].Body.mainTexture = null;
			Destroy(_charData[id].Body.gameObject);
		}
		if(_charData[id].Face != null) {
			_charData[id].Face.mainTexture = null;
			Destroy(_charData[id].Face.gameObject);
		}
		// The slot is now free for the next CHARIN with this id.
		_charData[id] = null;
	}


	/// <summary>
	/// OPビジュアルキャラクター設定
	/// </summary>
	private void SetCharacter(int id, string bodyName, string faceName, float x, float y, int depth)
	{
		// 解像度
		UIRootScale urs= Instance._objStoryUIRoot.transform.parent.GetComponent<UIRootScale>();
		// Characters are placed from the screen bottom. With height 640, a body 400 px tall and
		// script y 0, the body center is 200 - 320 + 0 - 1 = -121, so its bottom edge is one pixel
		// below the screen bottom.
		int dispHei	= (urs == null) ? 640 : urs.CurrentHeight;

		// A character already in this slot is removed at once, without fading.
		DestroyCharData(id);

		// 新規設定
		_charData[id] = new CharData();

		// ボディ(空の場合は表示せず)
		if(!string.IsNullOrEmpty(bodyName)) {
			// The body gets the even depth depth*2 and the face the odd depth depth*2+1. Each face
			// therefore draws over its own body, and one character's pair stays above or below
			// another's.
			UITexture body = MakeCharTexture(bodyName, depth * 2, true);
			Vector3 pos = new Vector3();
			pos.x = x;
			pos.y = body.height / 2 - dispHei / 2 + y - 1;
			body.transform.localPosition = pos;

			_charData[id].Body = body;
		}

		// フェイス(じかになる)
		UITexture face = MakeCharTexture(faceName, depth * 2 + 1, true);
		Vector3 pos2 = new Vector3();
		pos2.x = x;
		if(_charData[id].Body == null) {
			// Without a body, the face is placed from the screen bottom in the same way as a body.
			pos2.y = face.height / 2 - dispHei / 2 + y - 1;
		} else {
			// With a body, the face sits on top of it. A face 100 px tall over the body in the
			// earlier example gives 50 + (-121) + 200 = 129, so its bottom meets the body's top
			// edge.
			pos2.y = face.height / 2 + _charData[id].Body.transform.localPosition.y + _charData[id].Body.height / 2;
		}
		face.transform.localPosition = pos2;

		_charData[id].Face = face;
	}


	/// <summary>
	/// キャラ画像クリエイト
	/// </summary>
	/// <returns>The char texture.</returns>
	/// <param name="name">Name.</param>
	/// <param name="depth">Depth.</param>
	/// <param name="fadeIn">If set to <c>true</c> fade in.</param>
	private UITexture MakeCharTexture(string name, int depth, bool fadeIn = true)
	{
		// 画像インスタンス生成
		UITexture tex = NGUITools.AddWidget<UITexture>(_objStoryFront);
		tex.name = name;
		// Loads the image from its character bundle, which must already be loaded.
		// MakePixelPerfect sizes the widget to the texture, and SetCharacter uses those sizes for
		// layout.
		tex.mainTexture = LoadTexture2D(name);
		tex.MakePixelPerfect();
		// Script depth plus _charBaseDepth; see SetCharacter for the even and odd split.
		tex.depth = depth + _charBaseDepth;


		// ストーリースクリプト管理下に置く(肝)
		if(fadeIn) {
			// Faded textures start as transparent white, and StoryChar animates them to opaque
			// white over _charFadeTime.
			tex.color = new Color(1,1,1,0);
		} else {
			tex.color = new Color(1,1,1,1);
		}
		// Every character texture gets its own StoryChar. MoveCharacter, FadeoutCharacter and
		// ChangeFace use it later.
		tex.gameObject.AddComponent<StoryChar>();
		if(fadeIn) {
			tex.gameObject.GetComponent<StoryChar>().StartColorChange(tex, Color.white, _charFadeTime);
		}

		return tex;
	}


	/// <summary>
	/// 画像ロード
	/// </summary>
	/// <returns>The texture2 d.</returns>
	/// <param name="name">Name.</param>
	private Texture2D LoadTexture2D(string name)
	{
		Dictionary<string,UnityEngine.Object> dicObj = LanritecAssetBundleLoader.GetAssetDic( GetABNameChar(name) );
		// The key is the image name plus .png inside the bundle StChar_<name>.
		return dicObj[ name + ".png"] as Texture2D;
	}


	/// <summary>
	/// キャラ退場
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void FadeoutCharacter(int id)
	{
		// Both textures fade to transparent black over _charFadeTime. Each completion callback
		// destroys its object and clears its field, reading _charData[id] at that moment.
		if(_charData[id] == null) {
			return;
		}
		// The slot itself stays set, so ChangeDepth, MoveCharacter and SetCharacterBright still
		// accept this id and skip the parts that are gone.
		if(_charData[id].Body != null) {
			_charData[id].Body.gameObject.GetComponent<StoryChar>().StartColorChange(_charData[id].Body, new Color(0,0,0,0), _charFadeTime,
				() =>{
					Destroy(_charData[id].Body.gameObject);
					_charData[id].Body = null;
				});
		}
		if(_charData[id].Face != null) {
			_charData[id].Face.gameObject.GetComponent<StoryChar>().StartColorChange(_charData[id].Face, new Color(0,0,0,0), _charFadeTime,
				() =>{
					Destroy(_charData[id].Face.gameObject);
					_charData[id].Face = null;
				});
		}
	}


	/// <summary>
	/// キャラ表情変更
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="name">Name.</param>
	private void ChangeFace(int id, string name)
	{
		if(_charData[id] == null) {
			return;
		}

		_charData[id].Face.gameObject.GetComponent<StoryChar>().StartDestroy(1);	// 新しい表情が出るまで1フレーム残す
		// Passing the old depth minus _charBaseDepth keeps the same depth once MakeCharTexture
		// adds it back. fadeIn false makes the new face opaque at once.
		UITexture tex = MakeCharTexture(name, _charData[id].Face.depth - _charBaseDepth, false);
		Vector3 pos = _charData[id].Face.transform.localPosition;
		// The new face takes the old face's position, so any move already applied is kept.
		tex.transform.localPosition = pos;
		_charData[id].Face = tex;
	}


	/// <summary>
	/// キャラ深度変更
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="depth">Depth.</param>
	private void ChangeDepth(int id, int depth)
	{
		if(_charData[id] == null) {
			return;
		}

		if(_charData[id].Body != null) {
			// Same even and odd rule as SetCharacter: depth 2 gives the body 3190004 and the face
			// 3190005.
			_charData[id].Body.depth = depth * 2 + _charBaseDepth;
		}
		if(_charData[id].Face != null) {
			_charData[id].Face.depth = depth * 2 + 1 + _charBaseDepth;
		}
	}


	/// <summary>
	/// キャラ移動
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="time">Time.</param>
	private void MoveCharacter(int id, float x, float y, float time)
	{
		if(_charData[id] == null) {
			return;
		}

		if(_charData[id].Body != null) {
			// Body and face get the same move parameters, so they stay aligned.
			// StoryChar.StartMove decides what x, y and time mean.
			_charData[id].Body.gameObject.GetComponent<StoryChar>().StartMove(_charData[id].Body, x, y, time);
		}
		if(_charData[id].Face != null) {
			_charData[id].Face.gameObject.GetComponent<StoryChar>().StartMove(_charData[id].Face, x, y, time);
		}
	}


	/// <summary>
	/// キャラ明暗設定
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="talk">If set to <c>true</c> talk.</param>
	private void SetCharacterBright(int id, bool talk)
	{
		if(_charData[id] == null) {
			return;
		}

		// 明度値取得
		Color col = talk ? Color.white : new Color(_charNotTalkBright, _charNotTalkBright, _charNotTalkBright, 1f);

		if(_charData[id].Body != null) {
			_charData[id].Body.color = col;
		}
		if(_charData[id].Face != null) {
			_charData[id].Face.color = col;
		}
	}
	#endregion

	#region ボタン入力
	/// <summary>
	/// スキップ実行
	/// </summary>
	public void OnPushSkip()
	{
		// Sets the skip flag, which CrAnalyzeCommand checks after every command and several waits
		// check while running.
		_pushSkip = true;
	}


	/// <summary>
	/// スキップ外部呼び出し
	/// </summary>
	/// <returns>The skip.</returns>
	static public void Skip()
	{
		if(Instance != null) {
			// Static counterpart of OnPushSkip; it does nothing when no story component exists.
			Instance._pushSkip = true;
		}
	}


	/// <summary>
	/// スキップボタンの状態
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void SetSkipEnable(bool enable)
	{
		// Shows or hides the skip button as the SKIP command asks.
		_objSkip.SetActive(enable);
	}


	/// <summary>
	/// Closeボタン押下
	/// </summary>
	public void OnPushClose()
	{
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		// Leaving Normal ends a BUTTON command's wait. A shared interrupt flag is also set for
		// code outside this class.
		_finishStatus = eFinishStatus.Close;
		DataCommon.Data.Common.is_interupt = true;
	}

	/// <summary>
	/// Missionボタン押下
	/// </summary>
	public void OnPushMission()
	{
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		// Clears the mission flags and records ToMission, which also ends the BUTTON wait, then
		// asks the game manager to move to the mission state.
		UIHomeManager.MissionClearFlgAll();
		_finishStatus = eFinishStatus.ToMission;
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMission, new GameMgrSceneStack.SceneData());
	}
	#endregion

	#region スクリプト解析
	/// <summary>
	/// トリガー待機中か
	/// </summary>
	public static bool IsWaitTrigger
	{
		// Returns true when there is no instance or no running story. Otherwise it tells whether a
		// TRIGGER command is waiting.
		get { return (Instance == null) ? true : !IsRunStory ? true : Instance._waitTrigger; }
	}

	/// <summary>
	/// スクリプトを開始する(開始待ち込み)
	/// </summary>
	/// <returns>The start script.</returns>
	/// <param name="storyId">Story identifier.</param>
	/// <param name="modeLoad">If set to <c>true</c> mode load.</param>
	private IEnumerator CrStartScript(int storyId, bool modeLoad, params object[] args)
	{
		// Only a real run shows the UI and loads the shared se_story sound; the load pass stays
		// invisible.
		if(!modeLoad) {
			SetStoryUIEnable(true);

			// 演出用SEのロード
			yield return StartCoroutine(CrLoadAssetBundleSeVo("se_story"));
		}

		// Skip, cursor and trigger-wait states are reset for each pass, so a skip pressed during
		// loading does not cut the run short.
		_pushSkip = false;
		_flagCursor = false;
		_waitTrigger = false;

		// Splits the script text into lines. Fetching the script also switches NAME and TEXT to
		// literal text.
		string[] scripts = LanritecUtilSmallThings.StrSplitLine(GetStoryScript(storyId).text);
		yield return StartCoroutine(CrAnalyzeCommand(scripts, modeLoad, args));

		if(!modeLoad) {
			// Hides the whole stage again once the script has finished or been skipped.
			Instance.SetStoryUIEnable(false);
		}
	}


	/// <summary>
	/// コマンドを解析
	/// </summary>
	/// <returns>The analize command.</returns>
	/// <param name="scripts">Scripts.</param>
	/// <param name="modeLoad">If set to <c>true</c> mode load.</param>
	private IEnumerator CrAnalyzeCommand(string[] scripts, bool modeLoad, params object[] args)
	{
		// 特殊演出プレハブは開始時ロードなどできない仕組みにしているので配列の配置をしておく
		Dictionary<int, GameObject> spPref = new Dictionary<int, GameObject>();

		// コマンド解析起動
		foreach (string scriptLine in scripts) {
			// アーギュメント配列取得
			string[] commands = LanritecUtilSmallThings.StrDelCommentSplit(scriptLine);

			// 読み飛ばし：コメント・改行のみ
			if(commands.Length == 0) {
				// A line that yields no tokens, because it is blank or a comment, is skipped.
				continue;
			}

			// 1つ目引数で分岐
			switch(commands[0].ToUpper()) {
				// 背景マスク
			case "BGFADE":
				// Each parse failure below throws only to reach its catch, which logs through
				// AnalyzeError and breaks out of the switch. The bad line is skipped and the
				// script continues. Commands guarded by !modeLoad do nothing in the load pass.
				if(!modeLoad) {
					bool enable			= false;

					// 初期アルファ値設定(フェードインの時)
					float alpha			= -1;

					// パラメータ取得
					try {
						// 引数の数
						if(commands.Length < 2) {
							// BGFADE needs ON or OFF; an optional third token sets the target
							// alpha.
							throw new System.Exception();
						}

						// 表示設定
						switch(commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}

						// アルファ設定
						if(commands.Length >= 3) {
							if(!LanritecUtilSmallThings.Str2float(commands[2], out alpha, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("BGFADE", scriptLine);
						break;
					}

					// コマンド実行
					// ぼかしフェードモードは別途コールONOFF実行が必要
					yield return StartCoroutine(CrBgMaskFade(enable, alpha));
				}
				break;


				// 最前面マスク
			case "ALLFADE":
				// Syntax: ALLFADE ON|OFF seconds [r g b a], where ON needs all four color values.
				// For example, ALLFADE ON 0.5 1 1 1 1 fades to white over half a second.
				if(!modeLoad) {
					bool enable			= false;

					// 初期アルファ値設定(フェードインの時)
					float speed			= -1;

					// カラー解析
					Color col;

					// パラメータ取得
					try {
						// 引数の数
						if(commands.Length < 3) {
							throw new System.Exception();
						}

						// 表示設定
						switch(commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}

						// スピードの取得(フェード時間)
						if(!LanritecUtilSmallThings.Str2float(commands[2], out speed, false)) {
							throw new System.Exception();
						}

						// ONの時だけ後はパラメータを取得
						if(enable) {
							if(commands.Length < 7) {
								throw new System.Exception();
							}

							// カラー
							float r;
							if(!LanritecUtilSmallThings.Str2float(commands[3], out r, false)) {
								throw new System.Exception();
							}
							float g;
							if(!LanritecUtilSmallThings.Str2float(commands[4], out g, false)) {
								throw new System.Exception();
							}
							float b;
							if(!LanritecUtilSmallThings.Str2float(commands[5], out b, false)) {
								throw new System.Exception();
							}
							float a;
							if(!LanritecUtilSmallThings.Str2float(commands[6], out a, false)) {
								throw new System.Exception();
							}

							col = new Color(r, g, b, a);
						} else {
							// Placeholder only; the fade-out path of CrTopMaskFade does not use
							// this color.
							col = Color.black;
						}
					}
					catch(System.Exception e) {
						AnalyzeError("ALLFADE", scriptLine);
						break;
					}

					// コマンド実行
					// ぼかしフェードモードは別途コールONOFF実行が必要
					yield return StartCoroutine(CrTopMaskFade(enable, speed, col));
				}
				break;

				// 背景切り替え
			case "BG": {
					// BG runs in both passes: the load pass loads StoryBg_<name> and the run pass
					// shows it. BG with no name clears the background and loads nothing.
					string bgName		= null;
					try {
						// 引数の数が1なら背景無し(消す)として扱う
						if(commands.Length > 1) {
							if(!LanritecUtilSmallThings.Str2str(commands[1], out bgName, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("BG", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						SetBg(bgName);
					} else if(bgName != null) {
						yield return StartCoroutine(CrLoadAssetBundleBg(bgName));
					}
				}
				break;


				// 背景移動
			case "BGMOVE":
				// Syntax: BGMOVE x y time; all three are required floats.
				if(!modeLoad) {
					float x, y, time;

					try {
						if(commands.Length < 4) {
							throw new System.Exception();
						}
						// X座標の取得
						if(!LanritecUtilSmallThings.Str2float(commands[1], out x, false)) {
							throw new System.Exception();
						}

						// Y座標の取得
						if(!LanritecUtilSmallThings.Str2float(commands[2], out y, false)) {
							throw new System.Exception();
						}

						// 時間の取得
						if(!LanritecUtilSmallThings.Str2float(commands[3], out time, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("BGMOVE", scriptLine);
						break;
					}

					// コマンド実行
					MoveBg(x, y, time);
				}
				break;


				// ウィンドウ表示非表示
			case "WINDOW":
				// Position tokens are TOP, MID and BTM. OFF ignores any further token, and the
				// position defaults to bottom.
				if(!modeLoad) {
					// 初期位置
					eWinYPos pos	= eWinYPos.Bottom;

					// パラメータ解析
					eWinType type;
					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}

						// 表示ステータス
						switch(commands[1].ToUpper()) {
						case "OFF":
							type = eWinType.Off;
							break;

						case "STD":
							type = eWinType.Standard;
							break;

						case "SKL":
							type = eWinType.Skelton;
							break;

						default:
							throw new System.Exception();
						}

						// OFFの場合は他のパラメータは無視する
						if(type != eWinType.Off) {
							if(commands.Length < 3) {
								throw new System.Exception();
							}

							// 位置
							switch(commands[2].ToUpper()) {
							case "TOP":
								pos = eWinYPos.Top;
								break;

							case "MID":
								pos = eWinYPos.Middle;
								break;

							case "BTM":
								pos = eWinYPos.Bottom;
								break;

							default:
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("WINDOW", scriptLine);
						break;
					}

					// コマンド実行
					yield return StartCoroutine(CrMessageWindowCtrl(type, pos));
				}
				break;


				// アイコン切り替え
			case "ICON":
				{
					// The load pass loads the shared icon bundle only when a name is given. ICON
					// alone removes the icon when run.
					string name = null;

					try {
						// 引数の数が1ならアイコン無し(消す)として扱う
						if(commands.Length > 1) {
							if(!LanritecUtilSmallThings.Str2str(commands[1], out name, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("ICON", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						SetIcon(name);
					} else if(name != null) {
						yield return StartCoroutine(CrLoadAssetBundleIcon());
					}
				}
				break;


				// キャラクター入場
			case "CHARIN":
				{
					// Syntax: CHARIN id body face x y depth, seven tokens in all. A missing token
					// ends in the catch, through the count check or the array bounds exception. A
					// body of * shows the face alone.
					int id;
					string body, face;
					float x, y;
					int depth;
					try {
						if(commands.Length < 6) {
							throw new System.Exception();
						}

						// ID
						if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
							throw new System.Exception();
						}

						// ボディ(*の場合はボディを表示しない)
						if(!LanritecUtilSmallThings.Str2str(commands[2], out body, false)) {
							throw new System.Exception();
						}
						if(body == "*") {
							body = null;			// メソッド解釈に合わせる
						}

						// フェイス
						if(!LanritecUtilSmallThings.Str2str(commands[3], out face, false)) {
							throw new System.Exception();
						}

						// X
						if(!LanritecUtilSmallThings.Str2float(commands[4], out x, false)) {
							throw new System.Exception();
						}

						// Y
						if(!LanritecUtilSmallThings.Str2float(commands[5], out y, false)) {
							throw new System.Exception();
						}

						// Depth
						if(!LanritecUtilSmallThings.Str2int(commands[6], out depth, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("CHARIN", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						SetCharacter(id, body, face, x, y, depth);
					} else {
						// The load pass loads the body bundle (unless *) and the face bundle
						// separately, since each image has its own bundle.
						if(body != null) {
							yield return StartCoroutine(CrLoadAssetBundleChar(body));
						}
						yield return StartCoroutine(CrLoadAssetBundleChar(face));
					}
				}
				break;


				// キャラクター表情変更
			case "FACE":
				{
					// Syntax: FACE id face. The load pass loads the new face's bundle, and the run
					// pass swaps the face in place.
					int id;
					string face;
					try {
						if(commands.Length < 3) {
							throw new System.Exception();
						}

						// ID
						if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
							throw new System.Exception();
						}

						// 表情
						if(!LanritecUtilSmallThings.Str2str(commands[2], out face, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("FACE", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						ChangeFace(id, face);
					} else {
						yield return StartCoroutine(CrLoadAssetBundleChar(face));
					}
				}
				break;


				// キャラクター重なり順
			case "DEPTH":
				if(!modeLoad) {
					// Syntax: DEPTH id depth, with depth in the same script units as CHARIN.
					int id, depth;

					try {
						if(commands.Length < 3) {
							throw new System.Exception();
						}

						// ID
						if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
							throw new System.Exception();
						}

						// 重なり順
						if(!LanritecUtilSmallThings.Str2int(commands[2], out depth, false)) {
							throw new System.Exception();
						}

					}
					catch(System.Exception e) {
						AnalyzeError("DEPTH", scriptLine);
						break;
					}

					// コマンド実行
					ChangeDepth(id, depth);
				}
				break;


				// キャラクター移動
			case "MOVE":
				if(!modeLoad) {
					// Syntax: MOVE id x y time, applied to both body and face.
					int id;
					float x, y;
					float time;

					try {
						if(commands.Length < 5) {
							throw new System.Exception();
						}

						// ID
						if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
							throw new System.Exception();
						}

						// X移動
						if(!LanritecUtilSmallThings.Str2float(commands[2], out x, false)) {
							throw new System.Exception();
						}

						// Y移動
						if(!LanritecUtilSmallThings.Str2float(commands[3], out y, false)) {
							throw new System.Exception();
						}

						// 移動速度
						if(!LanritecUtilSmallThings.Str2float(commands[4], out time, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("MOVE", scriptLine);
						break;
					}

					// コマンド実行
					MoveCharacter(id, x, y, time);
				}
				break;


				// 喋っている人の画像明度設定
			case "TALK":
				if(!modeLoad) {
					// TALK lists the ids of the speaking characters, and every other slot is
					// dimmed. TALK 1 makes character 1 full white and 0, 2 and 3 grey; TALK alone
					// dims all four.
					bool[] talk = new bool[_maxCharacter];

					// パラメータ取得
					try {
						int i = 1;
						while(i < commands.Length) {
							// キャラクターID
							int id;
							if(!LanritecUtilSmallThings.Str2int(commands[i], out id, false)) {
								throw new System.Exception();
							}

							// Ids outside 0 to 3 fail the whole TALK line, so no brightness
							// changes.
							if(id < 0 || id >= _maxCharacter) {
								throw new System.Exception();
							}

							talk[id] = true;
							i++;
						}
					}
					catch(System.Exception e) {
						AnalyzeError("TALK", scriptLine);
						break;
					}

					// コマンド実行
					for(int i = 0; i < talk.Length; i++) {
						// Empty slots are skipped inside SetCharacterBright.
						SetCharacterBright(i, talk[i]);
					}
				}
				break;


				// キャラクター退場
			case "CHAROUT":
				if(!modeLoad) {
					// Syntax: CHAROUT id; the character fades out over _charFadeTime.
					int id; 

					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}

						// ID
						if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("CHAROUT", scriptLine);
						break;
					}

					// コマンド実行
					FadeoutCharacter(id);
				}
				break;


				// 名前指定
			case "NAME":
				if(!modeLoad) {
					string name;

					// In the localized branch, the token is an id into the story localization
					// table. A bad id is logged, but the lookup still runs.
					if(_useLocalizeText) {
						// ローカラズ文字列

						// ローカライズ文字列番号取得
						if(commands.Length <= 1) {
							name = string.Empty;
						} else {
							int id = 0;

							if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
								AnalyzeError ("NAME(ローカライズ文字列番号がおかしい)", scriptLine);
							}

							// ローカライズ文字列テキスト取得
							name = LocalizeText.GetLocalizeText (eLocalizeText.LocStory, id);
						}
					} else {
						// In the literal branch, the second token is shown as it is. NAME alone
						// hides the name plate.
						name = (commands.Length > 1) ? commands [1] : string.Empty;
					}

					// 名前表示
					SetName (name);
				}
				break;


				// テキスト
			case "TEXT":
				if(!modeLoad) {
					// Clears any tap left over from before, so only a tap during this text can cut
					// the typing short.
					_onMessageRelease = false;
					string text;

					if(_useLocalizeText) {
						// ローカラズ文字列

						// ローカライズ文字列番号取得
						if(commands.Length <= 1) {
							text = string.Empty;
						} else {
							int id = 0;

							if(!LanritecUtilSmallThings.Str2int(commands[1], out id, false)) {
								AnalyzeError ("TEXT(ローカライズ文字列番号がおかしい)", scriptLine);
							}

							// ローカライズ文字列テキスト取得
							text = LocalizeText.GetLocalizeText (eLocalizeText.LocStory, id);
						}
					} else {
						text = (commands.Length > 1) ? commands[1] : string.Empty;
					}

					// With no args, {0} in the text becomes a line break. With args, {0}, {1} and
					// so on take the values passed to CrStartStory, and braces follow
					// string.Format rules.
					if(args.Length == 0) {
						text = string.Format(text, "\n");
					} else {
						text = string.Format(text, args);
					}

					// 制御コードで使う変数
					float textSpeed = _textSpeedDefault;			// 文字タイプスピード
					float pauseTime = 0;							// ポーズ

					// Shows the text one character at a time by setting the label to the prefix up
					// to idx. Bracket codes and line breaks cost no wait.
					int idx = 0;
					bool dispLetter = false;
					_textMessage.text = string.Empty;
					while(idx < text.Length) {
						// テキスト制御コード処理
						if(text.Substring(idx, 1) == "[") {
							// 表示速度変更
							if((text.Length > idx + 3) && (text.Substring(idx + 1, 2) == "sp")) {
								// 数値取得
								int end = idx + 3;
								// [spN] sets the per-letter delay to N seconds for the rest of
								// this text and is cut out of the string, so idx stays on the next
								// character. For example, a[sp0.1]b becomes ab, with b typed 0.1 s
								// after a.
								while(text.Substring(end, 1) != "]") {
									end++;
								}
								if(!LanritecUtilSmallThings.Str2float(text.Substring(idx + 3, end - idx - 3), out textSpeed, false)) {
									AnalyzeError("TEXT(テキスト表示速度指定)", scriptLine);
								}

								// 表示文字矯正
								text = text.Substring(0, idx) + text.Substring(end + 1);

								continue;
							}

							// 一定時間停止
							if((text.Length > idx + 3) && (text.Substring(idx + 1, 2) == "wt")) {
								// 数値取得
								int end = idx + 3;
								// [wtN] is also cut out. It sets a pause of N seconds that
								// replaces the delay for the next letter only; after that letter,
								// pauseTime returns to 0.
								while(text.Substring(end, 1) != "]") {
									end++;
								}
								if(!LanritecUtilSmallThings.Str2float(text.Substring(idx + 3, end - idx - 3), out pauseTime, false)) {
									AnalyzeError("TEXT(一定時間停止)", scriptLine);
								}

								// 表示文字矯正
								text = text.Substring(0, idx) + text.Substring(end + 1);

								continue;
							}

							// 制御コードを無視
							while(text.Substring(idx, 1) != "]") {
								// Any other bracket code stays in the text given to the label but
								// is passed over with no wait.
								idx++;
							}
							idx++;

							continue;
						}

						// 改行処理
						if(text.Substring(idx, 1) == "\n") {
							// 改行は1文字読み飛ばすだけでOK(処理は何もなし)
							idx++;

							// The line break stays in the text and costs no wait.
							continue;
						}

						// ポーズ時間設定
						float nowWait		= (pauseTime != 0) ? pauseTime : textSpeed;

						// 表示タイプ
						float elapsedWait	= 0;
						while(elapsedWait < nowWait) {
							// Only with the cursor on can a tap or a skip end the wait early. Once
							// _onMessageRelease is true, every remaining letter skips its wait, so
							// one tap completes the text at once.
							if(_flagCursor) {
								if(_onMessageRelease) {
									break;
								}
								if(_pushSkip) {
									break;
								}
							}
							yield return null;
							elapsedWait		+= Time.deltaTime;
						}
						// The one-time pause is used up by this letter.
						pauseTime			= 0f;

						// テキストを1つ表示する
						dispLetter			= true;
						// Includes every character up to idx, including kept bracket codes and
						// line breaks.
						_textMessage.text	= text.Substring(0, idx + 1);
						idx++;
					}
					// Reset after typing so that the tap which completed the text does not also
					// dismiss it; a second tap is needed.
					_onMessageRelease = false;

					// クリック誘導ON
					if(_flagCursor) {
						// Restarts the arrow's blink from the beginning for each text.
						_objDelta.GetComponent<TweenAlpha>().ResetToBeginning();
						_objDelta.SetActive(true);
					}

					// 1回でも表示したか
					if(dispLetter) {
						// ボタン(カーソル)を押されるまでステイ
						if(_flagCursor) {
							// Waits only if at least one letter was shown and the cursor is on.
							// With the cursor off, the script moves on as soon as typing ends;
							// either way, the VOICE group is faded afterwards.
							while(!_onMessageRelease && !_pushSkip) {
								yield return null;
							}
						}
					}

					// クリック誘導オブジェクトを切る
					_objDelta.SetActive(false);

					// ボイス止める
					LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.VOICE, 0f, 2f, true);
				}
				break;


				// カーソル
			case "CURSOR":
				if(!modeLoad) {
					// パラメータ取得
					try {
						// Syntax: CURSOR ON|OFF. It toggles tap-to-advance for the following TEXT
						// and WAIT commands.
						if(commands.Length < 2) {
							throw new System.Exception();
						}

						// 表示設定
						switch(commands[1].ToUpper()) {
						case "ON":
							_flagCursor = true;
							break;

						case "OFF":
							_flagCursor = false;
							break;

						default:
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("CURSOR", scriptLine);
						break;
					}
				}
				break;


				// トリガー待ち
			case "TRIGGER":
				if(!modeLoad) {
					// パラメータチェック
					try {
						// TRIGGER takes no arguments. It waits until SetTrigger or a skip, then
						// clears the trigger so that the next TRIGGER waits again.
						if(commands.Length != 1) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("TRIGGER", scriptLine);
						break;
					}

					// コマンド実行
					_waitTrigger = true;
					while(!_flagTrigger) {
						if(_pushSkip) {
							break;
						}
						yield return null;
					}
					_waitTrigger = false;

					_flagTrigger = false;
				}
				break;


				// BGM
			case "BGM": {
					// BGM alone fades the BGM group out. With a name, the load pass loads the
					// bundle of that name, and the run pass registers its clips and plays it with
					// a fade.
					string sndName = string.Empty;
					try {
						if(commands.Length > 1) {
							// 成否を基本的に見ない
							if(!LanritecUtilSmallThings.Str2str(commands[1], out sndName, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("BGM", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						if(string.IsNullOrEmpty(sndName)) {
							LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0f, 2f, true);
						} else {
							// ロードしたBGMのアセットは上書き登録
							Dictionary<string,UnityEngine.Object> dic		= LanritecAssetBundleLoader.GetAssetDic(sndName);
							foreach (AudioClip asset in dic.Values) {
								// ゲーム内動的オーディオリストに登録
								string assetname = asset.name;
								// Strips any extension from the asset name before matching it.
								int idx = assetname.LastIndexOf ('.');
								if (idx >= 0) {
									assetname = assetname.Substring (0, idx);
								}
								// The clip name must equal a member name of the sound enum, whose
								// value is the clip's slot in the audio clip list.
								int snkpidx					= (int) System.Enum.Parse (typeof (LanritecSndEnum.eName), assetname);
								// A slot that is already filled is kept, so an earlier
								// registration is never replaced.
								if (SnkpSndData.Instance.AudioClipList [snkpidx] != null) {
									// 登録済みだった場合は登録しない
									continue;
								}
								SnkpSndData.Instance.AudioClipList[snkpidx] = asset;
							}

							// BGM再生
							LanritecSndChannel.Instance.PlayBGM(sndName, LanritecSndChannel.eSwicthBgm.Fade);

							// BGM停止フラグ
							_flagStopBgm = true;
						}
					} else if(!string.IsNullOrEmpty(sndName)) {
						yield return StartCoroutine(CrLoadAssetBundleBgm(sndName));
					}
				}
				break;


				// SEVOロード
			case "LOADVO": {
					// Acts only in the load pass; the run pass ignores it. Loaded names are
					// recorded so that they are unloaded on destroy.
					string name = null;

					// パラメータ取得
					try {
						if(commands.Length > 1) {
							if(!LanritecUtilSmallThings.Str2str(commands[1], out name, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("LOADVO", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						// しない
					} else if(name != null) {
						yield return StartCoroutine(CrLoadAssetBundleSeVo(name));
					}
				}
				break;


				// SE
			case "SE": {
					// SE alone fades the SE group out; otherwise the named sound plays with no sub
					// group.
					string sndName = string.Empty;
					try {
						if(commands.Length > 1) {
							// 成否を基本的に見ない
							if(!LanritecUtilSmallThings.Str2str(commands[1], out sndName, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("SE", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						if(string.IsNullOrEmpty(sndName)) {
							LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.SE, 0f, 2f, true);
						} else {
							LanritecSndChannel.Instance.PlaySE(sndName, LanritecSndGroup.eSubGroup.Non);
						}
					}
				}
				break;


				// VO
			case "VO": {
					// VO plays through PlaySE like SE does. VO alone fades the VOICE group out.
					string sndName = string.Empty;
					try {
						if(commands.Length > 1) {
							// 成否を基本的に見ない
							if(!LanritecUtilSmallThings.Str2str(commands[1], out sndName, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("VO", scriptLine);
						break;
					}

					// コマンド実行
					if(!modeLoad) {
						if(string.IsNullOrEmpty(sndName)) {
							LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.VOICE, 0f, 2f, true);
						} else {
							LanritecSndChannel.Instance.PlaySE(sndName, LanritecSndGroup.eSubGroup.Non);
						}
					}
				}
				break;


				// ウェイト
			case "WAIT":
				// Syntax: WAIT N, which pauses N seconds. A skip ends the pause early only while
				// the cursor is on.
				if(!modeLoad) {
					float wait;

					// パラメータ取得
					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}

						if(!LanritecUtilSmallThings.Str2float(commands[1], out wait, false)) {
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("WAIT", scriptLine);
						break;
					}

					// コマンド実行
					float elapsedWait = 0;
					while(elapsedWait < wait) {
						if(_flagCursor) {
							if(_pushSkip) {
								break;
							}
						}
						yield return null;
						elapsedWait		+= Time.deltaTime;
					}
				}
				break;


				// スキップボタンの有効化
			case "SKIP":
				if(!modeLoad) {
					// Syntax: SKIP ON|OFF, which shows or hides the skip button.
					bool enable = false;

					// 表示パラメータ
					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}
						switch (commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("SKIP", scriptLine);
						break;
					}

					// コマンド実行
					SetSkipEnable(enable);
				}
				break;

				// クリック誘導表示
			case "FINGER":
				if(!modeLoad) {
					// Shows or hides the guidance object built by CrStartStory. Without a target
					// object, the command does nothing.
					bool enable = false;

					// 表示パラメータ
					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}
						switch (commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("FINGER", scriptLine);
						break;
					}

					// コマンド実行
					if(objAttention != null) {
						objAttention.SetActive(enable);
					}
				}
				break;


				// 終了ボタンの有効化
			case "BUTTON":
				if(!modeLoad) {
					// Shows or hides the Close and Mission buttons, then waits until the finish
					// status leaves Normal or a skip arrives. The wait happens with OFF as well,
					// and it ends at once if the status already left Normal.
					bool enable = false;

					// 表示パラメータ
					try {
						if(commands.Length < 2) {
							throw new System.Exception();
						}
						switch (commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}
					}
					catch(System.Exception e) {
						AnalyzeError("BUTTON", scriptLine);
						break;
					}

					// コマンド実行
					_objBtnClose.SetActive(enable);
					_objBtnMission.SetActive(enable);
					while(_finishStatus == eFinishStatus.Normal) {
						if(_pushSkip) {
							break;
						}
						yield return null;
					}
				}
				break;

				// 特殊演出プレハブ
			case "PREFAB":
				if(!modeLoad) {
					// PREFAB ON idx x y places _specialPrefab[idx] under the front layer, and
					// PREFAB OFF idx removes it. At most one instance per index is kept; a second
					// ON for the same index only logs.
					bool enable = false;
					float x = 0, y = 0;
					int idx;

					// パラメータ解析
					try {
						if(commands.Length < 3) {
							throw new System.Exception();
						}

						// 表示ステータス
						switch(commands[1].ToUpper()) {
						case "ON":
							enable = true;
							break;

						case "OFF":
							enable = false;
							break;

						default:
							throw new System.Exception();
						}

						// プリハブインデックス
						if(!LanritecUtilSmallThings.Str2int(commands[2], out idx, false)) {
							throw new System.Exception();
						}

						// 表示する時だけ座標
						if(enable) {
							if(commands.Length < 5) {
								throw new System.Exception();
							}

							// X座標取得
							if(!LanritecUtilSmallThings.Str2float(commands[3], out x, false)) {
								throw new System.Exception();
							}

							// Y座標取得
							if(!LanritecUtilSmallThings.Str2float(commands[4], out y, false)) {
								throw new System.Exception();
							}
						}
					}
					catch(System.Exception e) {
						AnalyzeError("PREFAB", scriptLine);
						break;
					}

					// コマンド実行
					if(enable) {
						if(spPref.ContainsKey(idx)) {
							AnalyzeError("PREFAB:重複表示", scriptLine);
						} else {
							// 表示インスタンス生成
							GameObject pref = NGUITools.AddChild(_objStoryFront, _specialPrefab[idx]);
							Vector3 pos = pref.transform.localPosition;
							pos.x = x;
							pos.y = y;
							pref.transform.localPosition = pos;

							// 手動管理用に参照取っておく
							spPref[idx] = pref;
						}
					} else {
						if(spPref.ContainsKey(idx)) {
							// 削除
							Destroy(spPref[idx]);

							// 取っておいた参照削除
							spPref.Remove(idx);
						}
					}
				}
				break;

				// 未定義コマンド
			default:
				AnalyzeError("未定義コマンド", scriptLine);
				break;
			}

			// A skip ends the whole script after the current command. The cleanup of leftover
			// prefabs below still runs, and CrStartScript then hides the UI.
			if(_pushSkip) {
				break;
			}
		}

		// 余った特殊演出プレハブを削除
		foreach (GameObject go in spPref.Values) {
			// Effect prefabs still shown when the script ends or is skipped are destroyed here,
			// since spPref lives only for this call.
			Destroy(go);
		}
	}


	/// <summary>
	/// エラー記録
	/// </summary>
	/// <param name="comment">Comment.</param>
	/// <param name="script">Script.</param>
	private void AnalyzeError(string comment, string script)
	{
		// Logs and lets the caller continue with the next script line.
		LanritecDebug.LogErrorContinue(string.Format("スクリプトエラー:{0}  [{1}]", comment, script), _tagLog);
	}
	#endregion

	#region メッセージリリース
	/// <summary>
	/// メッセージ解除
	/// </summary>
	public void OnMessageRelease()
	{
		// Read by TEXT, both to finish typing at once and to leave the wait after the text is
		// complete.
		_onMessageRelease = true;
	}

	/// <summary>
	/// メッセージ解除外部クリック
	/// </summary>
	static public void MessageRelease()
	{
		if(Instance != null) {
			// Static counterpart of OnMessageRelease; it does nothing when no story component
			// exists.
			Instance._onMessageRelease = true;
		}
	}
	#endregion
}
