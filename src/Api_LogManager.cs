/*
 * Single-instance component that polls the soliloquy log on a timer and tracks which log entries
 * and messages have been seen. Awake registers the instance, and Start creates the polling
 * enumerator and reads the last message id from PlayerPrefsMgr. After that, EnableGetLog starts or
 * parks the loop. SetLog keeps only entries newer than the last seen id, updates the menu bar, and
 * advances that id. SetLogFullData and SetLastMessageID feed the same state from full logs and
 * message ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ログ取得マネージャ
/// </summary>
public class Api_LogManager : LanritecSingletonMonoBehaviour {	
	

	/// <summary>
	/// 
	/// </summary>
	private IEnumerator _coroutine;
	

	/// <summary>
	/// 
	/// </summary>
	private static Api_LogManager Instance;

	/// <summary>
	/// 
	/// </summary>
	private bool _enable = false;
	/// <summary>
	/// 
	/// </summary>
	private bool _running = false;
	/// <summary>
	/// 
	/// </summary>
	private float _commInterval = 60f;

	/// <summary>
	/// 独り言ログ情報
	/// </summary>
	private List<ApiDef.bbs_commentData> _soliloquyData = new List<ApiDef.bbs_commentData>();

	/// <summary>
	/// Highest message id handled so far. It is loaded from PlayerPrefsMgr in Start and saved again
	/// whenever it rises.
	/// </summary>
	private int _lastMessageId = 0;

	/// <summary>
	/// -1 means nothing has been seen yet, so any first entry with an id of 0 or more counts as
	/// new.
	/// </summary>
	private int _lastSoliloquyId = -1;

	/// <summary>
	/// 
	/// </summary>
	private static List<ApiDef.bbs_commentData> _soliloquyFullData = new List<ApiDef.bbs_commentData>();

	private void Awake() {
		// A second instance logs an error and destroys its own GameObject, so the first instance
		// stays registered.
		if (Instance != null) {
			LanritecDebug.LogError ("シングルトン二重起動", "?");
			Destroy (gameObject);
			return;
		}
		Instance = this;

		FinishInitialize ();
	}

	// Use this for initialization
	void Start ()
	{
		// One enumerator is created here and reused, so EnableGetLog must not run before Start.
		_coroutine = CrGetLog ();
		_lastMessageId = PlayerPrefsMgr.GetInt (PlayerPrefsMgr.eKey.LastMessageId, 0);
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void EnableGetLog(bool enable) {
		// Repeating the current state does nothing. _running keeps an enable from starting the
		// loop a second time.
		if (enable == Instance._enable) return;
		Instance._enable = enable;
		if(enable && !Instance._running) { 
			Instance._running = true;
			// Starting the stored enumerator rather than a new one resumes the loop where it
			// stopped.
			Instance.StartCoroutine (Instance._coroutine);
		}
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The get log.</returns>
	IEnumerator CrGetLog() {
		while (true) {
			if (!_enable) {
				// The loop stops itself and clears _running, so a later EnableGetLog(true) can
				// start it again.
				StopCoroutine (_coroutine);
				_running = false;
				yield return null;
			}
			// Polls once and waits for the request to finish, then waits _commInterval seconds (60
			// by default) before the next poll.
			IEnumerator cr = Api_18001_SoliloquyGet.CrApiCommTextOnly (); 
			yield return StartCoroutine (cr);
			yield return new WaitForSeconds (_commInterval);
		}
	}

	/// <summary>
	/// 間隔指定
	/// </summary>
	/// <param name="interval">Interval.</param>
	public static void SetCommInterval(float interval) {
		// The new interval takes effect after the current wait ends.
		Instance._commInterval = interval;
	}

    /// <summary>
    /// 独り言ログ情報を設定する
    /// </summary>
    public static void SetLog(List<ApiDef.bbs_commentData> soliloquy, bool checkNew = true) {
		//データ格納
		if (soliloquy.Count <= 0) return;
		//更新されたもののみ残して削除
		for (int i = soliloquy.Count - 1; i >= 1; i--) {
			// The loop walks backward so removals don't shift unvisited indices, and index 0 is
			// always kept. With the last id at 5, ids [8,6,5,3] become [8,6]. The caller's list is
			// changed in place and stored.
			if (soliloquy [i].comment_id <= Instance._lastSoliloquyId) {
				soliloquy.RemoveAt (i);
			}
		}
        //格納
        Instance._soliloquyData = soliloquy;
		// The menu bar is updated only when the first entry is newer than the last seen id.
		if (soliloquy [0].comment_id > Instance._lastSoliloquyId) {
			UIMenuBar.UpdateSoliloquy (Instance._soliloquyData, checkNew);
		}
		// The last id is always set to the first entry's id, even when that id is lower. A first
		// id of 4 after 5 moves it back to 4.
		Instance._lastSoliloquyId = soliloquy [0].comment_id;
    }

	/// <summary>
	/// 
	/// </summary>
	/// <value>The soliloquy full data.</value>
	public static List<ApiDef.bbs_commentData> SoliloquyFullData {
		get {
			return _soliloquyFullData;
		}
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="logData">Log data.</param>
	/// <param name="privateLog">If set to <c>true</c> private log.</param>
	public static void SetLogFullData(List<ApiDef.bbs_commentData> logData, bool privateLog) {
		
		// A null log is stored as an empty list, so SoliloquyFullData never returns null after
		// this call.
		List<ApiDef.bbs_commentData> list = logData ?? new List<ApiDef.bbs_commentData>();
		_soliloquyFullData = list;
		//プライベートチームログは独り言に反映しない
		if (privateLog) {
			return;
		}
		if (list.Count == 0) {
			return;
		}
		// Only the newest entry is forwarded, with checkNew false, as a one-element list so
		// SetLog's trimming cannot touch the full list.
		SetLog(new List<ApiDef.bbs_commentData> {list[0]}, false);
	}

	public static void SetLastMessageID(int id) {
		// Lower or equal ids are ignored. A higher id refreshes the soliloquy display, is
		// persisted, and is then cached in memory.
		if (id > Instance._lastMessageId) {
			//表示を更新するため、独り言を再取得
			UIMenuBar.RenewSoliloquy();
			PlayerPrefsMgr.SetInt (PlayerPrefsMgr.eKey.LastMessageId, id);
			Instance._lastMessageId = id;
		}
	}
}
