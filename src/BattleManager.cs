/*
 * Holds the battle manager's fields and performs battle setup. Awake finds the controllers, loads
 * UI prefabs and decides between single play and multiplayer from the Photon room state. Init
 * reads battle data from one of three sources: tutorial data, server data, or data already held in
 * the manager. Init then builds per-wave enemy lists and de-duplicated lists of spine, background
 * and BGM names. It starts LoadAssetBundleAndInitializeData, which loads bundle groups one after
 * another and hands off to LoadingAssetBundle. SetEnemyPositionData picks an enemy formation from
 * the boss and enemy counts, and the room helpers map indices 0 to 3 to the host and three guests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class BattleManager : MonoBehaviour {

	#region variables
	/// <summary>
	/// Side index passed to the bundle loaders below.
	/// </summary>
	public const int PlayerSide = 0;
	public const int EnemySide = 1;
	public const int BattleUnitMax = 5;

	[SerializeField]
	private UnitData  _unitData;
	[SerializeField]
	private AbilityData _abilityData;
	[SerializeField]
	private PassiveSkillData _pskillData;
	[SerializeField]
	private ActiveSkillData _askillData;

	[Range(0.0f,2.0f)]
	public float TimeScale = 1.0f;

	public bool isNoSave;

	public BattleManager.State _state;

	public BattleManager.State _resumeState;

	public BattleManager.eTutoState _tuto_state;

	/// <summary>
	/// One inner list per wave, in wave order, filled by Init from the battle data.
	/// </summary>
	public List<List<Unit_Base.StageEnemyData>> AllWaveEnemys;
	public int NowWave;
	/// <summary>
	/// Replaced by the number of waves in Init.
	/// </summary>
	public int MaxWave = 1;
	public int PassageTurn;

	public GameObject SPChargeEnemys;

	public List<GameObject> PlayersList = new List<GameObject>();
	public List<GameObject> EnemysList = new List<GameObject>();

	//ポジションタイプ設定
	public BattleManager.PositionType _pType;

	/// <summary>
	/// Chosen by SetEnemyPositionData from the tables below and indexed by each enemy's position in
	/// EnemysList.
	/// </summary>
	public Vector3[] EnemyPositionData;
	/// <summary>
	/// A1_n is used when there is no boss and there are n enemies. Enemy x values are positive,
	/// while the player tables use negative x.
	/// </summary>
	private Vector3[] A1_1 = {new Vector3(3.5f, 0, 0)};
	private Vector3[] A1_2 = {new Vector3(3.5f, 0, 2), new Vector3(3.5f, 0 ,-2)};
	private Vector3[] A1_3 = {new Vector3(2, 0, 2), new Vector3(2, 0 ,-2), new Vector3(4.5f, 0 ,0)};
	private Vector3[] A1_4 = {new Vector3(2, 0, 0), new Vector3(3.25f, 0, 2.5f), new Vector3(3.25f, 0 ,-2.5f), new Vector3(4.5f, 0 ,0)};
	private Vector3[] A1_5 = {new Vector3(2, 0, 2), new Vector3(2, 0 ,-2), new Vector3(4.5f, 0 ,2), new Vector3(4.5f, 0 ,-2), new Vector3(3.25f, 0, 0)};
	
	/// <summary>
	/// A2_n is used when there is one boss among n enemies in total; the boss always sorts into the
	/// last slot.
	/// </summary>
	private Vector3[] A2_1 = {new Vector3(3.5f, 0, 0)};
	private Vector3[] A2_2 = {new Vector3(2, 0, 0), new Vector3(4.5f, 0 ,0)};
	private Vector3[] A2_3 = {new Vector3(2, 0, 2), new Vector3(2, 0 ,-2), new Vector3(4.5f, 0 ,0)};
	private Vector3[] A2_4 = {new Vector3(2, 0, 2), new Vector3(2, 0, 0), new Vector3(2, 0 ,-2), new Vector3(4.5f, 0 ,0)};
	
	/// <summary>
	/// Used for exactly two bosses. A3_3 is used when two bosses have companions.
	/// </summary>
	private Vector3[] A3_1 = {new Vector3(3.5f, 0, 2), new Vector3(3.5f, 0 ,-2)};
	private Vector3[] A3_3 = {new Vector3(2, 0, 2), new Vector3(2, 0 ,-2), new Vector3(4.5f, 0 ,2), new Vector3(4.5f, 0 ,-2), new Vector3(3.25f, 0, 0)};

	public PositionType Ptype { get {return _pType;} set {_pType = value;} }

	public Vector3[] PlayerFirstPosition = new Vector3[4];
	
	/// <summary>
	/// Player layouts mirror the enemy side with negative x.
	/// </summary>
	private Vector3[] PlayerPositionType1 = {new Vector3(-2, 0, 0)};
	private Vector3[] PlayerPositionType2 = {new Vector3(-3.25f, 0, 2), new Vector3(-3.25f, 0 ,-2)};
	private Vector3[] PlayerPositionType3 = {new Vector3(-2, 0, 2), new Vector3(-2, 0 ,-2), new Vector3(-4.5f, 0 ,0)};
	private Vector3[] PlayerPositionType4 = {new Vector3(-2, 0, 0), new Vector3(-3.25f, 0, 2.5f), new Vector3(-3.25f, 0 ,-2.5f), new Vector3(-4.5f, 0 ,0)};

	/// <summary>
	/// Character or unit IDs used for Tutorial1 and in local-data mode; -1 marks an unused slot.
	/// Init replaces the array with {1} for Tutorial1.
	/// </summary>
	public int[] PlayerID = {1, 2, 3};

	[SerializeField]
	public DataBattle.BattleData APIBattleData = new DataBattle.BattleData();
	[SerializeField]
	public DataBattle.BattleData TutorialBattleData = new DataBattle.BattleData();

	/* 対戦終了条件からの引数 */
	public int BattleEndTypeAttackCntNum;		//バトル終了条件の攻撃を受けた回数
	public float BattleEndTypeTimeCntNum;		//バトル終了条件の時間
	public BattleManager.BattleEndType _EndType;		//バトル終了条件
	public int TotalDamage;			//与ダメージ、自を含めた全員の合計
	public int PrevTotalDamage;
	public bool IsContinued;	// コンティニューが実施済みか

	private float PlayersAntiFastAll;
	private float EnemysAntiFastAll;
	private float PlayersFastAll;

	/* ストーリーカットイン用 */
	public BattleManager.StoryTimingType _STimingType;		//ストーリーカットインの受け取り

	public bool isDeadAllEnemy;

	/// <summary>
	/// These name and ID lists are created in Init and filled first with enemy entries, then with
	/// player entries in LoadingAssetBundle.
	/// </summary>
	private List<string> LoadAssetBundleSpineName; 
	public List<int> LoadAssetBundleCharID; 
	public List<string> LoadAssetBundleVoiceName; 
	private List<string> LoadAssetBundleBGName; 
	private List<string> LoadAssetBundleBGMName; 
	private PlayerController p_Con;
	private HateController h_Con;
	public GameObject UnitPrefab;
	public GameObject EnemyPrefab;
	private UIContinueWindow _cWindowIns;
	private UIBattlePauseWindow _pWindowIns;
	public GameObject ContinueWindowPrefab;
	public GameObject SpBtnPrefab;
	public GameObject SpBtnListObj;

	public GameObject KamihubukiPrefab;

	[SerializeField]
	private List<GameObject> attentionObj;
	[SerializeField]
	private GameObject flickObj;
	[SerializeField]
	private List<GameObject> applauseObj;
	
	private Fade TransitionFade;
	
	private bool isLastEnemy = false;

	public bool isInputPlayerAttackSelect = false;
	public int InputPlayerActiveSkillSelect;
	public List<Sprite> material_drops;

	private GameObject BattleStartCutIn;
	private GameObject BattleFailedCutIn;
	private GameObject BattleFinishCutIn;

	//母数が変わる可能性がある為Resumeの中でしか変更してはいけない
	private bool isEndSetChangeNextState = false;
	private bool isEndSetChangeNextPhaseState = false;
	private bool isResume = false;
	private GameObject _uiPauseWindowPref;

	public GameObject AttackTargetObjBT;
	
	public IEnumerator TimeLimitCoroutine;
	private bool isAttackCountDownEnd;

	public GameObject CombineAttackMainUnit;		//必殺技：連携時メインキャラ取得用リファレンス;
	private GameObject CombineTargetObj;			//必殺技：一時的ターゲット格納用リファレンス;
	public int CombinePlayerUnitCnt = 0;		//必殺技：対象味方数分のカウント;
	public int CombineEnemyUnitCnt = 0;			//必殺技：対象敵数分のカウント;
	public int RushEndCount = 0;				//連携：連撃時の全エフェクト終了カウント;
	public List<GameObject> CombineCutInDataUnit;			//必殺技カットインを保持しておくリスト;

	public List<GameObject> CombineAuraEffects;		//必殺技用のエフェクトのリストを受け取るリスト;
	public GameObject CombineLastEffect;			//必殺技を最後に出すエフェクト;
	public GameObject CombineDamageEffect;			//必殺技の連撃部分で敵側に表示するエフェクト;
	public GameObject CombineFontEffect;			//必殺技の演出上で出てくるエフェクトの一文字づつ;
	private GameObject AuraEffectAll1;				//必殺技の暗転用エフェクト格納;
	public GameObject CBBackGround;					//必殺技の暗転用エフェクト格納;

	public bool isCombineAttackReserve; //コンバイン実行中のフラグ

	public bool isNowPlayerAttack;      //プレイヤー攻撃中のフラグ

	public List<Unit> AttackUnit = new List<Unit>(); //攻撃対象
	public List<UnitATKData> UnitAttackDatas = new List<UnitATKData>();
	/// <summary>
	/// Holds each attacking unit's running attack coroutine, keyed by the unit.
	/// </summary>
	public Dictionary<Unit, IEnumerator> UnitAttackCoroutines = new Dictionary<Unit, IEnumerator>();
	
	/// <summary>
	/// Maps each player unit joining a combine attack to its target record, which keeps both the
	/// target unit and a position.
	/// </summary>
	public Dictionary<Unit, CombineTargetClass> CombineAttackPlayersUnits = new Dictionary<Unit, CombineTargetClass>();
	public List<Unit> CombineAttackEnemysUnits = new List<Unit>();
	private List<GameObject> AuraEffects = new List<GameObject>();
	private List<GameObject> DamageEffects = new List<GameObject>();

	public bool isNowCombineCutIn;    //コンバインカットイン中のフラグ
	public bool isNowCombineAttack;   //コンバイン攻撃中のフラグ
	
	public bool isNowActiveSkill;   //スキル使用中のフラグ
	public bool isNowResult;   //ダメージ計算中のフラグ

	[SerializeField]
	private float _TransformGauge;
	[SerializeField]
	public List<BattleManager.State> MultiPlayersState = new List<BattleManager.State>();

	[SerializeField]
	private int _HitCount;
	
	public float damage_coefficient;

	public int TotalDropCoin;
	public int ReqGetCoin;		// 取得コイン
	/// <summary>
	/// Awake adds three zeros to this list.
	/// </summary>
	private List<int> _reqBox = new List<int>();
	/// <summary>
	/// Created in Awake with three zero entries.
	/// </summary>
	private List<int> GetTresureList;

	public List<int> PlayerSelectEnemyTID = new List<int>();
	public int EnemyDefeatNum = 0;

	public List<GameObject> BossList = new List<GameObject>();

	public List<GameObject> CombineAttackJoinPlayers = new List<GameObject>();

	/* スタミナ */
	public int clear_stamina;		// クエストクリア時、消費したスタミナ

	public static SyvoraUIEventMgr SyvoraUIEvtMgr;

	public GameObject StageBG;

	public int EnemyId = 1000;

	public bool isAllStageLoad = false;

	private string _roomID;
	bool isAloneMulti = false;
	bool isBattlePhaseinit = false;

	private BattleManager.State NextStateToProductionReserve;
	public bool isDoubleCombo;
	public bool isMultiPlay;
	public int MyActorID;
	[HideInInspector]
	public PhotonManager p_Mgr;
	[HideInInspector]
	public PhotonRoomManager r_Mgr;
	public BattleManager.State UseHostOnlyNextState;
	public BattleManager.State UseGestOnlyBeforeState;
	public int RundumDamageSeed;
	public int RundumHealSeed;
	public int RundumCriticalSeed;
	public int RundumEnchantSeed;
	public int RundumLotUnitSeed;
	public int RundumEnemyMotionSeed;
	public int RundumEnemyAttackTypeSeed;
	public int RundumEnemyAttackTypeAttributeSeed;
	public GameObject SyncLoading;
	public bool isCombineAttackReady;
	public bool isAlreadyInputCombineButton;
	public bool MultiPlayQuestFailedFlg;
	private IEnumerator OneMoreRequestSendStateCoroutine;
	private bool StartMoreRequestCoroutine;
	public int MultiPlayerUseSkillIndex;
	private bool isFadeInNow;
	private IEnumerator NoAttackInputCountDownCorutine;
	public bool RushInputEndActiveUnit;
	public bool RushInputEndOtherUnit;
	private float TimeOutTime = 10f;
	public int InputCountDownTime = 10;

	/// <summary>
	/// Static, so it is shared by every instance. Any entry other than -1 makes LoadingAssetBundle
	/// use this array in place of PlayerID in local-data mode.
	/// </summary>
	public static int[] DebugPlayerID = {-1, -1, -1, -1};
	#endregion

	#region property
	public State state { get {return _state;} set {_state = value;} }
	public BattleManager.eTutoState tuto_state { get {return _tuto_state;} set {_tuto_state = value;} }
	public UnitData unitData { get {return _unitData;} }
	public AbilityData abilityData { get {return _abilityData;} }
	public PassiveSkillData PSkillData { get {return _pskillData;} }
	public ActiveSkillData ASkillData { get {return _askillData;} }
	public DataBattle.BattleData GetBattleData(){ return APIBattleData; }

	public BattleManager.BattleEndType EndType { get {return _EndType;} set {_EndType = value;} }
	public BattleManager.StoryTimingType STimingType { get {return _STimingType;} set {_STimingType = value;} }

	public int GetExStageId(){ return APIBattleData.ExtraQuestTypeId; }
	public int GetQuestTimeCount(){ return APIBattleData.QuestTimeCount; }
	public int GetStageDropCoin() { return APIBattleData.StageDropCoinNum; }

	public int GetBoxNumW() { return APIBattleData.BoxNum_w;}
	public int GetBoxNumB() { return APIBattleData.BoxNum_b;}
	public int GetBoxNumG() { return APIBattleData.BoxNum_g;}

	// バトルに参加する全WAVEの敵の数を取得する
	public int GetAllWaveEnemyCount()
	{
		// Adds up the enemy counts of every wave. For example, waves of 3, 2 and 1 enemies give 6.
		var total = 0;

		for( var i=0 ; i<APIBattleData.AllBattleData.Count ; i++ )
		{
			total += APIBattleData.AllBattleData[i].WaveEnemyData.Count;
		}

		return total;
	}

	// すべての敵を倒しているか判定を行います
	// 初期値と現在数が同じかどうかで判断を行います
	public bool IsDefeatAllEnemy()
	{
		// Exact equality, so a defeat count that runs past the total also returns false.
		return EnemyDefeatNum == GetAllWaveEnemyCount();
	}

	public float TransformGauge { get {return _TransformGauge;} }
	public int HitCount { get {return _HitCount;} }
	#endregion

	GameObject _uiBattleErrorWindowPref;

	void Awake()
	{
		// Attaches the UI event manager to this object; LoadAssetBundleAndInitializeData later
		// registers the active-skill handler on it.
		SyvoraUIEvtMgr = SyvoraUIEventMgr.MgrAddComponent (gameObject, true);

		// The loading indicator stays on until FinishConnecting runs, either at the end of
		// LoadingAssetBundle or on the error path below.
		Loading.StartConnecting(true);
		GameManager.BattleInitEndFlg = false;

		// These tagged objects must exist in the scene; if one is missing, GetComponent is called
		// on null and Awake throws.
		p_Con = GameObject.FindWithTag("PlayerController").GetComponent<PlayerController>();
		h_Con = GameObject.FindWithTag("HateController").GetComponent<HateController>();


		ContinueWindowPrefab = Resources.Load<GameObject>(Define.BATTLE_PREFAB_UI_PATH + "ContinueWindow");
		_uiPauseWindowPref = Resources.Load<GameObject>(Define.BATTLE_PREFAB_UI_PATH + "PauseWindow");
		_uiBattleErrorWindowPref = Resources.Load<GameObject>(Define.BATTLE_PREFAB_UI_PATH + "BattleErrorWindow");

		GameObject fadeObj = GameObject.Find("FadeCanvas");
		// Each child is assigned in turn, so the last child's Fade component is the one kept.
		foreach(Transform fadeChild in fadeObj.transform)
		{
			TransitionFade = fadeChild.GetComponent<Fade> ();
		}

		_state = BattleManager.State.InitGame;
		isNowResult = false;

		// The Photon manager is optional. Without it, the battle runs as single play.
		var pObj = GameObject.FindWithTag("PhotonManager");
		if(pObj != null)
		{
			p_Mgr = GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>();	//プレイヤーなのでログインしてるはず
		}

		if(p_Mgr != null)
		{
			// Joining a room switches to multiplayer and seeds one None state per seat.
			if(p_Mgr.GetinRoom == true)
			{
				isMultiPlay = true;
				r_Mgr = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>();
				InitMultiPlayer();
				_roomID = r_Mgr.RoomDetail.RoomID;
				MultiPlayersState = new List<State>();
				for (int i = 0; i < Define.MULTI_MAXPLAYER_NUM; i++)
				{
					MultiPlayersState.Add(State.None);
				}
			}
			else
			{
				// The manager exists but no room was joined, and the client state is not
				// PeerCreated. This counts as a connection error, and Awake returns early,
				// skipping the tutorial and reward setup below.
				if (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
				{
					BattleError();//エラー
					isMultiPlay = false;
					_state = BattleManager.State.Error;	//接続してないのでエラー
					Loading.FinishConnecting();
					return;
				}
				isMultiPlay = false;
			}
		}
		else
		{
			isMultiPlay = false;
		}

		// 初期化
		GetTresureList = new List<int>();
		for(int i = 0; i < 3; ++i)
		{
			GetTresureList.Add(0);
		}

		// Each tutorial mode starts from its own tutorial step. Other modes leave tuto_state
		// unchanged.
		if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
		{
			tuto_state = eTutoState.Tutorial1;
		}
		else if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
		{
			tuto_state = eTutoState.Tutorial50;
		}
		else if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
		{
			tuto_state = eTutoState.Tutorial55;
		}

		for(int i = 0; i < 3; ++i)
		{
			// 生成
			_reqBox.Add(0);
		}
	}

	// デストロイ時
	void OnDisable ()
	{
		// Clearing the flag and disconnecting Photon when the manager is disabled lets the next
		// battle start from a fresh state.
		GameManager.BattleInitEndFlg = false;
		if(p_Mgr != null)
		{
			p_Mgr.PhotonNetworkDisconnect();
		}
		isMultiPlay = false;
	}

	/// <summary>
	/// Example: three enemies with one boss give BossCount 1, and 3 - 1 = 2 selects A2_3. After
	/// sorting, the boss is last and stands at (4.5, 0, 0). Five enemies with no boss select A1_5.
	/// </summary>
	void SetEnemyPositionData()
	{
		EnemyPositionData = null;
		int BossCount = 0;

		BossList.Clear();

		for(int i = 0; i < EnemysList.Count; i++)
		{
			if(EnemysList[i].GetComponent<Unit>().isBoss)
			{
				BossList.Add(EnemysList[i]);
				BossCount++;
			}
		}

		switch(BossCount)
		{
		case 0:
			switch(EnemysList.Count)
			{
			case 1:
				EnemyPositionData = A1_1;
				break;
			case 2:
				EnemyPositionData = A1_2;
				break;
			case 3:
				EnemyPositionData = A1_3;
				break;
			case 4:
				EnemyPositionData = A1_4;
				break;
			case 5:
				EnemyPositionData = A1_5;
				break;
			}
			break;
		case 1:
			switch(EnemysList.Count - 1)
			{
			case 0:
				EnemyPositionData = A2_1;
				break;
			case 1:
				EnemyPositionData = A2_2;
				break;
			case 2:
				EnemyPositionData = A2_3;
				break;
			case 3:
				EnemyPositionData = A2_4;
				break;
			default:
				EnemyPositionData = A1_5;
				break;
			}
			break;
		case 2:
			// With exactly two bosses, A3_1 is kept only when they are the whole wave; any
			// companion switches to the five-slot A3_3.
			EnemyPositionData = A3_1;
			if(EnemysList.Count - 2 != 0)
			{
				EnemyPositionData = A3_3;
			}
			break;
		default:
			EnemyPositionData = A1_5;
			break;
		}

		//タゲ順を制定
		EnemysList = EnemysList
			.Select(a => a.gameObject)
			.OrderBy(t => t.GetComponent<Unit>().isBoss)
			.ToList();

		// The stable OrderBy places non-bosses first, in their previous order, and bosses last.
		// Each unit's default position is stored together with its placement.
		for(int i = 0; i < EnemysList.Count; i++)
		{
			EnemysList[i].transform.position = EnemyPositionData[i];
			EnemysList[i].GetComponent<Unit>().UnitDefaultPos = EnemyPositionData[i];
		}

	}
	/// <summary>
	/// Destroys the previous stage background first, then instantiates the new one at a fixed
	/// position. If the bundle gave nothing, it logs an error and leaves StageBG null.
	/// </summary>
	private void SetStageData( string stageFilename )
	{
		if( StageBG != null)
		{
			Destroy( StageBG );
		}
		
		//ステージのパスを取得
		StageBG = ABLoaderStageBG.SetAssetBundleLoadBG( stageFilename );
		
		if( StageBG != null )
		{
			StageBG = Instantiate(StageBG, transform.position, Quaternion.identity) as GameObject;
			StageBG.transform.position = new Vector3(0.0f, -1.85f, 8f);
			StageBG.transform.localScale = new Vector3(1f,1f,1f);
		}
		else
		{
			LanritecDebug.LogError("StageBG Instantiate is null !", "?");
		}
	}
	
	/// <summary>
	/// Only NullReferenceException and ArgumentException are caught and turned into the Error
	/// state. Any other exception type is caught silently, and execution continues to UpdateWave
	/// and loading.
	/// </summary>
	private void Init()
	{
		try
		{
			if( BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1
			   || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2
			   || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3  )
			{
				StoryBase.CreateStory(p_Con.UIRoot, false);
			}

			if  (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
			{
				// Tutorial1 always uses the serialized tutorial data, and its party is one unit
				// with ID 1.
				APIBattleData = TutorialBattleData;
				if( APIBattleData == null )
				{
					LanritecDebug.LogError("APIBattleData is null", "BattelManagerInit");
					_state = State.Error;
					return;
				}
				PlayerID = new int[1]; 
				PlayerID[0] = 1; 
			}
			else
			{
				if(!DataCommon.Data.Common.NotCommApi)
				{
					// The server path fails when the data is null or has no waves, because MaxWave
					// and the loops below depend on at least one wave.
					APIBattleData = DataBattle.BattleStart;

					if( APIBattleData == null || APIBattleData.AllBattleData.Count == 0 )
					{
						LanritecDebug.LogError("バトルデータのロード失敗", "BattelManager.Init");
						_state = BattleManager.State.Error;
						return;
					}

					EndType = APIBattleData.QuestEndType;
					if ( APIBattleData.RewardEndure != null )
					{
						// The attack-count end condition is the number of RewardEndure entries, or
						// 0 when there are none.
						BattleEndTypeAttackCntNum = APIBattleData.RewardEndure.Count;
					}
					else
					{
						BattleEndTypeAttackCntNum = 0;
					}
				}
			}

			MaxWave = APIBattleData.AllBattleData.Count;
			BattleEndTypeTimeCntNum = GetQuestTimeCount();
	
			AllWaveEnemys = new List<List<Unit_Base.StageEnemyData>>(MaxWave);

			LoadAssetBundleSpineName = new List<string>();
			LoadAssetBundleBGName = new List<string>();
			LoadAssetBundleBGMName = new List<string>();
			LoadAssetBundleCharID = new List<int>();
		
			// For each wave, every enemy's fields are copied into a new StageEnemyData. Each spine
			// name is added once, together with the first enemy ID that uses it.
			for(int k = 0; k < APIBattleData.AllBattleData.Count; k++)
			{
				{
					List<Unit_Base.StageEnemyData> WaveEnemyData = new List<Unit_Base.StageEnemyData>();
					AllWaveEnemys.Add(WaveEnemyData);
					for ( int j = 0; j < APIBattleData.AllBattleData[k].WaveEnemyData.Count; ++j )
					{

						var EnemyData = new Unit_Base.StageEnemyData();
						EnemyData.UnitMID = APIBattleData.AllBattleData[k].WaveEnemyData[j].UnitMID;
						EnemyData.Lv =  APIBattleData.AllBattleData[k].WaveEnemyData[j].Lv;
						EnemyData.isBoss =  APIBattleData.AllBattleData[k].WaveEnemyData[j].isBoss;
						EnemyData.Lerp =  APIBattleData.AllBattleData[k].WaveEnemyData[j].Lerp;
						EnemyData.LerpSkill =  APIBattleData.AllBattleData[k].WaveEnemyData[j].LerpSkill;

						AllWaveEnemys[k].Add(EnemyData);

						string unitBody = "";
						if ( !DataCommon.Data.Common.NotCommApi )
						{
							unitBody = DataMaster.mChar.Find(c => c.id == EnemyData.UnitMID).spine_name;
						}
						else
						{
							unitBody = unitData.param.Find(c => c.mUnitID == EnemyData.UnitMID).SpineAssetBundle;
						}

						if ( !LoadAssetBundleSpineName.Contains(unitBody) )
						{
							LoadAssetBundleSpineName.Add(unitBody);
							LoadAssetBundleCharID.Add(EnemyData.UnitMID);
						}
					}
					
					// Background and BGM names are also de-duplicated across waves. The optional
					// second BGM is collected only when it is non-empty.
					if ( !LoadAssetBundleBGName.Contains( APIBattleData.AllBattleData[k].StageBGname ) )
					{
						LoadAssetBundleBGName.Add( APIBattleData.AllBattleData[k].StageBGname );
					}

					if ( !LoadAssetBundleBGMName.Contains( APIBattleData.AllBattleData[k].StageBGM ) )
					{
						LoadAssetBundleBGMName.Add( APIBattleData.AllBattleData[k].StageBGM );
					}

					if ( !LoadAssetBundleBGMName.Contains( APIBattleData.AllBattleData[k].StageBGM2 )
						&& APIBattleData.AllBattleData[k].StageBGM2 != null && APIBattleData.AllBattleData[k].StageBGM2 != "" )
					{
						LoadAssetBundleBGMName.Add( APIBattleData.AllBattleData[k].StageBGM2 );
					}
				}
			}

			if(GetExStageId() == 1)
			{
				var rare_id = 1;
				
				// APIBattleData.RewardEndure[である] Waveデータ
				for(int i = 0; i < APIBattleData.RewardEndure.Count; ++i)
				{
					// RewardEndure.reward 報酬データ
					for(int j = 0; j < APIBattleData.RewardEndure[i].reward.Count; ++j)
					{
						ApiDef.t_rewardData iDrop = APIBattleData.RewardEndure[i].reward[j];
						DataMaster.Item iDropItem = DataMaster.GetItemData( iDrop.Item_type_id, iDrop.Item_id );
						
						if(rare_id < iDropItem.m_rare_id)
						{
							rare_id = iDropItem.m_rare_id;
						}
					}
				}
			}
			
			if(BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1)
			{
				// Extra quest type 2 reads its damage coefficient from the quest data. If that
				// data is missing, it falls back to a PlayerPrefs value that defaults to 0.35.
				if   ( APIBattleData.ExtraQuestTypeId == 2 )
				{
					if(DataCommon.Data.Quest.ExtraQuestData != null)
					{
						damage_coefficient = DataCommon.Data.Quest.ExtraQuestData.damage_coefficient;
					}
					else
					{
						damage_coefficient = PlayerPrefs.GetFloat("damage_coefficient", 0.35f);
					}
				}
			}
		}
		catch (Exception e)
		{
			if(e is NullReferenceException || e is ArgumentException)
			{
				LanritecDebug.LogError("バトルデータ初期化失敗 Error:" + e.ToString() ,"?");
				_state = State.Error;
				return;
			}
		}

		// The wave is shown one-based; for example, NowWave 0 with 3 waves gives 1 of 3.
		p_Con.UpdateWave(this,(NowWave + 1), MaxWave);
		_state = State.InitFromAssetBundle;
		StartCoroutine(LoadAssetBundleAndInitializeData());
	}
	
	/// <summary>
	/// Each bundle group increments the shared load counter, then waits for its own loader, so the
	/// groups load strictly one after another.
	/// </summary>
	IEnumerator LoadAssetBundleAndInitializeData()
	{
		// ステージBGのロード
		LanritecAssetBundleManager.LoadAssetBundleCount++;
		yield return StartCoroutine( ABLoaderStageBG.LoadAssetBundleBG( LoadAssetBundleBGName ) );

		// ステージBGMのロード
		LanritecAssetBundleManager.LoadAssetBundleCount++;
		yield return StartCoroutine( ABLoaderStageBGM.LoadAssetBundleBGM( LoadAssetBundleBGMName ) );

		// スキル使用ボイス
		LanritecAssetBundleManager.LoadAssetBundleCount++;
		yield return StartCoroutine( ABLoaderSkillUseVoice.LoadAssetBundleSkillUseVoice( LoadAssetBundleCharID ) );
		
		// スキルオノマトペ
		LanritecAssetBundleManager.LoadAssetBundleCount++;
		yield return StartCoroutine( ABLoaderMigawariEffectUI
		                             .LoadAssetBundleMigawariEffectUI( BattleManager.PlayerSide ) );
		
		// 技名画像UI
		LanritecAssetBundleManager.LoadAssetBundleCount++;
		yield return StartCoroutine( ABLoaderNameChangeEffectUI
		                             .LoadAssetBundleNameChangeEffectUI( BattleManager.PlayerSide ) );


		// Tutorial1 uses its own starting BGM call; every other mode uses index 0.
		if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
		{
			BattleFuncEffectSE.Instance.SoundPlayBGM(1,0);
		}
		else
		{
			BattleFuncEffectSE.Instance.SoundPlayBGM( 0 );
		}
		
		// The active-skill UI message is connected to ActiveSkillPlayerAttack before the remaining
		// loading starts.
		SyvoraUIEvtMgr.SetFunc_MessageEvent(BattleActiveSkillUIEvent.ACTIVESKILL_ATTACK, ActiveSkillPlayerAttack);

		// 残りの読み込み(サウンド・ボイス・Spine)とユニット生成、PhaseStartへ
		yield return StartCoroutine(LoadingAssetBundle());
	}

	/// <summary>
	/// アクティブスキルUIからの攻撃（メッセージイベント BattleActiveSkillUIEvent.ACTIVESKILL_ATTACK）
	/// </summary>
	/// <param name="skillIndex">スキル番号</param>
	public void ActiveSkillPlayerAttack(int skillIndex)
	{
		// Skill input is ignored when there is no controller or no active unit.
		if (p_Con == null || p_Con.GetActiveUnit() == null)
			return;
		p_Con.UseActiveSkill(skillIndex);
	}

	public UISprite GetFaceIcon(int idx)
	{
		return p_Con.UnitIconList[idx].GetComponent<UISpButton>().CharIconTexture;
	}

	/// <summary>
	/// Index 0 is the host and 1 to 3 are guests; any other index returns null. This reads r_Mgr,
	/// which Awake sets only in multiplayer.
	/// </summary>
	public PhotonRoomManager.InRoomPlayerData GetInRoomData(int idx)
	{
		PhotonRoomManager.InRoomPlayerData pRoomData = null;
		if (idx == 0) 
		{ 
			pRoomData = r_Mgr.HostPlayer.PlayerData; 
		} 
		else if (idx == 1) 
		{ 
			pRoomData = r_Mgr.GuestPlayer1.PlayerData;  
		}
		else if (idx == 2)
		{
			pRoomData = r_Mgr.GuestPlayer2.PlayerData;
		}
		else if (idx == 3)
		{
			pRoomData = r_Mgr.GuestPlayer3.PlayerData;
		}
		Debug.Log("GetInRoomData idx  = " + idx);
		return pRoomData;
	}

	/// <summary>
	/// Uses the same index mapping as GetInRoomData, but returns the whole player entry instead of
	/// its PlayerData.
	/// </summary>
	public PhotonRoomManager.InRoomPlayer GetInRoomProfile(int idx)
	{
		PhotonRoomManager.InRoomPlayer profile = null;
		if (idx == 0) 
		{ 
			profile = r_Mgr.HostPlayer; 
		} 
		else if (idx == 1) 
		{ 
			profile = r_Mgr.GuestPlayer1;  
		}
		else if (idx == 2)
		{
			profile = r_Mgr.GuestPlayer2;
		}
		else if (idx == 3)
		{
			profile = r_Mgr.GuestPlayer3;
		}

		return profile;
	}

	/// <summary>
	/// A non-master client is never counted as alone. The master is alone when guest 1 has no data
	/// or its actor ID is 1 or less.
	/// </summary>
	public void CheckIsAloneMulti()
	{
		if(!p_Mgr.GetisMasterClient)
		{
			isAloneMulti = false;
		}
		else
		{
			if(r_Mgr.GuestPlayer1.PlayerData == null)
			{
				isAloneMulti = true;
			}
			else
			{
				isAloneMulti = r_Mgr.GuestPlayer1.PlayerData.ActorID <= 1;
			}
		}
	}

	public bool IsAloneMulti()
	{
		return isAloneMulti;
	}
}
