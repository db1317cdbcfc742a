/*
 * Sets up one stage button on the map and opens the quest selection window from it. SetStageParam
 * is called with the button's index and stage data. It initialises references once, draws the path
 * line toward the previous sibling button, and picks sprites, touchability and progress text from
 * the progress entry for the current difficulty. OnReleaseBtn and WindowOpen write a stage id to
 * the shared quest data and create the quest window under UIRoot only when UIQuestManager has no
 * window open.
 */
using UnityEngine;

using static ApiDef;						// サーバー関係

//--- マップ上のステージボタン ----------

public class UIStageBtn : MonoBehaviour {
	private readonly string _tagLog = "StageBtn";
	private t_stageData _tStage;
	[SerializeField] private GameObject _questSelectPrefab;

	private UIQuestManager _qMgr;

	//--- そのステージ座標番号
	private int _btnID = -1;	// 初期値は未生成
	private Transform _lineTf;
	/// <summary>
	/// This is the sibling just before this button in the parent, and null for the first button.
	/// </summary>
	private Transform _prevStageTF;		// 前のステージ（パスの回転に使用）
	
	//--- 表示スプライト
	private UISprite _iconUnderSpr;	//--- ステージ位置表示スプライト (波紋等)
	private UISprite _iconBuildSpr;	//--- ステージボタン表示スプライト
	private UISprite _iconProgressSpr;	//--- ステージ進捗表示スプライト


	// 末尾に "01"(選択可) / "02"(未開放・新規) を付けて使用
	private readonly string SPRNAME_NOMAL_UNDER = "map_ticon_sita_nml";	
	/// <summary>
	/// SetStageParam appends "01" or "02" only to the build sprite names. The under sprite names
	/// are used exactly as they are.
	/// </summary>
	private readonly string SPRNAME_NOMAL_BUILD = "map_ticon_nml";
	private readonly string SPRNAME_BOSS_UNDER = "map_ticon_sita_boss";
	private readonly string SPRNAME_BOSS_BUILD = "map_ticon_boss";
	
	
	//----------------------------------------------------------------
	void Awake() {
	}

	//----------------------------------------------------------------
	void Start () {
	}

	//----------------------------------------------------------------
	void Update () {
	}

	//================================================================
	// 初期化
	//================================================================
	private void Init(int btnId) {
		// Init runs once, from the first SetStageParam. WindowOpen relies on the _qMgr set here.
		_qMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIQuestManager>();
		_lineTf = this.transform.Find("Line");
		
		_iconUnderSpr = GetComponent<UISprite>();
		_iconBuildSpr = this.transform.Find("Icon").gameObject.GetComponent<UISprite>();
		_iconProgressSpr = this.transform.Find("Progress").gameObject.GetComponent<UISprite>();	



		//--- 自分の配列数
		_btnID = btnId;
		
		//--- その前のステージ（0は無い）（Lineの回転に必要）
		if (_btnID > 0) {
			// The buttons are expected to be siblings ordered by id, so the child at index _btnID
			// - 1 is the previous stage.
			_prevStageTF = transform.parent.GetChild(_btnID - 1);
			_lineTf.gameObject.SetActive(true);
		} else {
			_prevStageTF = null;
			_lineTf.gameObject.SetActive(false);
		}

	}

