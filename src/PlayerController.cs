/*
 * Runs the battle HUD and turns player input into battle actions, using the BattleManager it finds
 * by tag in Start. Taps choose or clear an enemy target. The attack, active-skill, SP and combine
 * (transform) buttons either change BattleManager and the active Unit directly, or in multiplayer
 * send Photon RPCs that carry player and enemy indices. The same component also refreshes the
 * chain, total-damage, transform-gauge, coin, treasure, wave and rush-timing displays. Most
 * handlers read b_Mgr and the child widgets that Start resolves, and many read the unit stored by
 * SetActiveUnit, so they rely on Start and SetActiveUnit having run. Update polls the total-damage
 * fade-out and the skill-button hold timer every frame, and several visual changes are undone
 * later by delayed coroutines.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using static DataCommon;
using static ApiDef;

/// <summary>
/// プレイヤーの操作兼HUDリスナーコントローラ
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Unit the HUD currently drives. Only SetActiveUnit writes it and GetActiveUnit returns it.
    /// The rush, transform, attack and skill handlers call GetComponent on it right away, so they
    /// expect SetActiveUnit to have stored a unit first.
    /// </summary>
    [SerializeField]
    private GameObject _activePlayerUnit;
    /// <summary>
    /// Scene references wired in the Inspector. The methods below only show, hide or restyle them.
    /// TargetMarker is the exception: PushScreen destroys it and puts a freshly instantiated marker
    /// in its place each time a new target is chosen.
    /// </summary>
    public GameObject UIRoot;
    public GameObject TopUI;
    public GameObject BottomUI;
    public GameObject CinemaUI;
    public GameObject AttackButton;
    public GameObject AttackButtonBack;
    /// <summary>
    /// Per-slot arrays indexed by active-skill slot. ActiveSkillInit indexes them with the active
    /// unit's activeSkillAbility indices, so each array needs at least as many entries as a unit
    /// has active skills. ActiveSkillInit shows the panel through the first icon's parent only,
    /// while its tutorial branch hides each icon's parent.
    /// </summary>
    public UISprite[] ActiveSkillIcon;
    public UISprite[] ActiveSkillBlack;
    public UISprite[] ActiveSkillLight;
    public BoxCollider[] ActiveSkillCol;
    public GameObject PauseButton;
    public GameObject TimeLine;
    public GameObject ChatPanel;
    public GameObject AutoButton;
    public GameObject SpeedChangeButton;
    public GameObject TargetMarker;
    public GameObject SpMask;
    /// <summary>
    /// Unit whose SP move was started by OnSpPush and that is waiting for OnSpRelease to call
    /// SpAttack. It is null when no SP press is pending.
    /// </summary>
    public Unit UseSpUnit;
    public bool isShooterBulletNow;
    public GameObject MultiChatUI;
    public GameObject InputCountDownLabel;

    /// <summary>
    /// Resolved in Start from the object tagged BattleManager. Nearly every method below
    /// dereferences it, so they depend on Start having run first.
    /// </summary>
    private BattleManager b_Mgr;

    /// <summary>
    /// Player icons. SetCharaSpReady and GetCharaRushUI index this list by the unit's position in
    /// b_Mgr.PlayersList, so the two lists must be in the same order.
    /// </summary>
    public List<GameObject> UnitIconList = new List<GameObject>();

    /// <summary>
    /// Exposed through ManualType and reset to A every time the component is enabled, whatever the
    /// Inspector holds.
    /// </summary>
    [SerializeField]
    private eManualType _ManualType= eManualType.A;
    public enum eManualType
    {
        A,
        B
    }

    /// <summary>
    /// Root of the chain display. Start finds its 'Chain Value' label, its 'Scale BG' child and
    /// that child's integer and fractional labels by exact name, so renaming those children breaks
    /// the lookups.
    /// </summary>
    [SerializeField]
    private GameObject _chainObj;
    private UILabel _chainValueLbl;
    private GameObject _chainScaleObj;
    private UILabel _chainScaleIntLbl;
    private UILabel _chainScaleFrcLbl;
    /// <summary>
    /// Multiplier last shown on the chain display. EnableChainValue replays the scale tween and
    /// rewrites the labels only when a new value differs from this one, and DisableChainValue puts
    /// it back to 1.
    /// </summary>
    private float _damageScale = 1f;

    [SerializeField]
    private GameObject _transformGaugeObj;
    /// <summary>
    /// Slider whose 0..1 value represents the transform gauge. SetTFGaugeValue adds gauge points
    /// divided by 1000 to it, and InitTransformButton treats 1 or more as full.
    /// </summary>
    public UISlider _transformGaugeSlider;
    private GameObject _transformGaugeMaxObj;
    [SerializeField]
    private GameObject _transformGaugeMaxParticle;
    /// <summary>
    /// Tween player on the gauge object. Its tweenGroup chooses which group Play runs, and after
    /// the first fill SetTFGaugeValue leaves it set to group 3.
    /// </summary>
    private  UIPlayTween _transformChargeAnime;

    // Transform(Combine)ボタン変形時
    [SerializeField]
    public GameObject _transformReserveObject;
    [SerializeField]
    public GameObject _transformObjectMask;
    [SerializeField]
    public GameObject _transformObjectThumb;

    /// <summary>
    /// Coin counter. Start sets it up at 0, and SetEnableUICoinValue calls SetUp again on each
    /// change.
    /// </summary>
    [SerializeField]
    private Counter _coinValue;
    /// <summary>
    /// Treasure labels indexed by rarity in SetEnableUITresureValue, so the rarity passed in must
    /// be a valid index here.
    /// </summary>
    [SerializeField]
    private List<UILabel> _tresureValue;

    public static bool TransformAttackModeDebugParam = true;

    /// <summary>
    /// Icon next to _waveLabel. UpdateWave switches its sprite between time_sita and battle_sita
    /// according to the battle's end type.
    /// </summary>
    [SerializeField]
    private UISprite _extraInfoObj;
    [SerializeField]
    private UILabel _extraInfoLabel;
    /// <summary>
    /// Waveのテキスト
    /// </summary>
    [SerializeField]
    private UILabel _waveLabel;
    /// <summary>
    /// ボスゲージObj
    /// </summary>
    [SerializeField]
    private GameObject _bossLifeGauge;


    /// <summary>
    /// ラッシュ演出パーティクル
    /// </summary>
    [SerializeField]
    private GameObject _RushPerfect;
    /// <summary>
    /// Like _RushPerfect, the _RushGreat, _RushGood and _RushBad fields are overwritten in Awake
    /// whatever the Inspector holds. They are the templates for the Great, Good and Miss timing
    /// grades.
    /// </summary>
    [SerializeField]
    private GameObject _RushGreat;
    [SerializeField]
    private GameObject _RushGood;
    [SerializeField]
    private GameObject _RushBad;

    /// <summary>
    /// ゲージの形成開始パーティクル
    /// </summary>
    private GameObject _RushRefIn;
    /// <summary>
    /// ゲージの形成終わりパーティクル
    /// </summary>
    private GameObject _RushRefEnd;

    /// <summary>
    /// 特訓場演出パーティクル
    /// </summary>
    private GameObject _RushPerfectRef;

    /// <summary>
    /// アイコンごとのゲージ形成開始
    /// </summary>
    [SerializeField]
    private GameObject _RushIconInHeartIn;
    /// <summary>
    /// Each In/End pair is loaded in Awake. SetRushEffectType picks a pair by the active unit's
    /// TimingEffectType string, and the Maru pair serves as the fallback.
    /// </summary>
    [SerializeField]
    private GameObject _RushIconInHeartEnd;
    [SerializeField]
    private GameObject _RushIconInHorrorIn;
    [SerializeField]
    private GameObject _RushIconInHorrorEnd;
    [SerializeField]
    private GameObject _RushIconInKobushiIn;
    [SerializeField]
    private GameObject _RushIconInKobushiEnd;
    [SerializeField]
    private GameObject _RushIconInSiteIn;
    [SerializeField]
    private GameObject _RushIconInSiteEnd;
    [SerializeField]
    private GameObject _RushIconInStarIn;
    [SerializeField]
    private GameObject _RushIconInStarEnd;
    [SerializeField]
    private GameObject _RushIconInMaruIn;
    [SerializeField]
    private GameObject _RushIconInMaruEnd;

    /// <summary>
    /// Two SkillBox components in separate roles. SkillBox is the detail panel a long press opens,
    /// and SkillName is the name banner that UseActiveSkill shows.
    /// </summary>
    [SerializeField]
    private SkillBox SkillBox;
    [SerializeField]
    private SkillBox SkillName;
    public GameObject SpCutinObj;
    public SpecialData SpData;

    [SerializeField]
    private GameObject TotalDamageObj;
    /// <summary>
    /// Digit labels ordered from the ones place upward. UpdateTotalDamage fills label i with digit
    /// i of the total, then hides leading zeros starting from the top label.
    /// </summary>
    [SerializeField]
    private List<UILabel> TotalNumObj;
    /// <summary>
    /// Seconds left before the total-damage display fades out. It is set to 1 whenever the total
    /// changes and counts down each frame while the total is positive.
    /// </summary>
    private float damageTimer;
    /// <summary>
    /// True once the fade-out animation has started. It keeps that animation to one play per idle
    /// period and stops RemoveTotalDamage from hiding the object mid-animation.
    /// </summary>
    private bool is_damage_removing;

    /// <summary>
    /// 攻撃ボタンの状態
    /// </summary>
    public enum eAttackButtonState
    {
        Enable,
        Disable,
        NowPress
    }

    /// <summary>
    /// Set by the first tap during ProductionWaitPhaseStart, so SkipStartPhase is requested only
    /// once for the life of this component.
    /// </summary>
    private bool SkipBattleStartPhase;

    // 白閃光演出用オブジェクト
    public GameObject SpecialBGCamera1;
    public GameObject SpecialBGCamera2;
    public GameObject SpecialBGCamera3;
    public GameObject WhiteFlash;

    //フリック演出用
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;
    /// <summary>
    /// Longest press, in seconds, that FlickCheckAttackButton still treats as a flick. GetDirection
    /// applies its own 0.25-second limit instead.
    /// </summary>
    private readonly float FLICK_THRESHOLD_TIME = 0.5f;
    /// <summary>
    /// Seconds since the current press began. TapAndFlick adds to it each time it runs and zeroes
    /// it on press and on release.
    /// </summary>
    private float FlickTimeDeltatime;
    /// <summary>
    /// Auto-mode flag, saved under the PlayerPrefs key isAutoMode as 0 or 1. While it is true,
    /// SetAttackButton's Enable case returns without touching the button.
    /// </summary>
    public bool isAutoModeRPG;

    // スキルボタン長押し用
    private bool is_push_skill;
    private float hold_timer;
    private int push_skill_idx;

    /// <summary>
    /// BattleManagerの参照プロパティ
    /// </summary>
    public BattleManager BattleMgr
    {
        get { return b_Mgr; }
    }

    /// <summary>
    /// 操作マニュアルの参照プロパティ
    /// </summary>
    public eManualType ManualType
    {
        get { return _ManualType; }
        set { _ManualType = value; }
    }

    /// <summary>
    /// TransformButtonの参照プロパティ
    /// </summary>
    public GameObject TransformGaugeObj
    {
        get { return _transformGaugeObj; }
    }

    /// <summary>
    /// ボスゲージ
    /// </summary>
    public GameObject BossLifeGauge
    {
        get { return _bossLifeGauge; }
    }

    #region UNITYイベント

    /// <summary>
    /// 有効化された際に呼ばれる
    /// </summary>
    void OnEnable()
    {
        // BottomUI以外のタッチを伝播させる
        UICamera.fallThrough = gameObject;

        // 操作マニュアル初期化
        _ManualType = eManualType.A;
    }
    
    /// <summary>
    /// スクリプトが使えなくなると、OnDisableが呼ばれます。
    /// </summary>
    private void OnDisable()
    {
        // BottomUI以外のタッチを伝播させないようにする
        UICamera.fallThrough = null;
    }

    /// <summary>
    /// Loads all rush particle prefabs before Start and before any rush method runs. Every path
    /// comes from one folder under the battle UI prefab path. The loaded objects are used only as
    /// templates that the rush methods copy with Instantiate.
    /// </summary>
    private void Awake()
    {
        _RushIconInHeartIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_heart_in");
        _RushIconInHeartEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_heart_ed");

        _RushIconInHorrorIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_horror_in");
        _RushIconInHorrorEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_horror_ed");

        _RushIconInKobushiIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_kobushi_in");
        _RushIconInKobushiEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_kobushi_ed");

        _RushIconInSiteIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_site_in");
        _RushIconInSiteEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_site_ed");

        _RushIconInStarIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_star_in");
        _RushIconInStarEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_star_ed");

        _RushIconInMaruIn = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_maru_in");
        _RushIconInMaruEnd = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_maru_ed");

        // The four grade templates loaded here replace whatever was assigned to their serialized
        // fields.
        _RushPerfect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_txt_par");
        _RushGreat = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_txt_great");
        _RushGood = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_txt_good");
        _RushBad = ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "unity_btn_rush/" + "Eff_btn_rush_txt_bad");
    }

    #endregion

    #region UIパーツの自動取得
    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Start()
    {
        // インスタンスを取得
        b_Mgr = GameObject.FindWithTag ("BattleManager").GetComponent<BattleManager> ();
        // A missing BattleManager component is only logged. The method does not return, and the
        // rest of Start still dereferences b_Mgr.
        if(b_Mgr == null)
        {
            LanritecDebug.LogError("BattelManager is Null","?");
        }

        // シーンロード後のHUDパーツを取得する
        _chainValueLbl = _chainObj.transform.Find("Chain Value").gameObject.GetComponent<UILabel>();
        // Transform.Find matches child names exactly and returns null for a missing child, in
        // which case the following .gameObject throws before the remaining widgets are resolved.
        _chainScaleObj = _chainObj.transform.Find("Scale BG").gameObject;
        _chainScaleIntLbl = _chainScaleObj.transform.Find("Scale Integer Value").gameObject.GetComponent<UILabel>();
        _chainScaleFrcLbl = _chainScaleObj.transform.Find("Scale fractional Value").gameObject.GetComponent<UILabel>();
        _transformGaugeSlider = _transformGaugeObj.GetComponent<UISlider>();
        _transformGaugeMaxObj = _transformGaugeObj.transform.Find("GaugeMax").gameObject;
        _transformChargeAnime = _transformGaugeObj.GetComponent<UIPlayTween>();

        // 倍速・オートの設定を読み込む
        ChangeSpeed(true);
        // With InitLoad true, both calls restore the saved speed and auto settings instead of
        // toggling them. They run after b_Mgr is assigned because both read b_Mgr.isMultiPlay.
        ChangeRPGAutoMode(true);

        // バトル画面の調整
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            // Tutorial 1 locks the pause button and also hides the transform gauge. Tutorials 2
            // and 3 only lock pause here.
            PauseButton.GetComponent<BoxCollider>().enabled = false;
            _transformGaugeObj.SetActive(false);
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
            PauseButton.GetComponent<BoxCollider>().enabled = false;
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
        {
            PauseButton.GetComponent<BoxCollider>().enabled = false;
        }

        // In multiplayer, pause and auto are unavailable on every client. The pause sprite gets
        // the same 75,75,75 tint used for the tutorials, the speed button is enlarged to 1.1, and
        // the chat UI is shown.
        if(b_Mgr.isMultiPlay)
        {
            // ポーズコンポーネント禁止
            PauseButton.GetComponent<BoxCollider>().enabled = false;
            PauseButton.GetComponent<UISprite>().color = new Color32(75, 75, 75, 255);
            // オートコンポーネント禁止
            AutoButton.SetActive(false);
            // スピードコンポーネントスケール変更
            SpeedChangeButton.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            // チャット表示
            MultiChatUI.SetActive(true);
        }

        // For the three tutorials the collider was already disabled above, so the new effect of
        // this block is the grey tint.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
        {
            PauseButton.GetComponent<BoxCollider>().enabled = false;
            PauseButton.GetComponent<UISprite>().color = new Color32(75, 75, 75, 255);
        }

        // コインのカウンターを設定
        _coinValue.SetUp(0, 99999999, 0.0f, 0);

    }

    #endregion

    #region UNITY更新系
    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    void Update ()
    {
        // トータルダメージ更新
        UpdateTotalDamage();
        //スキルボタン長押しチェック
        SkillButtonLongPushCheck();
    }

    /// <summary>
    /// 画面に押した際に呼ばれるイベント
    /// </summary>
    /// <param name="isDown"></param>
    void OnPress (bool isDown)
    {
        // 一時停止中は処理しない
        if (LanritecTimeScale.Instance.IsPause ())
            return;

        //画面押し演出と行動を起こす
        if (isDown)
            PushScreen ();
    }

    /// <summary>
    /// Public entry point that runs PushScreen directly. It skips OnPress's pause check and its
    /// press-down filter.
    /// </summary>
    public void OnPressCheck ()
    {
        PushScreen ();
    }
    #endregion

    #region 画面上タップの演出をする

    /// <summary>
    /// UIを非表示にして戦闘シーンを見えるようにしている
    /// </summary>
    public void SetUIDisable()
    {
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// トータルダメージの表示を更新する
    /// 一定時間値が変動しない場合は表示を消す
    /// </summary>
    public void UpdateTotalDamage()
    {
        // ダメージが0の場合更新処理はおこなわない
        if(b_Mgr.TotalDamage <= 0)
        {
            // While the total is zero or below, the timer is not decremented and no fade-out can
            // start.
            return;
        }
        // タイマーの更新
        damageTimer -= Time.deltaTime;

        // 数値の更新
        if (b_Mgr.TotalDamage != b_Mgr.PrevTotalDamage)
        {
            // タイマーリセット
            damageTimer = 1.0f;

            // トータルダメージ表示用オブジェクトを表示開始
            TotalDamageObj.SetActive(true);

            // ダメージ値を更新
            int digit = 10;
            // digit starts at 10, so label i receives (total % 10^(i+1)) / 10^i. For example, a
            // total of 4075 on five labels gives 5, 7, 0, 4, 0 from the ones place up. Digits
            // beyond the label count are not shown.
            for (int i = 0; i < TotalNumObj.Count; i++)
            {
                TotalNumObj[i].text = (b_Mgr.TotalDamage % digit / (digit / 10)).ToString();
                TotalNumObj[i].enabled = true;
                digit *= 10;
            }
            // Walks down from the highest label and hides each "0" until the first non-zero digit.
            // For 4075 on five labels only the top 0 is hidden, and the inner 0 stays visible
            // because the loop has already stopped.
            for (int i = TotalNumObj.Count - 1; i >= 0; i--)
            {
                if (TotalNumObj[i].text == "0")
                {
                    // 最上位の桁を非アクティブにする
                    TotalNumObj[i].enabled = false;
                }
                else
                {
                    // 0でない場合ループから抜ける
                    break;
                }
            }
            
            // トータルダメージ更新アニメーション再生
            TotalDamageObj.GetComponent<Animator>().Play("TotalDamageIn", 0, 0.0f);

            // 最後に更新した値を保存
            b_Mgr.PrevTotalDamage = b_Mgr.TotalDamage;

            // コンボ消滅演出フラグを折る
            is_damage_removing = false;
        }

        // トータルダメージが表示されてから一秒間、値に変動がなかった場合
        if (damageTimer <= 0.0f && !is_damage_removing)
        {
            // トータルダメージ削除アニメーション開始
            TotalDamageObj.GetComponent<Animator> ().Play ("TotalDamageOut", 0, 0.0f);

            // コンボ消滅演出フラグを立てる
            is_damage_removing = true;
        }
    }

    /// <summary>
    /// トータルダメージを強制的に非表示にする際に呼ばれる
    /// </summary>
    public void RemoveTotalDamage()
    {
        // 演出中でなければ非表示にする
        if (TotalDamageObj.activeSelf && !is_damage_removing)
            TotalDamageObj.SetActive (false);

        // タイマーを0にセットする
        damageTimer = 0.0f;
        // トータルダメージをゼロにする
        b_Mgr.TotalDamage = 0;
    }

    /// <summary>
    /// SP突撃
    /// </summary>
    /// <param name="unit"></param>
    public void OnSpPush (Unit unit)
    {
        // Ignored while paused, outside BattlePhase and PlayerAttackSelectPhase, or for a dead
        // unit.
        if (LanritecTimeScale.Instance.IsPause ()) return;
        if (b_Mgr._state != BattleManager.State.BattlePhase && b_Mgr._state != BattleManager.State.PlayerAttackSelectPhase) return;
        if (unit.isDead) return;
        // When the unit's SP is ready, the SP attack move starts at once. The SP attack itself
        // fires only from OnSpRelease, through UseSpUnit.
        if (unit.IsSpOK ())
        {
            // SP突撃SE
            LanritecSndChannel.Instance.PlaySE (LanritecSndEnum.eName.se_ui_bt_007, LanritecSndGroup.eSubGroup.Non);
            // With no target yet, the unit takes BattleManager's next attack enemy so the move has
            // a destination.
            if (unit.AttackTargetObj == null)
            {
                unit.AttackTargetObj = b_Mgr.GetNextAttackEnemy();
            }
            unit.StartMoveUnitAttackAnimation (unit.AttackTargetObj, Unit_Base.eAttackMoveCategory.SPAttackMove, unit.SpAbility);
            // The SP-ready icon is cleared and the phase moves to SPAttackPhase before the unit
            // becomes the HUD's active unit. SetActiveUnit also refreshes the skill panel for it.
            SetCharaSpReady (unit.gameObject, false);
            b_Mgr.ChangeStatePhase (BattleManager.State.SPAttackPhase, false);

            SetActiveUnit (unit.gameObject);

            // SetActiveUnit has just switched this unit's turn icon on, and this line switches it
            // off again for the SP attack.
            unit.GetComponent <Unit>().SetEnableTurnIcon (false);

            UseSpUnit = unit;
        }
    }

    /// <summary>
    /// SPボタン準備完了状態で離した際に発火
    /// </summary>
    public void OnSpRelease ()
    {
        // Does nothing unless OnSpPush accepted a press. Clearing UseSpUnit turns a second release
        // into a no-op.
        if (UseSpUnit != null)
        {
            UseSpUnit.SpAttack ();
            UseSpUnit = null;
        }
    }

    /// <summary>
    /// 画面のタップ演出を行なう
    /// </summary>
    void PushScreen ()
    {

        // Taps are ignored until battle initialisation has finished, and throughout tutorial 1.
        if (!GameManager.BattleInitEndFlg) return;

        // 1ボタン対応
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
            return;

        // 戦闘開始前のフェーズをスキップ
        if (b_Mgr._state == BattleManager.State.ProductionWaitPhaseStart && SkipBattleStartPhase == false)
        {
            // The first tap during the opening production asks BattleManager to skip it. The flag
            // prevents repeat requests, and the same tap goes on to target selection below.
            b_Mgr.SkipStartPhase ();
            SkipBattleStartPhase = true;
        }

        // 画面上のカメラから見たタップ位置に向けて、レイを飛ばす
        RaycastHit[] hit = GetTapPointRay ();
        // Null means the ray hit no collider.
        if (hit == null) return;


        // ★マルチバトルの場合★
        // 操作している自キャラが全滅している場合、
        // タップによる操作を禁止する。
        if (b_Mgr.isMultiPlay)
        {
            // In multiplayer, the tap returns only when every unit this client owns is dead. The
            // loop breaks at the first living unit and returns only on reaching the last index
            // without finding one. An empty list skips the loop and lets the tap through.
            var myPlayerList = b_Mgr.GetMyUnit();
            for (int i = 0; i < myPlayerList.Count; i++)
            {
                if(!myPlayerList[i].GetComponent<Unit>().isDead)
                {
                    break;// 誰かが生存している場合ブレイク
                }
                else if( i == (myPlayerList.Count -1))
                {
                    return;// 全滅していた場合リターン
                }
            }
        }


        // カメラから遠い順にオブジェクトを並び替え
        var order_hit = from a in hit orderby a.distance descending, a.distance select a;
        // Sorts the hits by distance with the farthest first, so an enemy behind other colliders
        // on the ray is checked before nearer objects.
        hit = order_hit.ToArray();

        // Only the first EnemyUnit hit met during a targeting phase is handled, and the method
        // returns after it, so one tap changes at most one target.
        for (int i = 0; i < hit.Length; i++)
        {
            // 敵オブジェクト(EnemyUnit)に当たっていた場合に、ターゲットを切り替える
            if (hit[i].collider.CompareTag("EnemyUnit"))
            {
                // ターゲット選択中/バトル中の場合
                if (b_Mgr._state == BattleManager.State.PlayerAttackSelectPhase || b_Mgr._state == BattleManager.State.BattlePhase)
                {

                    // ★マルチバトルの場合★
                    if (b_Mgr.isMultiPlay)
                    {
                        // 同じターゲットだった場合、ターゲット解除
                        if (hit[i].transform.gameObject == b_Mgr.AttackTargetObjBT)
                        {
                            // Tapping the current target clears it. The master client is sent a
                            // null unit ID together with this client's multi position and master
                            // flag.
                            b_Mgr.AttackTargetObjBT = null;

                            // ホストに向けてターゲットの変更情報を送る
                            b_Mgr.GetComponent<PhotonView>().RPC("SendChangeTargetToHost", PhotonTargets.MasterClient, (int)b_Mgr.r_Mgr.MyMultiPosition, null, b_Mgr.p_Mgr.GetisMasterClient);

                            // ターゲット表示を削除
                            if (TargetMarker != null)
                                Destroy(TargetMarker);

                            // ユニットのターゲット表示を解除
                            hit[i].transform.gameObject.GetComponent<Unit>().EmphasisIcon(false);

                            // セレクトのSE再生
                            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_009, LanritecSndGroup.eSubGroup.Non);
                        }

                        // 違うターゲットだった場合、ターゲット変更
                        else
                        {
                            // ターゲット表示が存在していたら削除
                            if (TargetMarker != null)
                                Destroy(TargetMarker);

                            // ターゲットエフェクト生成
                            TargetMarker = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_target"), this.transform.position, Quaternion.identity) as GameObject;
                            // The marker is parented to the enemy's canvas object, placed 3 units
                            // along x and half the canvas's local y downward, and scaled to 45.
                            // For example, a canvas at local y 200 puts the marker at local y
                            // -100.
                            TargetMarker.transform.parent = hit[i].transform.GetComponent<Unit>()._CnvsObj.transform;
                            TargetMarker.transform.localPosition = new Vector3(3.0f, -(TargetMarker.transform.parent.transform.localPosition.y / 2.0f), 0.0f);
                            TargetMarker.transform.localScale = new Vector3(45.0f, 45.0f, 1.0f);

                            // ユニットのターゲットオブジェクトを更新
                            b_Mgr.AttackTargetObjBT = hit[i].transform.gameObject;

                            // ユニットのターゲット表示を当てたターゲットに設定
                            hit[i].transform.gameObject.GetComponent<Unit>().EmphasisIcon(true);

                            // Tells the master client the new target's UnitID together with this
                            // client's position, so the choice is recorded on the host.
                            b_Mgr.GetComponent<PhotonView>().RPC("SendChangeTargetToHost", PhotonTargets.MasterClient, (int)b_Mgr.r_Mgr.MyMultiPosition, b_Mgr.AttackTargetObjBT.GetComponent<Unit>().Param.UnitID, b_Mgr.p_Mgr.GetisMasterClient);

                            // セレクトのSE再生
                            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_009, LanritecSndGroup.eSubGroup.Non);
                        }
                    }

                    // ★シングルバトルの場合★
                    else
                    {
                        // 同じターゲットだった場合、ターゲット解除
                        if (hit[i].transform.gameObject == b_Mgr.AttackTargetObjBT)
                        {
                            // Single play mirrors the multiplayer branch without the RPC, and
                            // plays no select sound effect when a target is cleared.
                            b_Mgr.AttackTargetObjBT = null;

                            // ターゲット表示を削除
                            if (TargetMarker != null)
                                Destroy(TargetMarker);

                            // ユニットのターゲット表示を解除
                            hit[i].transform.gameObject.GetComponent<Unit>().EmphasisIcon(false);
                        }

                        // 違うターゲットだった場合、ターゲット変更
                        else
                        {
                            // ターゲット表示が存在していたら削除
                            if (TargetMarker != null)
                                Destroy(TargetMarker);
                            
                            // ターゲットエフェクト生成
                            TargetMarker = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_target"), this.transform.position, Quaternion.identity) as GameObject;
                            TargetMarker.transform.parent = hit[i].transform.GetComponent <Unit> ()._CnvsObj.transform;
                            TargetMarker.transform.localPosition = new Vector3(3.0f, -(TargetMarker.transform.parent.transform.localPosition.y / 2.0f), 0.0f);
                            TargetMarker.transform.localScale = new Vector3(45.0f, 45.0f, 1.0f);

                            // ユニットのターゲットオブジェクトを更新
                            b_Mgr.AttackTargetObjBT = hit[i].transform.gameObject;

                            // ユニットのターゲット表示を当てたターゲットに設定
                            hit[i].transform.gameObject.GetComponent<Unit>().EmphasisIcon(true);

                            // セレクトのSE再生
                            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_009, LanritecSndGroup.eSubGroup.Non);
                        }
                    }

                    return;
                }
            }
        }
    }

    void InstanceInputTimingEffect()
    {
    }

    #endregion

    #region タップ情報取得

    /// <summary>
    /// 画面上のカメラから見て、タップ位置に飛ばしたレイの接触情報を取得する
    /// </summary>
    /// <returns></returns>
    RaycastHit[] GetTapPointRay()
    {
        // With exactly two touches the ray uses the second touch's position; in every other case
        // it uses Input.mousePosition.
        int touchCount = Input.touchCount;
        Vector3 pos;
        if (touchCount != 2) pos = Input.mousePosition;
        else pos = Input.touches [1].position;

        // タッチしたオブジェクトが当たったかどうかを確かめるためのRayを発射する
        Ray ray = Camera.main.ScreenPointToRay (pos);
        // RaycastAll returns hits in no set order, which is why PushScreen sorts them. An empty
        // result is turned into null so callers test for one condition.
        RaycastHit[] hit = Physics.RaycastAll (ray);
        if (hit.Length == 0)
            return null;
        return hit;
    }

    /// <summary>
    /// 画面上のタップ情報を取得する
    /// </summary>
    /// <returns></returns>
    public Vector3? GetTapPosition()
    {
        // Returns the world point of the first hit tagged BGCollider, or null when the ray misses
        // or hits no background collider.
        var hit = GetTapPointRay();
        if (hit == null) return null;
            foreach (var v in hit)
                if (v.collider.CompareTag("BGCollider"))
                    return v.point;
        return null;
    }
    #endregion

    #region ユニットの切り替え描画

    /// <summary>
    /// ユニットの切り替え描写を行う
    /// </summary>
    /// <param name="obj"></param>
    public void SetActiveUnit(GameObject obj)
    {
        // A null object is ignored, leaving the previous active unit and skill panel in place.
        if (obj == null) return;

        // ターンアイコン表示を有効化
        obj.GetComponent<Unit> ().SetEnableTurnIcon (true);

        // Stored before ActiveSkillInit runs, because ActiveSkillInit reads the unit back through
        // GetActiveUnit.
        _activePlayerUnit = obj;

        ActiveSkillInit ();
    }

    /// <summary>
    /// 操作しているユニットを取得する
    /// </summary>
    /// <returns></returns>
    public GameObject GetActiveUnit()
    {
        return _activePlayerUnit;
    }
    #endregion

    #region  ポーズボタン処理

    /// <summary>
    /// Button callbacks. Both pass InitLoad as false, so each press toggles or cycles the setting.
    /// </summary>
    public void ChangeRPGAutoModeUI ()
    {
        ChangeRPGAutoMode ();
    }
    public void ChangeSpeedModeUI()
    {
        ChangeSpeed ();
    }

    /// <summary>
    /// オートモード切り替え
    /// HUD「Auto」ボタンからの情報を反映
    /// true:AUTOモードon false:AUTOモードoff
    /// </summary>
    public void ChangeRPGAutoMode (bool InitLoad = false)
    {
        // Three outcomes. Tutorials 1 and 2 and multiplayer force auto off and disable the button
        // without saving. An initial load restores the isAutoMode preference and writes it back.
        // Any other call flips the flag and saves the new value.
        var spriteOff = AutoButton.GetComponent<UISprite>();
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 || b_Mgr.isMultiPlay)
        {
            AutoButton.GetComponent<BoxCollider>().enabled = false;
            isAutoModeRPG = false;
            spriteOff.spriteName = "btn_auto_off";
        }
        else if (InitLoad)
        {
            // A stored 1 (any non-zero value) restores auto on with the btn_auto sprite. A missing
            // key reads as -1 and, like a stored 0, turns auto off and saves 0.
            var strText = PlayerPrefs.GetInt("isAutoMode", -1);
            if (strText != -1)
            {
                if (strText == 0)
                {
                    isAutoModeRPG = false;
                    spriteOff.spriteName = "btn_auto_off";
                    PlayerPrefs.SetInt("isAutoMode", 0);
                }
                else
                {
                    isAutoModeRPG = true;
                    spriteOff.spriteName = "btn_auto";
                    PlayerPrefs.SetInt("isAutoMode", 1);
                }
            }
            else
            {
                isAutoModeRPG = false;
                spriteOff.spriteName = "btn_auto_off";
                PlayerPrefs.SetInt("isAutoMode", 0);
            }
        }
        else if (isAutoModeRPG)
        {
            isAutoModeRPG = false;
            spriteOff.spriteName = "btn_auto_off";
            PlayerPrefs.SetInt("isAutoMode", 0);
        }
        else
        {
            // Turning auto on also disables the attack button. Turning it off leaves the button as
            // it is.
            isAutoModeRPG = true;
            spriteOff.spriteName = "btn_auto";
            PlayerPrefs.SetInt("isAutoMode", 1);
            SetAttackButton(eAttackButtonState.Disable);
        }

    }

    /// <summary>
    /// 倍速表示
    /// HUD「Speed」ボタンからの情報を反映
    /// </summary>
    public void ChangeSpeed(bool InitLoad = false)
    {
        // Returns with no speed button or while the time scale is paused. The pause check runs
        // after the sprite lookup but before any change.
        if (SpeedChangeButton == null) return;
        var spriteOff = SpeedChangeButton.GetComponent<UISprite>();

        if (LanritecTimeScale.Instance.IsPause())
            return;

        // Tutorials 1 and 2 and multiplayer guests are held at time scale 1 with the button
        // disabled. A guest's speed then changes only through ChangeGameSpeedMultiGest.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 ||
            (b_Mgr.isMultiPlay && b_Mgr.p_Mgr.GetisMasterClient == false))
        {
            LanritecTimeScale.Instance.SetTimeScale(1.0f);
            SpeedChangeButton.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            if (InitLoad)
            {
                if (!b_Mgr.isMultiPlay)
                {
                    // The saved float is compared exactly with 1.0, 1.1, 1.25 and 1.5 to choose
                    // the sprite. Any other stored value is still applied as the time scale, but
                    // the sprite is left unchanged.
                    var strText = PlayerPrefs.GetFloat("isChangeSpeed", -1);
                    if (strText != -1)
                    {
                        if (strText == 1.0f)
                            spriteOff.spriteName = "btn_baisoku_off";
                        else if (strText == 1.1f)
                            spriteOff.spriteName = "btn_baisoku_01";
                        else if (strText == 1.25f)
                            spriteOff.spriteName = "btn_baisoku_02";
                        else if (strText == 1.5f)
                            spriteOff.spriteName = "btn_baisoku_03";
                        LanritecTimeScale.Instance.SetTimeScale(strText);
                        PlayerPrefs.SetFloat("isChangeSpeed", strText);
                    }
                    else
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.0f);
                        spriteOff.spriteName = "btn_baisoku_off";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.0f);
                    }
                }
                else
                {
                    // A multiplayer host always starts at normal speed, whatever is saved, and
                    // nothing is written to PlayerPrefs here.
                    spriteOff.spriteName = "btn_baisoku_off";
                    LanritecTimeScale.Instance.SetTimeScale(1.0f);
                }
            }
            else
            {
                // HUDでの倍速変更は主に等速、1.1倍、1.25倍、1.5倍を想定
                if(!b_Mgr.isMultiPlay)
                {
                    // Single play cycles 1.0, 1.1, 1.25, 1.5 and back to 1.0, keyed on an exact
                    // match of UnityEngine.Time.timeScale. If the current scale matches none of
                    // these, the press changes nothing.
                    if (UnityEngine.Time.timeScale == 1.0f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.1f);
                        spriteOff.spriteName = "btn_baisoku_01";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.1f);
                    }
                    else if (UnityEngine.Time.timeScale == 1.1f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.25f);
                        spriteOff.spriteName = "btn_baisoku_02";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.25f);
                    }
                    else if (UnityEngine.Time.timeScale == 1.25f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.5f);
                        spriteOff.spriteName = "btn_baisoku_03";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.5f);
                    }
                    else if (UnityEngine.Time.timeScale == 1.5f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.0f);
                        spriteOff.spriteName = "btn_baisoku_off";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.0f);
                    }
                }
                else
                {
                    // A guest cannot change the speed. This repeats the guest guard above for the
                    // toggle path.
                    if (b_Mgr.p_Mgr.GetisMasterClient == false)
                    {
                        return;
                    }
                    // マルチの場合はホストが変更せざるを得ない
                    float targetTimeScale = 0.0f;
                    // The host cycles only 1.0, 1.1, 1.25 and back to 1.0. If timeScale matches
                    // none of these, targetTimeScale stays 0 and 0 is still sent, which
                    // ChangeGameSpeedMultiGest ignores.
                    if (UnityEngine.Time.timeScale == 1.0f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.1f);
                        spriteOff.spriteName = "btn_baisoku_01";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.1f);
                        targetTimeScale = 1.1f;
                    }
                    else if (UnityEngine.Time.timeScale == 1.1f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.25f);
                        spriteOff.spriteName = "btn_baisoku_02";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.25f);
                        targetTimeScale = 1.25f;
                    }
                    else if (UnityEngine.Time.timeScale == 1.25f)
                    {
                        LanritecTimeScale.Instance.SetTimeScale(1.0f);
                        spriteOff.spriteName = "btn_baisoku_off";
                        PlayerPrefs.SetFloat("isChangeSpeed", 1.0f);
                        targetTimeScale = 1.0f;
                    }
                    
                    // Sent to PhotonTargets.Others, so the host applies its change locally above
                    // and only the guests run the RPC.
                    b_Mgr.GetComponent<PhotonView>().RPC("SendChangeGameSpeedToGest", PhotonTargets.Others, targetTimeScale);
                }

            }
        }
    }

    /// <summary>
    /// マルチにおいて、倍速変更をゲスト側に保存処理
    /// </summary>
    /// <param name="TimeSpeed"></param>
    public void ChangeGameSpeedMultiGest(float TimeSpeed)
    {
        // Acts only on 1.1, 1.25 and 1.0, the host's cycle values. Any other speed, such as 1.5 or
        // the 0 sent for an unmatched scale, leaves the guest's speed and sprite unchanged.
        var spriteOff = SpeedChangeButton.GetComponent<UISprite>();
        if (TimeSpeed == 1.1f)
        {
            LanritecTimeScale.Instance.SetTimeScale(TimeSpeed);
            spriteOff.spriteName = "btn_baisoku_01";
        }
        else if(TimeSpeed == 1.25f)
        {
            LanritecTimeScale.Instance.SetTimeScale(TimeSpeed);
            spriteOff.spriteName = "btn_baisoku_02";
        }
        else if (TimeSpeed == 1.0f)
        {
            LanritecTimeScale.Instance.SetTimeScale(TimeSpeed);
            spriteOff.spriteName = "btn_baisoku_off";
        }
    }

    /// <summary>
    /// 下部UIの表示切り替え
    /// </summary>
    /// <param name="isEnable"></param>
    public void EnableDisableUIBottom(bool isEnable)
    {
        BottomUI.SetActive(isEnable);
    }

    /// <summary>
    /// 上部UIの表示切り替え
    /// </summary>
    /// <param name="isEnable"></param>
    public void EnableDisableUITOP(bool isEnable)
    {
        TopUI.SetActive(isEnable);
    }

    #endregion
    #region 【ラッシュ】対戦技
    /// <summary>
    /// ラッシュの演出を開始する
    /// ラッシュアイコンを有効化する
    /// </summary>
    public void EnableRushGageIn (GameObject target)
    {

        // Skipped while the active unit is in its combo attack without SP ready. The active unit
        // is read here without a null check.
        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.ComboAttack && !GetActiveUnit().GetComponent<Unit>().IsSpOK())
        {
            return;
        }

        // Old start and end effects are destroyed first, so a single rush gauge effect pair exists
        // at a time.
        Destroy (_RushRefEnd);
        Destroy (_RushRefIn);

        // Creates a new _RushRefIn copy matched to the active unit's state and effect type.
        SetRushEffectType (true);

        // Places the effect at the target's position plus its BoxCollider center, or at the active
        // unit's when no target is given. Whichever object is used must have a BoxCollider.
        if(target != null)
            _RushRefIn.transform.position = target.transform.position + target.GetComponent<BoxCollider>().center;
        else
            _RushRefIn.transform.position = GetActiveUnit().GetComponent<Unit>().transform.position + GetActiveUnit().GetComponent<BoxCollider>().center;

        // Rewinds the copy's particle systems. After 0.25 seconds a delayed action pauses whatever
        // _RushRefIn holds at that moment, freezing the effect on that frame.
        RestartRushRefInpParticle ();
        StartCoroutine (LanritecUtil.Instance.DelayAction (0.25f, () =>
        {
            StopRushRefInpParticle ();
        }));
    }

    /// <summary>
    /// Pauses every ParticleSystem among the objects GetAllChildren returns for _RushRefIn. Objects
    /// without one are skipped.
    /// </summary>
    private void StopRushRefInpParticle ()
    {
        if (_RushRefIn == null) return;

        List<GameObject> allChild = _RushRefIn.GetAllChildren ();

        foreach (var v in allChild)
        {
            if (v.GetComponent<ParticleSystem> () != null)
            {
                v.GetComponent<ParticleSystem> ().Pause ();
            }
        }
    }

    private void RestartRushRefInpParticle ()
    {
        if (_RushRefIn == null) return;

        List<GameObject> allChild = _RushRefIn.GetAllChildren ();

        foreach (var v in allChild)
        {
            if (v.GetComponent<ParticleSystem> () != null)
            {
                // Simulate with time 0 and both flags true restarts the system and its children
                // from the beginning without advancing time.
                v.GetComponent<ParticleSystem> ().Simulate (0.0f, true, true);
            }
        }
    }

    /// <summary>
    /// 現在操作しているユニット及びSP状態に応じて、ラッシュのエフェクトを変更する
    /// </summary>
    /// <param name="isCreateRushIn"></param>
    private void SetRushEffectType (bool isCreateRushIn = false)
    {
        // Only a unit in combo attack with SP ready gets an effect chosen by
        // Param.TimingEffectType. Every other case, and any unlisted type string, uses the Maru
        // templates. The flag stores an In copy in _RushRefIn or an End copy in _RushRefEnd and
        // leaves the other field untouched.
        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.ComboAttack && GetActiveUnit().GetComponent<Unit>().IsSpOK())
        {
            switch (GetActiveUnit().GetComponent<Unit>().Param.TimingEffectType)
            {
                // For example, TimingEffectType "rush_star" with isCreateRushIn false copies
                // _RushIconInStarEnd into _RushRefEnd.
                case "rush_heart":
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInHeartIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInHeartEnd);
                    break;
                case "rush_horror":
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInHorrorIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInHorrorEnd);
                    break;
                case "rush_kobushi":
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInKobushiIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInKobushiEnd);
                    break;
                case "rush_site":
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInSiteIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInSiteEnd);
                    break;
                case "rush_star":
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInStarIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInStarEnd);
                    break;
                default:
                    if (isCreateRushIn == true)
                        _RushRefIn = Instantiate (_RushIconInMaruIn);
                    else
                        _RushRefEnd = Instantiate (_RushIconInMaruEnd);
                    break;
            }
        }
        else
        {
            if (isCreateRushIn == true)
                _RushRefIn = Instantiate(_RushIconInMaruIn);
            else
                _RushRefEnd = Instantiate(_RushIconInMaruEnd);
        }
    }

    /// <summary>
    /// ラッシュを発動可能状態を変化させる
    /// ゲージパーティクルを発生させる
    /// </summary>
    public void EnableRushGauge (GameObject target)
    {
        // そもそも自ユニットが現在存在しない
        if (GetActiveUnit() == null)
            return;

        // 現在操作しているユニットが必殺技状態且つ、必殺技を使用できない場合
        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.ComboAttack && !GetActiveUnit().GetComponent<Unit>().IsSpOK())
            return;

        // 現在操作しているユニットが妨害状態である場合（現状使用されていない）
        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.Skill)
            return;

        //統合技カットインだった場合
        if (b_Mgr.state == BattleManager.State.CombineCutInPhase)
            return;

        //統合技だった場合
        if (b_Mgr.state == BattleManager.State.CombineAttackPhase)
            return;

        //統合技だった場合
        if (b_Mgr.state == BattleManager.State.CombineAttackFinishStartPhase)
            return;

        //統合技だった場合
        if (b_Mgr.state == BattleManager.State.CombineAttackEndCheckPhase)
            return;

        //統合技だった場合
        if (b_Mgr.state == BattleManager.State.CombineFinishPhase)
            return;

        //統合技だった場合
        if (b_Mgr.state == BattleManager.State.CombineAttackFinishPhase)
            return;

        // 現在操作しているユニットが敵ユニットである場合
        if (GetActiveUnit().GetComponent <Unit>().isEnemy)
            return;

        // ★マルチバトルの演出で重要な箇所★
        // 自分が今操作していないユニットを
        // 誰かが動かした場合は、ラッシュゲージを出さない処理
        // ラッシュゲージを出してしまうと、エラーが発生してゲームが止まってしまう
        if (b_Mgr.isMultiPlay && b_Mgr.isGetActiveUnitisMyUnit() == false)
            return;

        // In tutorial 1 the gauge stays hidden until tuto_state reaches Tutorial12, compared by
        // the enums' integer order.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 &&
            (int)b_Mgr.tuto_state < (int)BattleManager.eTutoState.Tutorial12)
            return;

        // Reached only when every guard above has passed, so BattleManager's tutorial hook runs
        // only when a gauge will actually be shown.
        b_Mgr.TutorialRushStartInterrupt();


        // Enables the attack button for rush input. In auto mode SetAttackButton returns without
        // changing it.
        SetAttackButton(PlayerController.eAttackButtonState.Enable, true);

        // 古いラッシュゲージのエフェクトを削除する
        Destroy(_RushRefEnd);
        // The start effect from EnableRushGageIn is removed as well. Only an end effect is then
        // created and placed on the target's collider center, in the same way EnableRushGageIn
        // places its start effect.
        Destroy(_RushRefIn);

        // 操作ユニットの状態に応じて、ゲージ発動時のエフェクトを変更する
        SetRushEffectType(false);


        // ゲージ終わりのエフェクトの位置を設定する
        if (target != null)
            _RushRefEnd.transform.position = target.transform.position + target.GetComponent<BoxCollider>().center;
        else
            _RushRefEnd.transform.position = GetActiveUnit().GetComponent<Unit>().transform.position + GetActiveUnit().GetComponent<BoxCollider>().center;
    }

    /// <summary>
    /// ラッシュ発動可能範囲外になったので、状態を元に戻す
    /// </summary>
    public void DisableRushGauge(Unit unit,bool isNoPush = false)
    {

        // 現在操作しているユニットが必殺技状態且つ、必殺技を使用できない場合
        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.ComboAttack && !GetActiveUnit().GetComponent<Unit>().IsSpOK())
        {
            // Same combo-without-SP guard as the other rush methods, and it likewise needs an
            // active unit to exist.
            return;
        }

        // Object.Destroy takes effect at the end of the frame, so the reads of _RushRefEnd below
        // still see the object and can copy its position.
        Destroy(_RushRefEnd);

        // isNoPush removes the end effect but skips the timing grade display.
        if (isNoPush == true)
            return;

        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 &&
            (int)b_Mgr.tuto_state < (int)BattleManager.eTutoState.Tutorial12)
            return;


        // lastTiming Perfect, Great, Good and Miss map to _RushPerfect, _RushGreat, _RushGood and
        // _RushBad. Any other value shows no grade.
        if (unit.lastTiming == Unit.eTiming.Perfect)
        {
            _RushPerfectRef = Instantiate(_RushPerfect);
            // Without an end effect, the grade copy keeps the position stored in its template.
            if(_RushRefEnd != null)
                _RushPerfectRef.transform.position = new Vector3(_RushRefEnd.transform.position.x, _RushRefEnd.transform.position.y, _RushRefEnd.transform.position.z);
        }
        else if (unit.lastTiming == Unit.eTiming.Great)
        {
            _RushPerfectRef = Instantiate(_RushGreat);
            if (_RushRefEnd != null)
                _RushPerfectRef.transform.position = new Vector3(_RushRefEnd.transform.position.x, _RushRefEnd.transform.position.y, _RushRefEnd.transform.position.z);
        }
        else if (unit.lastTiming == Unit.eTiming.Good)
        {
            _RushPerfectRef = Instantiate(_RushGood);
            if (_RushRefEnd != null)
                _RushPerfectRef.transform.position = new Vector3(_RushRefEnd.transform.position.x, _RushRefEnd.transform.position.y, _RushRefEnd.transform.position.z);
        }
        else if (unit.lastTiming == Unit.eTiming.Miss)
        {
            _RushPerfectRef = Instantiate(_RushBad);
            if (_RushRefEnd != null)
                _RushPerfectRef.transform.position = new Vector3(_RushRefEnd.transform.position.x, _RushRefEnd.transform.position.y, _RushRefEnd.transform.position.z);
        }

    }

    /// <summary>
    /// Shows the timing grade at the unit's attack target's collider center rather than at the
    /// gauge end effect, so unit.AttackTargetObj must be set.
    /// </summary>
    public void EnableTimingUI(Unit unit)
    {
        // 古いラッシュゲージのエフェクトを削除する
        Destroy(_RushRefEnd);

        if (unit.lastTiming == Unit.eTiming.Perfect)
        {
            _RushPerfectRef = Instantiate(_RushPerfect);
        }
        else if (unit.lastTiming == Unit.eTiming.Great)
        {
            _RushPerfectRef = Instantiate(_RushGreat);
        }
        else if (unit.lastTiming == Unit.eTiming.Good)
        {
            _RushPerfectRef = Instantiate(_RushGood);
        }
        else if (unit.lastTiming == Unit.eTiming.Miss)
        {
            _RushPerfectRef = Instantiate(_RushBad);
        }

        // When lastTiming matches no grade, _RushPerfectRef still refers to the previous grade
        // copy, which is moved here if it still exists.
        if (_RushPerfectRef != null)
        {
            _RushPerfectRef.transform.position = unit.AttackTargetObj.transform.position + unit.AttackTargetObj.GetComponent<BoxCollider>().center;
        }
    }

    #endregion

    #region 【コンボ】
    /// <summary>
    /// 倍率を増加させる
    /// </summary>
    /// <param name="value">攻撃回数</param>
    /// <param name="damageScale">ダメージ増加率</param>
    public void EnableChainValue(int value, float damageScale)
    {
        // Tween group 0 plays on every call to animate the count. Group 1 and the scale labels
        // update only when the multiplier changes.
        _chainObj.SetActive(true);
        _chainValueLbl.text = value.ToString();
        _chainObj.GetComponent<UIPlayTween>().tweenGroup = 0;
        _chainObj.GetComponent<UIPlayTween>().Play(true);
        if (damageScale != _damageScale)
        {
            _chainObj.GetComponent<UIPlayTween>().tweenGroup = 1;
            _chainObj.GetComponent<UIPlayTween>().Play(true);
            _chainScaleObj.SetActive(true);
            _damageScale = damageScale;
            // The multiplier is split into an integer label and one truncated decimal digit. For
            // example, 1.35 shows 1 and 3, and 2.0 shows 2 and 0.
            int integer = (int)_damageScale;
            int fractional = (int)((_damageScale - integer) * 10);

            _chainScaleIntLbl.text = integer.ToString();
            _chainScaleFrcLbl.text = fractional.ToString();
        }
    }

    /// <summary>
    /// 倍率を非表示
    /// </summary>
    public void DisableChainValue()
    {
        // Resets the cached multiplier to 1, so the next EnableChainValue with any other scale
        // shows the scale panel again, while a call with exactly 1 keeps it hidden.
        _chainObj.SetActive(false);
        _chainScaleObj.SetActive(false);
        _chainScaleIntLbl.text = _chainScaleFrcLbl.text = "0";
        _damageScale = 1;
    }
    #endregion
    #region 【変身ゲージ管理】
    /// <summary>
    /// TFゲージが最大値1000にした際の状態 
    /// </summary>
    private bool _isTFable = false;

    /// <summary>
    /// Ｃｈａｒａｃｔｅｒ（ＴＦ）ボタンの処理
    /// ゲージを加算させる
    /// </summary>
    public void PlayTFChargeAnimation()
    {
        // Plays whichever tween group is currently selected, and only while the gauge is not full.
        if(_isTFable == false)
        {
            _transformChargeAnime.Play(true);
        }

    }
    /// <summary>
    /// Adds value/1000 to the slider, so 1000 gauge points fill it. For example, a value of 250
    /// adds 0.25.
    /// </summary>
    public void SetTFGaugeValue(float value)
    {
        value = value / 1000.0f;
        _transformGaugeSlider.value = _transformGaugeSlider.value + value;
        if (_isTFable == false)
        {
            // The first time the slider reaches 1, this plays the max sound effect, shows the max
            // marker, plays tween group 2 and leaves group 3 selected. Later increases play
            // nothing until ReSetTFGaugeValue clears _isTFable.
            if (_transformGaugeSlider.value >= 1.0f)
            {
                // MAX時のSE
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_016_s, LanritecSndGroup.eSubGroup.Non);

                _transformGaugeMaxObj.SetActive(true);
                _isTFable = true;
                _transformChargeAnime.tweenGroup = 2;
                _transformChargeAnime.Play(true);
                _transformChargeAnime.tweenGroup = 3;
            }
            else
            {
                _transformChargeAnime.Play(true);
            }
        }
    }

    /// <summary>
    /// ゲージをリセットする際に呼ばれる
    /// </summary>
    public void ReSetTFGaugeValue()
    {
        // Clears the slider, the max marker and the full flag. The tween group is not reset, so
        // after a fill the later charge animations play group 3.
        _transformGaugeSlider.value = 0.0f;
        _transformGaugeMaxObj.SetActive(false);
        _isTFable = false;
    }
    #endregion

    #region 【TransformButton】

    /// <summary>
    /// トランスフォームボタンの表示を更新する
    /// 戦闘状態、ゲージ参照
    /// </summary>
    public void InitTransformButton()
    {
        // Does nothing when there is no active unit.
        if(GetActiveUnit() == null)
        {
            return;
        }
        if (b_Mgr.isMultiPlay)
        {
            // Operator precedence groups this as (own unit AND immobile) OR dead, so a dead active
            // unit hides the button whoever owns it.
            if(b_Mgr.isGetActiveUnitisMyUnit()&& GetActiveUnit().GetComponent<UnitCondition>().IsImmobile() || GetActiveUnit().GetComponent<Unit>().isDead)
            {
                // Depth 19 is set wherever the button is withheld and 17 wherever it is offered.
                // The max marker, thumb and reserve objects are switched off only if they are
                // active.
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 19;
                if (_transformGaugeMaxObj.activeSelf)
                    _transformGaugeMaxObj.SetActive(false);
                if (_transformObjectThumb.activeSelf)
                    _transformObjectThumb.SetActive(false);
                if (_transformReserveObject.activeSelf)
                    _transformReserveObject.SetActive(false);

                return;
            }
            // If the current party cannot combine, the button is withheld in the same way as for
            // an immobile unit.
            if (b_Mgr.CheckCombineAttack() == false)
            {
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 19;
                if (_transformGaugeMaxObj.activeSelf)
                    _transformGaugeMaxObj.SetActive(false);
                if (_transformObjectThumb.activeSelf)
                    _transformObjectThumb.SetActive(false);
                if (_transformReserveObject.activeSelf)
                    _transformReserveObject.SetActive(false);

                return;
            }

            // Both branches show the thumb and set depth 17, and a full gauge also shows the max
            // marker. The reserve object is not touched on this path.
            if (_transformGaugeSlider.value >= 1.0f)
            {
                _transformGaugeMaxObj.SetActive(true);
                _transformObjectThumb.SetActive(true);
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 17;
            }
            else
            {
                _transformObjectThumb.SetActive(true);
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 17;
            }
        }
        else
        {     
                // シングルの場合は統合技が出来ないと待機
            if (b_Mgr.CheckCombineAttack() == false)
            {
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 19;
                if (_transformGaugeMaxObj.activeSelf)
                    _transformGaugeMaxObj.SetActive(false);
                if (_transformObjectThumb.activeSelf)
                    _transformObjectThumb.SetActive(false);
                if (_transformReserveObject.activeSelf)
                    _transformReserveObject.SetActive(false);

                return;
            }

                // Single play skips the immobility check and applies the same show rule as
                // multiplayer once a combine attack is possible.
                if (_transformGaugeSlider.value >= 1.0f)
            {
                _transformGaugeMaxObj.SetActive(true);
                _transformObjectThumb.SetActive(true);
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 17;
            }
            else
            {
                _transformObjectThumb.SetActive(true);
                _transformGaugeObj.transform.FindChild("Background").GetComponent<UISprite>().depth = 17;
            }
        }
    }

    public void OnPushTF()
    {
        // Shared guards: the tutorial must allow the press, GetArriveUnitNum must exceed 1, and
        // the party must be able to combine.
        if (!b_Mgr.IsTutoOK())
            return;
        if (b_Mgr.GetArriveUnitNum() <= 1)
            return;

        // 現在のメンバーで必殺技を出せない場合は、禁止
        if (b_Mgr.CheckCombineAttack() == false)
        {
            return;
        }

        if (!b_Mgr.isMultiPlay)
        {
            // During a tutorial 2 message wait in single play, the press only advances the story
            // trigger.
            if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 && b_Mgr.state == BattleManager.State.MessageWait)
            {
                StoryBase.SetTrigger();
            }
            else if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase)
            {
                // 変形予約状態にする
                if (b_Mgr.isCombineAttackReserve == false)
                {
                    // Outside the selection phase the press toggles isCombineAttackReserve instead
                    // of starting at once. Reserving shows the reserve object and hides the mask
                    // and thumb, and cancelling reverses all three.
                    _transformReserveObject.SetActive(true);
                    b_Mgr.isCombineAttackReserve = true;
                    _transformObjectMask.SetActive(false);
                    _transformObjectThumb.SetActive(false);
                }
                else
                {
                    // 変形予約を解除
                    _transformReserveObject.SetActive(false);
                    b_Mgr.isCombineAttackReserve = false;
                    _transformObjectMask.SetActive(true);
                    _transformObjectThumb.SetActive(true);
                }
                return;
            }

            // プレイヤーターン中に変身ボタンが押された場合
            // プレイヤーターンを強制終了し、変身に移行する
            b_Mgr.ChangeStatePhase(BattleManager.State.CombineCutInPhase);
            // During PlayerAttackSelectPhase the press ends the player turn at once: the phase
            // becomes CombineCutInPhase and the attack button is disabled before the cut-in data
            // is prepared.
            SetAttackButton(PlayerController.eAttackButtonState.Disable, true);

            // 必殺技カットイン演出開始
            b_Mgr.SetCunInCombineData();
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_018_s, LanritecSndGroup.eSubGroup.Non);
            // The number of units in CombineCutInDataUnit picks the 2-, 3- or 4-person cut-in. Any
            // other count plays no cut-in, but the attack still starts after the delay.
            switch (b_Mgr.CombineCutInDataUnit.Count)
            {
                case 2:

                    GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartTwoPersonCutIn();
                    break;
                case 3:

                    GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartThreePersonCutIn();
                    break;
                case 4:

                    GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartFourPersonCutIn();
                    break;
                default:

                    break;
            }

            // After 2 seconds the cut-ins are destroyed and the combine attack begins. The gauge
            // reset below runs immediately, before that delay has passed.
            StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, () =>
            {
                // カットインを削除
                GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().DestractAllCutIn();
                b_Mgr.StartHeroCombineAttack();
            }));
            // ゲージをリセットする
            b_Mgr.ResetTransformGauge();
        }
        else
        {
            // In multiplayer the press counts only in the selection phase, for an active unit that
            // is not dead and, if owned here, not immobile, when no combine input has been
            // recorded yet and the gauge is at least 1000. Only the owner of the active unit sends
            // the start to all clients.
            if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase)
                return;

            // ★マルチバトルの場合★
            // 自分が操作しているユニットが行動不能または死亡している場合は処理しない
            if (b_Mgr.isGetActiveUnitisMyUnit() && GetActiveUnit().GetComponent<UnitCondition>().IsImmobile() || GetActiveUnit().GetComponent<Unit>().isDead)
                return;

            if (b_Mgr.isAlreadyInputCombineButton)
                return;

            // 変身ボタン最大に到達していないので、変身予約フラグを立てるのは止める
            if (b_Mgr.TransformGauge < 1000.0f)
                return;

            // マルチの場合は全員に送る
            if(b_Mgr.isGetActiveUnitisMyUnit())
                b_Mgr.GetComponent<PhotonView>().RPC("SendStartCombineAttackToAll", PhotonTargets.All);

        }
    }
    /// <summary>
    /// ホストから受け取った統合技演出を開始する（主にゲストの場合）
    /// </summary>
    public void OnStartCombineAttack()
    {
        // Requires isCombineAttackReserve on this client plus the same tutorial and unit-count
        // guards as OnPushTF, then runs the same cut-in, delayed start and gauge reset.
        if (b_Mgr.isCombineAttackReserve == false)
            return;
        if (!b_Mgr.IsTutoOK())
            return;
        if (b_Mgr.GetArriveUnitNum() <= 1)
            return;

        // Unlike OnPushTF, the tutorial 2 trigger here does not end the method, so the cut-in
        // starts either way.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 && b_Mgr.state == BattleManager.State.MessageWait)
        {
            StoryBase.SetTrigger();
        }

        b_Mgr.ChangeStatePhase(BattleManager.State.CombineCutInPhase);
        SetAttackButton(PlayerController.eAttackButtonState.Disable, true);
        // 必殺技カットイン演出開始
        b_Mgr.SetCunInCombineData();
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_018_s, LanritecSndGroup.eSubGroup.Non);
        switch (b_Mgr.CombineCutInDataUnit.Count)
        {
            case 2:

                GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartTwoPersonCutIn();
                break;
            case 3:

                GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartThreePersonCutIn();
                break;
            case 4:

                GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().StartFourPersonCutIn();
                break;
            default:

                break;
        }

        StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, () =>
        {
            // カットインを削除
            GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().DestractAllCutIn();
            b_Mgr.StartHeroCombineAttack();
        }));
        // ゲージをリセットする
        b_Mgr.ResetTransformGauge();
    }
    #endregion

    #region 動画モード

    /// <summary>
    /// 戦闘シーンのHUD表示OFF、戦闘シーンのHUD表示ONを切り替える処理。
    /// </summary>
    /// <param name="flg"></param>
    public void SetUIEnable(bool flg)
    {
        TopUI.SetActive(flg);
        BottomUI.SetActive(flg);
        TransformGaugeObj.SetActive(flg);
    }

    /// <summary>
    /// 戦闘シーンのHUD表示（黒帯）OFF、戦闘シーンのHUD表示（黒帯）ONを切り替える処理。
    /// </summary>
    /// <param name="flg"></param>
    public void SetCinemaEnable(bool flg)
    {

        // Needs 'Top' and 'Bottom' children. When enabling, each bar's local position is set to
        // its world x, its TweenPosition from.y and z 0 before PlayReverse. Disabling skips the
        // tweens and only hides CinemaUI.
        GameObject BC = CinemaUI.transform.FindChild("Top").gameObject;
        if (flg)
        {
            BC.transform.localPosition = new Vector3(BC.transform.position.x, BC.GetComponent<TweenPosition>().from.y, 0.0f);
            BC.GetComponent<TweenPosition>().PlayReverse();
        }

        GameObject BC2 = CinemaUI.transform.FindChild("Bottom").gameObject;
        if (flg)
        {
            BC2.transform.localPosition = new Vector3(BC2.transform.position.x, BC2.GetComponent<TweenPosition>().from.y, 0.0f);
            BC2.GetComponent<TweenPosition>().PlayReverse();
        }

        CinemaUI.SetActive(flg);

    }
    #endregion

    /// <summary>
    /// キャラ選択の際の表示物着せ替え
    /// </summary>
    /// <param name="prev"></param>
    /// <param name="next"></param>
    public void ChangeCharaSelectIcon(int prev, int next)
    {
    }

    /// <summary>
    /// 味方アイコンを取得する（BMからのRPCコール用）
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public GameObject GetFaceIcon(int idx)
    {
        // idx must lie within UnitIconList.
        return UnitIconList[idx];
    }

    #region 白閃光演出

    /// <summary>
    /// 白閃光のアルファ値変動
    /// </summary>
    /// <param name="value"></param>
    public void AlphaChangeFlash(float value)
    {
        // value is cast to byte for the alpha channel, so callers pass 0..255, and fractions are
        // truncated (127.9 gives 127).
        WhiteFlash.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, (byte)value);
    }

    /// <summary>
    /// 白閃光を開始する
    /// </summary>
    public void StartWhiteFlash()
    {
        // The flash is shown and then hidden by an action delayed 0.25 seconds on this component.
        // Each call schedules its own hide.
        WhiteFlash.SetActive(true);

        StartCoroutine(LanritecUtil.Instance.DelayAction(0.25f, () =>
        {
            WhiteFlash.SetActive(false);
        }));
    }
    #endregion

    #region 必殺技ゲージ
    /// <summary>
    /// 必殺技ゲージの表示処理
    /// </summary>
    /// <param name="unitObj"></param>
    /// <param name="isReady"></param>
    public void SetCharaSpReady(GameObject unitObj, bool isReady)
    {
        // Enemies are skipped. A player's icon is found by its index in b_Mgr.PlayersList, so the
        // unit must be in that list.
        if (unitObj.GetComponent<Unit>().isEnemy)
            return;


        UnitIconList[b_Mgr.PlayersList.IndexOf(unitObj)].GetComponent<UISpButton>().SetBtnSPReady(isReady);
    }

    /// <summary>
    /// ラッシュボタン自体のステータス初期化
    /// </summary>
    /// <param name="unitObj"></param>
    public void SetCharaRush(GameObject unitObj)
    {
        if (unitObj.GetComponent<Unit>().isEnemy)
            return;
    }

    /// <summary>
    /// ラッシュボタンの参照処理
    /// </summary>
    /// <param name="unitObj"></param>
    /// <returns></returns>
    public UISpButton GetCharaRushUI(GameObject unitObj)
    {
        // Returns null for enemies. Player units use the same PlayersList index rule as
        // SetCharaSpReady.
        if (unitObj.GetComponent<Unit>().isEnemy)
            return null;

        return UnitIconList[b_Mgr.PlayersList.IndexOf(unitObj)].GetComponent<UISpButton>();
    }
    #endregion

    #region 動画から戻る
    /// <summary>
    /// シネマシーン終了時に発火するイベント
    /// </summary>
    public void OnFinishedCineSco()
    {
    }


    #endregion



    #region アイコン表示関係
    public void SetEnableUICurrentUnit(GameObject atkObj, List<GameObject> targetList)
    {
    }
    #endregion

    #region ステータス表記関係
    /// <summary>
    /// 敵味方ユニットのUIの表示を全て変更する
    /// </summary>
    /// <param name="enable"></param>
    public void SetEnableUIAllUnit(bool enable)
    {
        // Every player and enemy needs a child at the path Canvas/Status, which is looked up on
        // each call.
        for (var i = 0; i < b_Mgr.PlayersList.Count; i++)
            b_Mgr.PlayersList[i].transform.Find("Canvas/Status").gameObject.SetActive(enable);

        for (var i = 0; i < b_Mgr.EnemysList.Count; i++)
            b_Mgr.EnemysList[i].transform.Find("Canvas/Status").gameObject.SetActive (enable);
    }
    #endregion

    /// <summary>
    /// コインを更新
    /// </summary>
    public void SetEnableUICoinValue(int value)
    {
        // Runs the counter's SetUp again on each coin change, with the same 99999999 second
        // argument as Start but different last two arguments.
        _coinValue.SetUp(value, 99999999, 1f, -1);
    }

    /// <summary>
    ///財宝を更新
    /// </summary>
    public void SetEnableUITresureValue(int value,int rarity)
    {
        // rarity is used directly as the list index.
        _tresureValue[rarity].text = value.ToString();
    }

    /// <summary>
    /// バトルが時間に依存してる場合に更新
    /// </summary>
    public void UpdateTime()
    {
        // Returns quietly until Start has assigned b_Mgr. The value is shown with one decimal, so
        // 12.36 appears as "12.4".
        if (b_Mgr == null)
            return;
        // 時間経過クエストだった場合
        _waveLabel.text = b_Mgr.BattleEndTypeTimeCntNum.ToString("F1");
    }

    /// <summary>
    /// フェーズ更新
    /// </summary>
    public void UpdateWave(BattleManager mgr ,int now, int max)
    {
        if (mgr == null)
            return;
        // Normal battles show "now/max", such as 2/5. Time-count battles swap the icon and show
        // BattleEndTypeTimeCntNum with one decimal. Any other end type shows
        // BattleEndTypeAttackCntNum.
        if (mgr.EndType == BattleManager.BattleEndType.Normal_Type)
        {

            _extraInfoObj.spriteName = "battle_sita";
            _waveLabel.text = now.ToString() + "/" + max.ToString();
        }
        else if (mgr.EndType == BattleManager.BattleEndType.TimeCnt_Type)
        {
            // 時間経過クエストだった場合
            _extraInfoObj.spriteName = "time_sita";
            _waveLabel.text = mgr.BattleEndTypeTimeCntNum.ToString("F1");
        }
        else
        {
            // 攻撃回数クエストだった場合
            _extraInfoObj.spriteName = "battle_sita";
            _waveLabel.text = mgr.BattleEndTypeAttackCntNum.ToString();
        }

    }

    /// <summary>
    /// Puts the time scale back to 1 and clears the on-screen debug log before asking the scene
    /// manager to restart the app.
    /// </summary>
    public void ResetApp()
    {
        LanritecTimeScale.Instance.SetTimeScale (1.0f);
        LanritecDebug.ClearDispLog ();
        LanritecSceneManager.Instance.RestartApp ();
    }

    /// <summary>
    /// フリック演出用
    /// </summary>
    private void TapAndFlick()
    {
        // Times a press from mouse-down to mouse-up. The down event stores the start position and
        // zeroes the timer, and the up event stores the end position and calls GetDirection before
        // zeroing again, so GetDirection sees the full press length.
        FlickTimeDeltatime += Time.deltaTime;

        //「タッチ」した瞬間。正確に表現すれば、画面に触れている状態にいたった時。
        if (Input.GetMouseButtonDown(0))
        {
            touchStartPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            FlickTimeDeltatime = 0.0f;
        }

        //「フリック」した瞬間。
        if (Input.GetMouseButtonUp(0))
        {
            touchEndPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            GetDirection();
            FlickTimeDeltatime = 0.0f;
        }
    }

    /// <summary>
    /// フリックの方向を取得する
    /// </summary>
    private void GetDirection()
    {
        // Only presses of 0.25 seconds or less count. Movement beyond 30 screen units along the
        // dominant axis is a flick, and right, left and down flicks end with no action.
        if (FlickTimeDeltatime <= 0.25f) // 0.25秒以下
        {
            var dx = touchEndPos.x - touchStartPos.x;
            var dy = touchEndPos.y - touchStartPos.y;

            // 横方向のフリック
            if (Mathf.Abs(dy) < Mathf.Abs(dx))
            {
                // 右
                if (30f < dx)
                {
                    return;
                }
                // 左
                if (-30f > dx)
                {
                    return;
                }
            }
            // 縦方向のフリック
            else if (Mathf.Abs(dx) < Mathf.Abs(dy))
            {
                // 上
                if (30f < dy)
                {
                    // An upward flick in PlayerAttackPhase, while the active unit is attacking a
                    // target that is in knockback, sets isDoubleCombo and dashes into a combo on
                    // the same target. For example, a press from (100,100) to (110,160) gives dy
                    // 60, which beats |dx| 10 and exceeds 30, so it counts as up.
                    if (b_Mgr._state == BattleManager.State.PlayerAttackPhase)
                    {
                        if (GetActiveUnit() == null) return;
                        if (GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.Attack &&
                            GetActiveUnit().GetComponent<Unit>().AttackTargetObj.GetComponent<Unit>().UnitState == Unit_Base.eUnitState.KnockBack)
                        {
                            b_Mgr.isDoubleCombo = true;
                            GetActiveUnit().GetComponent<Unit>().StartComboDashUnitAnimation(GetActiveUnit().GetComponent<Unit>().AttackTargetObj);
                        }

                        return;
                    }
                    return;
                }
                // 下
                if (-30f > dy)
                {
                    return;
                }
               
            }
        }
    }
    #region 攻撃ボタン制御
    /// <summary>
    /// 攻撃ボタンの状態をセットする
    /// </summary>
    /// <param name="_pushState"></param>
    public void SetAttackButton(eAttackButtonState _pushState, bool isAnimation = true)
    {
        // Enable shows the btn_kougeki_tentou sprite, restores the collider except in tutorial 1
        // and slides AttackButtonBack to the origin. Disable shows btn_kougeki_sita, removes the
        // collider, may slide the back panel down and disables the skill colliders. NowPress shows
        // btn_kougeki_hikaru with input blocked.
        switch (_pushState)
        {
            case eAttackButtonState.Enable:
                // In auto mode Enable returns before any change, so the button stays in whatever
                // state it was in.
                if (isAutoModeRPG == true)
                {
                    return;
                }
                AttackButton.GetComponent<UISprite>().enabled = true;
                AttackButton.GetComponent<UISprite>().spriteName = "btn_kougeki_tentou";
                AttackButton.GetComponent<UISprite>().MakePixelPerfect();

                if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1)
                {
                    AttackButton.GetComponent<BoxCollider>().enabled = true;
                }
                // The 0.05-second tween returns the back panel to its local origin, which is the
                // position the Disable case checks.
                TweenPosition.Begin(AttackButtonBack, 0.05f, new Vector3(0, 0, 0));
                break;
            case eAttackButtonState.Disable:
                AttackButton.GetComponent<BoxCollider>().enabled = false;
                AttackButton.GetComponent<UISprite>().spriteName = "btn_kougeki_sita";
                AttackButton.GetComponent<UISprite>().MakePixelPerfect();

                // The panel slides to y -250 only when animation is requested, it is resting at
                // the origin, and the battle is in none of the listed attack, input or wait
                // states.
                if (isAnimation == true && AttackButtonBack.transform.localPosition == Vector3.zero)
                {
                    if (b_Mgr.state != BattleManager.State.PlayerAttackPhase &&
                       b_Mgr.state != BattleManager.State.SPAttackPhase && 
                       b_Mgr.state != BattleManager.State.PlayerRushAttackInputPhase &&
                       b_Mgr.state != BattleManager.State.PlayerRushSpecialAttackInputPhase &&
                       b_Mgr.state != BattleManager.State.PlayerAttackStartWaitPhase &&
                       b_Mgr.state != BattleManager.State.PlayerActiveSkillStartWaitPhase &&
                       b_Mgr.state != BattleManager.State.HostPlayerStateEndWait &&
                       b_Mgr.state != BattleManager.State.OtherPlayerLoadEndWait)
                        TweenPosition.Begin(AttackButtonBack, 0.05f, new Vector3(0, -250, 0));
                }

                // Disabling the attack button also disables every active-skill collider.
                ColliderActiveSkill(false);
                break;
            case eAttackButtonState.NowPress:
                AttackButton.GetComponent<UISprite>().enabled = true;
                AttackButton.GetComponent<BoxCollider>().enabled = false;
                AttackButton.GetComponent<UISprite>().spriteName = "btn_kougeki_hikaru";
                AttackButton.GetComponent<UISprite>().MakePixelPerfect();
                ColliderActiveSkill(false);
                break;
        }
    }
    #endregion

    /// <summary>
    /// トランスフォーム遷移時
    /// Transform状態に遷移時のみにおこなう参照
    /// </summary>
    /// <param name="isStartPlayerTurn"></param>
    public void CheckTransformButtonMode(bool isStartPlayerTurn = false)
    {
        // プレイヤーターン開始時
        if (isStartPlayerTurn)
        {
            // The max particle changes only when the gauge is at 1000 or more: it is shown at turn
            // start and hidden at turn end. Below 1000 it is left as it is.
            if (b_Mgr.TransformGauge >= 1000.0f)
            {
                _transformGaugeMaxParticle.SetActive(true);
            }
        }
        else // プレイヤーターン終了時
        {
            if (b_Mgr.TransformGauge >= 1000.0f)
            {
                _transformGaugeMaxParticle.SetActive(false);
            }
        }
    }

    public void PushAttack()
    {
        // Multiplayer presses are sorted into rush input, rush-special input, or a turn attack
        // sent over RPC. Single play writes straight to BattleManager and the active Unit.
        if(b_Mgr.isMultiPlay)
        {
            // 操作キャラがいない状態は対応しない
            if (b_Mgr.isGetActiveUnitisMyUnit() && GetActiveUnit().GetComponent<Unit>().isDead)
            {
                return;
            }

            // Presses are ignored during the phase-change, combine, result, game-over and
            // initialisation states listed here.
            if (b_Mgr._state == BattleManager.State.PhaseStart ||
                b_Mgr._state == BattleManager.State.PhaseEnd ||
                b_Mgr._state == BattleManager.State.ContinueMode ||
                b_Mgr._state == BattleManager.State.CombineAttackEndCheckPhase ||
                b_Mgr._state == BattleManager.State.CombineAttackPhase ||
                b_Mgr._state == BattleManager.State.CombineCutInPhase ||
                b_Mgr._state == BattleManager.State.CombineAttackFinishStartPhase ||
                b_Mgr._state == BattleManager.State.CombineAttackFinishPhase ||
                b_Mgr._state == BattleManager.State.CombineFinishPhase ||
                b_Mgr._state == BattleManager.State.GameEnd ||
                b_Mgr._state == BattleManager.State.ResultApiWait ||
                b_Mgr._state == BattleManager.State.Result ||
                b_Mgr._state == BattleManager.State.GameOver ||
                b_Mgr._state == BattleManager.State.InitGame ||
                b_Mgr._state == BattleManager.State.NextPhaseInit ||
                b_Mgr._state == BattleManager.State.ResultApi)
                return;

            // ラッシュフェーズの場合
            if(GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.Attack && b_Mgr.isGetActiveUnitisMyUnit() &&
                GetActiveUnit().GetComponent<Unit>().IsRushOK())
            {
                // Rush input makes the button show NowPress for 0.1 seconds, then drop to Disable
                // without the slide. It also marks the unit's isAlreadyInputFlg.
                SetAttackButton(eAttackButtonState.NowPress, true);
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                {
                    SetAttackButton(eAttackButtonState.Disable, false);
                }));
                // 陣形入力ON時のSE
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                GetActiveUnit().GetComponent<Unit>().isAlreadyInputFlg = true;
            }
            else if(GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.ComboAttack && b_Mgr.isGetActiveUnitisMyUnit() &&
                GetActiveUnit().GetComponent<Unit>().IsRushSpecialOK())
            {
                SetAttackButton(eAttackButtonState.NowPress, true);
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                {
                    SetAttackButton(eAttackButtonState.Disable, false);
                }));
                // 陣形入力ON時のSE
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                GetActiveUnit().GetComponent<Unit>().isAlreadyInputFlg = true;
            }
            else if(b_Mgr.isGetActiveUnitisMyUnit() && b_Mgr.state == BattleManager.State.PlayerAttackSelectPhase)
            {
                // A turn attack needs a first AttackUnit that belongs to this client. Otherwise
                // the press is ignored before anything is sent.
                if (b_Mgr.AttackUnit.Count == 0)
                {
                    return;
                }

                if (b_Mgr.AttackUnit[0] == null)
                {
                    return;
                }

                List<GameObject> myList = b_Mgr.GetMyUnit();
                bool isMyList = false;
                for (int i = 0; i < myList.Count; i++)
                {
                    if(b_Mgr.AttackUnit[0].gameObject == myList[i])
                    {
                        isMyList = true;
                        break;
                    }
                }
                if(isMyList == false)
                {
                    return;
                }
               

                // 決定メッセージの通達を行う
                // プレイヤーターンでの攻撃ボタンは、変身ボタンと別に値を変えるので
                int playerIndex = 0;
                int enemyIndex = 0;

                // With no target chosen by tap, BattleManager's next enemy is stored as the
                // target. A negative enemy index stops the method before the RPC.
                if (b_Mgr.AttackTargetObjBT == null)
                {
                    b_Mgr.AttackTargetObjBT = b_Mgr.GetNextAttackEnemy();
                }
                enemyIndex = b_Mgr.GetEnemyIndex(b_Mgr.AttackTargetObjBT);

                if (enemyIndex < 0)
                {
                    return;
                }

                // Indices rather than objects travel in SetAttackDataToHost, which goes to
                // PhotonTargets.All, so this client runs it too.
                playerIndex = b_Mgr.GetPlayerIndex(GetActiveUnit());

                // 攻撃ボタンを押したメッセージをまず送信して
                // プレイヤーターン実行側に敵の順番を格納させる
                //攻撃側から直接送る
                b_Mgr.GetComponent<PhotonView>().RPC("SetAttackDataToHost", PhotonTargets.All, playerIndex, enemyIndex, false);

                //攻撃の入力を行う。
                SetAttackButton(eAttackButtonState.NowPress, true);
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                {
                    SetAttackButton(eAttackButtonState.Disable, false);
                }));

                // 陣形入力ON時のSE
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
            }
        }
        else
        {


            // チュートリアルでの攻撃入力が禁止されている場合
            if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
            {
                // In tutorials 1 and 2 a press counts only when IsTutoAttack allows it.
                if (!b_Mgr.IsTutoAttack())
                    return;
            }

            if (GetActiveUnit() == null)
                return;

            //統合技カットインだった場合
            if (b_Mgr.state == BattleManager.State.CombineCutInPhase)
                return;

            //統合技だった場合
            if (b_Mgr.state == BattleManager.State.CombineAttackPhase)
                return;

            //統合技だった場合
            if (b_Mgr.state == BattleManager.State.CombineAttackFinishStartPhase)
                return;

            //統合技だった場合
            if (b_Mgr.state == BattleManager.State.CombineAttackEndCheckPhase)
                return;

            //統合技だった場合
            if (b_Mgr.state == BattleManager.State.CombineFinishPhase)
                return;

            //統合技だった場合
            if (b_Mgr.state == BattleManager.State.CombineAttackFinishPhase)
                return;

            if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
            {
                if (b_Mgr.state == BattleManager.State.MessageWait)
                {
                    // During a tutorial message wait the press records the attack input, runs the
                    // critical check, flashes the button and advances the story trigger, then
                    // stops.
                    b_Mgr.isInputPlayerAttackSelect = true;
                    GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
                    // 陣形入力ON時のSE
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                    // 攻撃ボタン押す
                    SetAttackButton(eAttackButtonState.NowPress, true);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                    {
                        SetAttackButton(eAttackButtonState.Disable, false);
                    }));

                    StoryBase.SetTrigger();
                    return;
                }
            }

            if (b_Mgr.state == BattleManager.State.PlayerAttackSelectPhase)
            {
                // 現在操作しているユニットの【攻撃】ボタンがタップされた場合
                // プレイヤーターンを強制終了し、攻撃を行う
                b_Mgr.isInputPlayerAttackSelect = true;
                // The press is expressed only through isInputPlayerAttackSelect and the critical
                // check; this method does not change the phase itself.
                GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
                // 陣形入力ON時のSE
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                // 攻撃ボタン押す
                SetAttackButton(eAttackButtonState.NowPress, true);
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                {
                    SetAttackButton(eAttackButtonState.Disable, false);
                }));
            }
            else if (b_Mgr._state == BattleManager.State.PlayerRushAttackInputPhase || b_Mgr._state == BattleManager.State.PlayerRushSpecialAttackInputPhase)
            {
                // チュートリアルでの攻撃入力が禁止されている場合
                if (b_Mgr.tuto_state == BattleManager.eTutoState.Tutorial13_3) return;

                // 敵(操作外)ユニットが攻撃移動中に、味方(操作中含む)ユニットの無敵コンボ猶予がタップされた場合
                // コンボ成功/失敗を判定を行う
                if (GetActiveUnit().GetComponent<Unit>().IsRushOK() && !GetActiveUnit().GetComponent<Unit>().isRushInputNowFlg)
                {
                    // Rush input is accepted once per window. isRushInputNowFlg is set before the
                    // critical check, so a second press fails the test above. Rush-special input
                    // keeps its own flag in the branch below.
                    GetActiveUnit().GetComponent<Unit>().isRushInputNowFlg = true;
                    GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();

                    // 攻撃ボタン押す
                    SetAttackButton(eAttackButtonState.NowPress, true);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                    {
                        SetAttackButton(eAttackButtonState.Disable, false);
                    }));

                    // 陣形入力ON時のSE
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                }
                else if (GetActiveUnit().GetComponent<Unit>().IsRushSpecialOK() && !GetActiveUnit().GetComponent<Unit>().isRushSpecialInputNowFlg)
                {
                    GetActiveUnit().GetComponent<Unit>().isRushSpecialInputNowFlg = true;
                    GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();

                    // 攻撃ボタン押す
                    SetAttackButton(eAttackButtonState.NowPress, true);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>
                    {
                        SetAttackButton(eAttackButtonState.Disable, false);
                    }));

                    // 陣形入力ON時のSE
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
                }
            }
        }
        


    }
    #region アクティブスキル前の処理
    //アクティブスキルボタン制御

    public void ActiveSkillInit()
    {
        // When the tutorial disallows skills, every slot's panel is hidden and nothing else is set
        // up.
        if (!b_Mgr.IsTutoSkillOK())
        {
            for (var i = 0; i < ActiveSkillIcon.Length; i++)
                ActiveSkillIcon[i].transform.parent.gameObject.SetActive(false);
            return;
        }

        // Shows the panel through the first icon's parent and re-enables the skill colliders.
        ActiveSkillIcon[0].transform.parent.gameObject.SetActive(true);

        Unit unit = GetActiveUnit().GetComponent<Unit>();

        ColliderActiveSkill(true);

        // Loops over the unit's abilities, not over the icon arrays. A slot with no matching
        // ActiveSkillList entry, a null ability, or no ability params takes the first path with no
        // dark overlay. Otherwise the dark overlay marks a RemNum of 0 or less.
        for (var i = 0; i < unit.activeSkillAbility.Count; i++)
        {
            ActiveSkillLight[i].enabled = false;

            // For example, an ActiveSkillList of count 1 with i = 1 gives 1 - 1 < 1, which is
            // true, so the second slot takes the first path.
            if (unit.BaseSkill.ActiveSkillList.Count - 1 < i || unit.activeSkillAbility[i] == null || unit.activeSkillAbility[i].UnitAbilityParams.Count == 0)
            {
                ActiveSkillBlack[i].enabled = false;
                // Icons are set only when NotCommApi is false. Otherwise the sprite keeps whatever
                // it showed before.
                if (Data.Common.NotCommApi == false)
                    Data.SetIcon_Skill(ref ActiveSkillIcon[i], 0, eSkillMaster.Active);
            }
            else
            {
                UnitSkill.ActiveSkillParam Activedata = unit.BaseSkill.ActiveSkillList[i];
                int skillid = Activedata.SkillID;
                if (unit.activeSkillAbility[i].RemNum <= 0)
                {
                    ActiveSkillBlack[i].enabled = true;
                }
                else
                {
                    ActiveSkillBlack[i].enabled = false;
                }
                if (Data.Common.NotCommApi == false)
                    Data.SetIcon_Skill(ref ActiveSkillIcon[i], skillid, eSkillMaster.Active);
            }

        }
    }

    public void ColliderActiveSkill(bool set)
    {
        for (var i = 0; i < ActiveSkillCol.Length; i++)
            ActiveSkillCol[i].enabled = set;
    }

    public void PushActiveSkill1()
    {
        // The slot 1 handler consults IsTutoSkillPushOK; PushActiveSkill2 has no such check.
        if (!b_Mgr.IsTutoSkillPushOK())
            return;


        if (b_Mgr.isMultiPlay)
        {
            // ライトを全て消す
            for (var i = 0; i < ActiveSkillLight.Length; i++)
                ActiveSkillLight[i].enabled = false;
            // A tap first clears the lights and the hold state. If a long press has left the
            // detail panel open, the tap only closes it.
            hold_timer = 0;
            is_push_skill = false;
            //スキル説明BOX
            if (SkillBox.gameObject.activeSelf)
                CloseSkillBox();
            else
            {
                // In multiplayer the skill is not used locally. After the same ownership and
                // target checks as PushAttack, the player and enemy indices and slot 0 go out
                // through SetActiveSkillDataToHost to all clients.
                if (b_Mgr.isGetActiveUnitisMyUnit() && b_Mgr.state == BattleManager.State.PlayerAttackSelectPhase)
                {
                    if (b_Mgr.AttackUnit.Count == 0)
                    {
                        //リンク中でない限りはあり得ない
                        return;
                    }

                    if (b_Mgr.AttackUnit[0] == null)
                    {
                        return;
                    }
                    List<GameObject> myList = b_Mgr.GetMyUnit();
                    bool isMyList = false;
                    for (int i = 0; i < myList.Count; i++)
                    {
                        if (b_Mgr.AttackUnit[0].gameObject == myList[i])
                        {
                            isMyList = true;
                            // The remaining-use check reads slot 0 of the AttackUnit, found
                            // through this client's unit list. An exhausted skill sends nothing.
                            if (myList[i].GetComponent<Unit>().activeSkillAbility[0].RemNum <= 0)
                            {
                                return;
                            }
                            break;
                        }
                    }

                    if (isMyList == false)
                    {
                        return;
                    }
                    int playerIndex = 0;
                    int enemyIndex = 0;

                    if (b_Mgr.AttackTargetObjBT == null)
                    {
                        b_Mgr.AttackTargetObjBT = b_Mgr.GetNextAttackEnemy();
                    }

                    enemyIndex = b_Mgr.GetEnemyIndex(b_Mgr.AttackTargetObjBT);

                    if (enemyIndex < 0)
                    {
                        return;
                    }

                    playerIndex = b_Mgr.GetPlayerIndex(GetActiveUnit());

                    //攻撃側から直接送る
                    //送った瞬間にスキル使用判定にはいる可能性あり
                    b_Mgr.GetComponent<PhotonView>().RPC("SetActiveSkillDataToHost", PhotonTargets.All, playerIndex, enemyIndex, 0);

                }
            }
        }
        else
        {
            if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
            {
                StoryBase.SetTrigger();
            }

            // Single play uses the skill at once. isSetData true makes this call spend one use.
            UseActiveSkill(0,true);
        }

    }
    public void PushActiveSkill2()
    {
        if (b_Mgr.isMultiPlay)
        {
            // ライトを全て消す
            for (var i = 0; i < ActiveSkillLight.Length; i++)
                ActiveSkillLight[i].enabled = false;
            hold_timer = 0;
            is_push_skill = false;

            //スキル説明BOX
            if (SkillBox.gameObject.activeSelf)
                CloseSkillBox();
            else
            {
                if (b_Mgr.isGetActiveUnitisMyUnit() && b_Mgr.state == BattleManager.State.PlayerAttackSelectPhase)
                {
                    if (b_Mgr.AttackUnit.Count == 0)
                    {
                        //リンク中でない限りはあり得ない
                        return;
                    }

                    if (b_Mgr.AttackUnit[0] == null)
                    {
                        return;
                    }
                    List<GameObject> myList = b_Mgr.GetMyUnit();
                    bool isMyList = false;
                    for (int i = 0; i < myList.Count; i++)
                    {
                        if (b_Mgr.AttackUnit[0].gameObject == myList[i])
                        {
                            isMyList = true;
                            if (myList[i].GetComponent<Unit>().activeSkillAbility[1].RemNum <= 0)
                            {
                                return;
                            }
                            break;
                        }
                    }
                    if (isMyList == false)
                    {
                        return;
                    }

                    int playerIndex = 0;
                    int enemyIndex = 0;

                    if (b_Mgr.AttackTargetObjBT == null)
                    {
                        b_Mgr.AttackTargetObjBT = b_Mgr.GetNextAttackEnemy();
                    }

                    enemyIndex = b_Mgr.GetEnemyIndex(b_Mgr.AttackTargetObjBT);

                    if (enemyIndex < 0)
                    {
                        return;
                    }

                    playerIndex = b_Mgr.GetPlayerIndex(GetActiveUnit());

                    //攻撃側から直接送る
                    b_Mgr.GetComponent<PhotonView>().RPC("SetActiveSkillDataToHost", PhotonTargets.All, playerIndex, enemyIndex, 1);
                }
            }
        }
        else
        {
            UseActiveSkill(1,true);
        }
       

    }

    /// <summary>
    /// アクティブスキルを使用する共通処理
    /// </summary>
    /// <param name="idx"></param>
    public void UseActiveSkill(int idx,bool isSetData = false)
    {
        // ライトを全て消す
        for (var i = 0; i < ActiveSkillLight.Length; i++)
            ActiveSkillLight[i].enabled = false;

        //スキル説明BOXが開いていたら,閉じる
        if (SkillBox.gameObject.activeSelf)
            CloseSkillBox();
        else
        {
            // Only PlayerAttackSelectPhase and MessageWait allow use. Otherwise the hold state is
            // cleared and nothing happens.
            if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase && b_Mgr.state != BattleManager.State.MessageWait)
            {
                hold_timer = 0;
                is_push_skill = false;
                return;
            }

            Unit unit = GetActiveUnit().GetComponent<Unit>();
            // A slot with RemNum 0 or less returns here, leaving hold_timer and is_push_skill as
            // they were.
            if (unit.activeSkillAbility[idx].RemNum <= 0)
            {
                return;
            }

            // プレイヤーターンを強制終了して、アクティブスキルを発動する。
            b_Mgr.InputPlayerActiveSkillSelect = idx + 1;
            // InputPlayerActiveSkillSelect holds the slot number plus one (slot 0 becomes 1). The
            // chosen ability and its action, camera and effect-time settings are copied into
            // unit.UseActiveSkill.
            unit.UseActiveSkill.UseAbility = unit.activeSkillAbility[idx];
            unit.UseActiveSkill.ActionType = unit.BaseSkill.ActiveSkillList[idx].SkillActionType;
            unit.UseActiveSkill.CameraType = unit.BaseSkill.ActiveSkillList[idx].SkillCameraType;
            unit.UseActiveSkill.SkillEffectTime = unit.BaseSkill.ActiveSkillList[idx].SkillEffectTime;
            
            // Only a caller passing isSetData true spends a use, so a RemNum of 2 becomes 1.
            if(isSetData)
                unit.UseActiveSkill.UseAbility.RemNum--;

            if (Data.Common.NotCommApi == false)
                SetSkillName(true, unit, idx);
            // For Motion-type skills the name banner hides after the SpineManager's
            // ActiveSkillMotionTime. Other types leave the banner showing.
            if (unit.UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Motion)
            {
                float time = 1.0f;
                time = unit.GetComponent<SpineManager>().ActiveSkillMotionTime;
                StartCoroutine(LanritecUtil.Instance.DelayAction(time, () =>
                {
                    SetSkillName(false);
                }));
            }
            // スキル使用時のSE
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012, LanritecSndGroup.eSubGroup.Non);
        }
        hold_timer = 0;
        is_push_skill = false;
    }

    /// <summary>
    /// Press-down handler for slot 0. Outside the selection phase, or for a slot without ability
    /// params, it does nothing. Otherwise it lights slot 0, unlights slot 1 and starts the hold
    /// that SkillButtonLongPushCheck times.
    /// </summary>
    public void PushActiveSkill1HoldCheck()
    {
        if (!b_Mgr.IsTutoSkillPushOK())
            return;

        if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase) { return; }
        Unit unit = GetActiveUnit().GetComponent<Unit>();
        push_skill_idx = 0;
        hold_timer = 0;
        if (unit.activeSkillAbility[push_skill_idx].UnitAbilityParams.Count == 0) return;
        is_push_skill = true;
        ActiveSkillLight[0].GetComponent<UISprite>().enabled = true;
        ActiveSkillLight[1].GetComponent<UISprite>().enabled = false;
    }

    /// <summary>
    /// Same as PushActiveSkill1HoldCheck for slot 1, without the tutorial push check.
    /// </summary>
    public void PushActiveSkill2HoldCheck()
    {
        if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase) { return; }
        Unit unit = GetActiveUnit().GetComponent<Unit>();
        push_skill_idx = 1;
        hold_timer = 0;
        if (unit.activeSkillAbility[push_skill_idx].UnitAbilityParams.Count == 0) return;
        is_push_skill = true;
        ActiveSkillLight[1].GetComponent<UISprite>().enabled = true;
        ActiveSkillLight[0].GetComponent<UISprite>().enabled = false;
    }




    /// <summary>
    /// Once hold_timer reaches 0.5 seconds the detail panel opens. It is set up again on every
    /// frame the hold continues.
    /// </summary>
    private void SkillHoldCheck(int idx)
    {
        hold_timer += Time.deltaTime;
        if (hold_timer >= 0.5f)
        {
            Unit unit = GetActiveUnit().GetComponent<Unit>();
            if (Data.Common.NotCommApi == false)
                SkillBox.SetUpDetail(unit, idx);
            SkillBox.gameObject.SetActive(true);
        }
    }

    public void CloseSkillBox()
    {
        SkillBox.gameObject.SetActive(false);
    }


    #endregion

    #region 攻撃ボタンフリック時
    /// <summary>
    /// どちらかにフリックした際の挙動を制御する
    /// </summary>
    private void OnFlickAttackButton()
    {
    }
    #endregion

    #region アクティブスキル時
    /// <summary>
    /// スキルボタン長押しチェック
    /// </summary>
    private void SkillButtonLongPushCheck()
    {
        // 入力状態にない場合処理しない
        if (b_Mgr.state != BattleManager.State.PlayerAttackSelectPhase || Input.GetMouseButton(0) == false)
        {
            // Leaving the selection phase or releasing mouse button 0 cancels the hold and closes
            // the detail panel, which is what hides the panel when the press ends.
            hold_timer = 0;
            is_push_skill = false;
            //スキル説明BOX
            if (SkillBox.gameObject.activeSelf)
                CloseSkillBox();
        }
        // While a hold is active the timer advances through SkillHoldCheck. Otherwise it stays at
        // 0.
        if (is_push_skill)
        {
            SkillHoldCheck(push_skill_idx);
        }
        else
        {
            hold_timer = 0;
        }
    }

    /// <summary>
    /// With enable false the banner is hidden without reading unit or idx, so callers may rely on
    /// the defaults when hiding.
    /// </summary>
    public void SetSkillName(bool enable, Unit unit = null, int idx = 0)
    {
        if (enable)
        {
            SkillName.SetUpName(unit, idx);
        }
        SkillName.gameObject.SetActive(enable);
    }

    /// <summary>
    /// フリックの演出
    /// </summary>
    private void FlickCheckAttackButton()
    {
        // Uses the start position and timer kept by TapAndFlick. A press within
        // FLICK_THRESHOLD_TIME whose vertical movement exceeds its horizontal calls
        // OnFlickAttackButton and returns without zeroing the timer. Any other press resets it.
        touchEndPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
        if (FlickTimeDeltatime <= FLICK_THRESHOLD_TIME) // 0.5秒以下
        {
            var dx = touchEndPos.x - touchStartPos.x;
            var dy = touchEndPos.y - touchStartPos.y;
            // 縦方向のフリック
            if (Mathf.Abs(dx) < Mathf.Abs(dy))
            {
                OnFlickAttackButton();
                return;
            }
        }
        FlickTimeDeltatime = 0.0f;
    }
    #endregion

    #region デバック用
    public static bool OrverDriveModeDebugParam = false;
    public static bool SpecialAttackModeDebugParam = false;
    #endregion
}
