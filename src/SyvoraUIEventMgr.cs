/*
 * Gates UI input for one object and routes named message events. IsUIEventAcceptable combines the
 * operation prohibition and loading checks, a per-object reject flag, a static global reject flag,
 * and a ten-frame cooldown that restarts whenever the reject flag is set false. CheckPressBackkey
 * adds the Escape release, story and pop-window checks on top of that, and UpdateCheckBackkey uses
 * it to pop the game-state stack. SendMessageEvent calls a handler registered by name with an int
 * argument.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

// UIイベント管理WCOM
//	UIイベント発生時に発行する。
//	すでにコンポーネントが付いていなければ、UIイベントBehaviourを付加し
//	有効／無効をセットする。
public class SyvoraUIEventMgr : MonoBehaviour
{
	//==========================================
	// 変数
	//==========================================
	bool _uiEventReject		= false;
	int _skipFrame = 0;
	bool _enableBackkeyPop = false;

	// UIイベント禁止
	public bool UIEventReject{
		// Setting false, even when already false, restarts a ten-frame wait that Update counts
		// down before events are accepted again.
		set{ 
			if( value == false ){
				_skipFrame = 10;
			}

			_uiEventReject = value;
		}
		get{ return _uiEventReject; }
	}
	public static bool GlobalUIEventReject = false;

	// メッセージイベント（イベント名 → 処理）
	Dictionary<string, System.Action<int>> _messageEventDic = new Dictionary<string, System.Action<int>>();

	// メッセージイベントの処理を登録する（同じ名前は上書き）
	public void SetFunc_MessageEvent( string eventName, System.Action<int> func )
	{
		// A null handler stays in the map but SendMessageEvent treats it as unregistered.
		_messageEventDic[eventName] = func;
	}

	// メッセージイベントを発行する（UIから）。登録がなければfalse
	public bool SendMessageEvent( string eventName, int param )
	{
		System.Action<int> func;
		if( !_messageEventDic.TryGetValue( eventName, out func ) || func == null ){
			return false;
		}
		func( param );
		return true;
	}


	
	void Update()
	{
		// UIイベント制御は一定フレームの間待たせる
		if( _skipFrame > 0 ){
			_skipFrame--;
		}
	}

	//==========================================
	// メソッド
	//==========================================
	// 追加
	public static SyvoraUIEventMgr MgrAddComponent( GameObject obj, bool enableBackkeyPop )
	{
		// AddComponent adds a new instance on each call, with the back-key setting applied to that
		// instance only.
		SyvoraUIEventMgr retCom = obj.AddComponent<SyvoraUIEventMgr>();
		retCom._enableBackkeyPop = enableBackkeyPop;
		return retCom;
	}

	public void UpdateCheckBackkey(){
		//Androidのバックキーで戻るエフェクト制御
		if (!_enableBackkeyPop)
			return;
		
		if (CheckPressBackkey(true,false,false))
		{
			// Reject is set before popping so further input is ignored during the transition.
			UIEventReject = true;
			GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop, null, false, null, false);
		}
	}

	public bool CheckPressBackkey(bool isReject = true ,bool fromSnkpPopWindow = false ,bool permitConnecting = false)
	{
		// Unity reports the Android back key as Escape, and only the release frame counts.
		if (!Input.GetKeyUp(KeyCode.Escape))
			return false;
		
		// Passes false so this check does not itself clear the reject flag.
		if (!IsUIEventAcceptable(false,permitConnecting))
			return false;
		
		if (StoryBase.IsRunStory)
			return false;
		
		if (!fromSnkpPopWindow && CheckExistSnkpPopWindow ())
			return false;
		
		// Reject is already false here, so this restarts the ten-frame cooldown and keeps one
		// press from firing twice.
		if (isReject)
			UIEventReject = false;
		
		return true;
	}

	public bool IsUIEventAcceptable( bool isReject = true ,bool permitConnecting = false)
	{
		//操作禁止中は抜ける
		if( !permitConnecting )
		{
			if(  GameManager.OperationProhibition ) {
				return false;
			}
			//ローディング中は抜ける
			if (gameObject.scene.name != "CommonScene") {
				if( Loading.GetLoadingMode != Loading.eMode.Off) {
					return false;
				}
			}
		}
		// UIイベント禁止中なら即終了する。
		if( UIEventReject ){
			return false;
		}
		if( GlobalUIEventReject ){
			return false;
		}
		// UIイベント制御は一定フレームの間待たせる
		if( _skipFrame > 0 ){
			return false;
		}
		// Clearing reject here also restarts the cooldown, so a successful check blocks the next
		// ten frames.
		if (isReject)
			UIEventReject = false;

		return true;
	}

	public static bool CheckExistSnkpPopWindow(){
		//存在チェック
		List<GameObject> SnkpPopWindowGameObjects = FindAllExistSnkpPopWindow ();
		return (SnkpPopWindowGameObjects.Count > 0)? true:false;
	}

	public static List<GameObject> FindAllExistSnkpPopWindow(){
		//存在チェック
		UnityEngine.Object[] allGameObjects = GameObject.FindObjectsOfType (typeof(GameObject));
		List<GameObject> SnkpPopWindowGameObjects = new List<GameObject> ();
		foreach (GameObject eachGameObject in allGameObjects) {
			AddChildObjects (eachGameObject, ref SnkpPopWindowGameObjects);
		}
		return SnkpPopWindowGameObjects;
	}
		
	private static void AddChildObjects(GameObject parent,ref List<GameObject> objList){

		SnkpPopWindow popWindow = parent.GetComponent<SnkpPopWindow>();
		// The Contains check keeps each pop window once despite repeated visits.
		if (popWindow != null && !objList.Contains (parent)) {
			objList.Add(parent);
		}
		//子アイテムの取得
		Transform children = parent.GetComponentInChildren<Transform>();
		if (children.childCount == 0){
			return;
		}
		// Iterating a Transform walks its direct children; the recursion goes down from there.
		foreach (Transform obj in children) {
			AddChildObjects(obj.gameObject,ref objList);
		}
	}
}