	//================================================================
	// 引数をセットする
	//================================================================
	public void SetStageParam( int btnId, t_stageData tStage ) {
		//--- 初期化
		if (_btnID == -1) Init(btnId);

		// Because _btnID starts at -1, only the first call initialises; later calls keep the first
		// btnId and the references found then.
		_tStage = tStage;


		//--- 最初のステージは前のステージが無いのでパスを処理しない
		if( _prevStageTF != null ) {
			// The line is rotated to point from this button toward the previous one. With the
			// previous button at (0,100) and this one at (0,0), atan2(100, 0) gives 90 degrees.
			// Its width is the distance between them, for example 5 for an offset of (3,4).
			Vector3 pos = transform.localPosition;
			Vector3 prevpos = _prevStageTF.localPosition;
			
			//--- パスの回転
			_lineTf.localRotation =  Quaternion.Euler(0, 0,
				Mathf.Atan2(prevpos.y - pos.y, prevpos.x - pos.x) * Mathf.Rad2Deg);
			
			//--- パスの長さ
			UISprite lineSp2 = _lineTf.GetComponent<UISprite>();
			lineSp2.width = (int)Vector3.Distance(pos, prevpos);
		}
		
		//--- ステージ位置表示スプライト
		if(_tStage.is_boss == 0) {
			_iconUnderSpr.spriteName = SPRNAME_NOMAL_UNDER;
			_iconBuildSpr.spriteName = SPRNAME_NOMAL_BUILD;
			
		} else {
			_iconUnderSpr.spriteName = SPRNAME_BOSS_UNDER;
			_iconBuildSpr.spriteName = SPRNAME_BOSS_BUILD;
		}
		
		//--- ステージ進捗に応じた表示
		ApiDef.progress_listData progListData = _tStage.progress_data.Find(
			x=> x.difficulty_id == DataCommon.Data.Quest.DifficultyId);

		// Progress 0 and 3 use the "02" build sprite, and 1 and 2 use "01". Only 0 turns off the
		// collider and hides the progress text. Any other value is logged and leaves the build
		// sprite without a suffix and the collider as it was.
		switch (progListData.progress) {
		case 0:	// 未
			_iconBuildSpr.spriteName += "02";
			
			//--- タッチさせない
			gameObject.GetComponent<BoxCollider>().enabled = false;
			
			_iconProgressSpr.gameObject.SetActive(false);	// 非表示

			break;
			
		case 1: 	// 開始
			_iconBuildSpr.spriteName += "01";

			//--- タッチ可
			gameObject.GetComponent<BoxCollider>().enabled = true;
			
			_iconProgressSpr.gameObject.SetActive(true);	// 表示
			_iconProgressSpr.spriteName = "btn_quest_txt_cle";	// 文字をクリア済みへ
			
			break;
			
		case 2: 	// クリア済
			_iconBuildSpr.spriteName += "01";

			//--- タッチ可
			gameObject.GetComponent<BoxCollider>().enabled = true;
			
			_iconProgressSpr.gameObject.SetActive(true);	// 表示
			_iconProgressSpr.spriteName = "btn_quest_txt_com";	// 文字をコンプリート済みへ
			
			break;
		case 3: 	// 新規
			_iconBuildSpr.spriteName += "02";

			//--- タッチ可
			gameObject.GetComponent<BoxCollider>().enabled = true;
			_iconProgressSpr.gameObject.SetActive(true);
			_iconProgressSpr.spriteName = "btn_quest_txt_new";
			
			break;
		default:
			LanritecDebug.LogError("btn_" + _btnID + ": 進捗不正->" + progListData.progress, _tagLog);
			break;
		}
		
		//--- スプライトを最大サイズへ変更
		_iconUnderSpr.MakePixelPerfect();
		// Sizes are reset after the names change, so each sprite matches its new image.
		_iconBuildSpr.MakePixelPerfect();
		_iconProgressSpr.MakePixelPerfect();
		
	}
	
	//================================================================
	// ステージボタンクリック
	//================================================================
	public void OnReleaseBtn() {
		
		// While a story is not waiting for a trigger, the tap only advances the story message and
		// stops here. Otherwise the story is skipped and the window opens.
		if( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false) ) return;
		
		
		// ストーリー表示中
		if (!StoryBase.IsWaitTrigger) {
			StoryBase.MessageRelease();	// 画面クリック相当
			return;
		} else {
			StoryBase.Skip();
		}		

		
		//--- プレハブの指定
		if( _questSelectPrefab == null){
			LanritecDebug.LogError( "クエスト選択ウィンドウのプレハブが空", "QstBtn" );			
			return;
		}

		//--- クエスト用UIウィンドウ無ければを準備
		if ( _qMgr.QuestWindowInstace == null ) {

			// The shared StageId is written before the window is created, because UIQuest_Quest
			// reads it to build its quest list.
			DataCommon.Data.Quest.StageId = _tStage.stage_id;
			
			// A window is created only when none is open, so repeated taps do not stack windows.
			_qMgr.QuestWindowInstace = NGUITools.AddChild ( GameObject.FindGameObjectWithTag ( "UIRoot" ) , _questSelectPrefab );

			//--- クエストウィンドウを更新する
			UIQuestWindow questWindow = _qMgr.QuestWindowInstace.GetComponent<UIQuestWindow>();
			questWindow.Init ( _tStage );
		}
	}
	//================================================================
	// 指定ステージでクエストウィンドウを開く
	//================================================================
	public void WindowOpen(int targetStageID) {
		//--- プレハブの指定
		if( _questSelectPrefab == null){
			LanritecDebug.LogError( "クエスト選択ウィンドウのプレハブが空", "QstBtn" );			
			return;
		}

		//--- クエスト用UIウィンドウ無ければを準備
		if ( _qMgr.QuestWindowInstace == null ) {

			// Works like the tap path but with a stage id given by the caller, while Init still
			// receives this button's stage data.
			DataCommon.Data.Quest.StageId = targetStageID;
			
			_qMgr.QuestWindowInstace = NGUITools.AddChild ( GameObject.FindGameObjectWithTag ( "UIRoot" ) , _questSelectPrefab );

			//--- クエストウィンドウを更新する
			UIQuestWindow questWindow = _qMgr.QuestWindowInstace.GetComponent<UIQuestWindow>();
			questWindow.Init ( _tStage );
		}
	}
			
}
