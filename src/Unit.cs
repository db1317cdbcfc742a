using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Env = LanritecDefinition_ENV;

public partial class Unit : MonoBehaviour
{
    [SerializeField]
    public Unit_Base.UnitParam Param = new Unit_Base.UnitParam();
    public Unit_Base.UnitParam DefaultParam = new Unit_Base.UnitParam();

    public int UnitTID = 0;
    public int ActorID = 0;

    public float UnitTimeLine = 0;

    [SerializeField]
    private Unit_Base.eUnitType _UnitType;
    public Unit_Base.eUnitType UnitType { get { return _UnitType; } set { _UnitType = value; } }
    [SerializeField]
    private Unit_Base.eUnitState _unitState;
    public Unit_Base.eUnitState UnitState { get { return _unitState; } set { _unitState = value; } }

    public Vector3 UnitDefaultPos = new Vector3();

    public float _spCont = 0;

    public GameObject _bulletPref;     //弾薬プレハブ
    public GameObject _bulletInstance;  //弾薬インスタンス

    public UnitAbility AtkAbility;          //ｽｷﾙｱﾋﾞﾘﾃｨ
    public UnitAbility SAtkAbility;          //ｽｷﾙｱﾋﾞﾘﾃｨ
    public UnitAbility SpAbility;          //SPｱﾋﾞﾘﾃｨ


    public List<UnitAbility> activeSkillAbility = new List<UnitAbility>();  //アクティブスキルアビリティ
    private UnitSp _baseSp;           //SP基底クラス
    private UnitSkill _baseSkill;
    public UnitCondition _baseCondition;

    public UnitSkill BaseSkill { get { return _baseSkill; } }
    public BattleManager BattleMgr { get { return b_Mgr; } }

    public SpineManager _spineManager;    //SPineﾏﾈｰｼﾞｬｰ
    protected PlayerController p_Con;      //ﾌﾟﾚｲﾔｰｺﾝﾄﾛｰﾗｰ
    protected BattleManager b_Mgr;        //ﾊﾞﾄﾙﾏﾈｰｼﾞｬｰ
    protected HateController h_Con;        //ﾍｲﾄｺﾝﾄﾛｰﾗｰ

    private Slider _hpSlider;            //HPｽﾗｲﾀﾞｰ
    private Slider _spSlider;            //SPｽﾗｲﾀﾞｰ
    private Image _hpGreenSlider;
    private Image _hpRedSlider;
    private GameObject SPMaxGauge;

    private Text _atkName;
    public GameObject UnitSpButton;
    public GameObject TurnCirecle;       //自分のターンを示す。

    public Texture2D HenshinFukidashiTexture;       //フキダシテクスチャ
    public Texture2D HenshinFukidashiSiroTexture;     //フキダシ白テクスチャ

    public Texture2D SpCutInCharaTexture;

    public Texture SPCutInWazaTexture;
    public Texture SPCutInKojoTexture;      //固有カットインテクスチャ
    public GameObject CBCutInPrefab;

    public Texture2D CBCutInDefaultTexture;

    public Texture SPBgTexture;

    public Material NormalMaterial;   //Spineアタッチする用デフォルトマテリアル
    public Material AdditiveMaterial;  //無限残像用加算マテリアル

    public Shader NormalShader;  //Spineアタッチする用デフォルトシェーダ
    public Shader AdditiveShader;  //無限残像用加算マテリアルシェーダ

    public GameObject _CnvsObj;      //スペシャルアクション表示キャンパス
    private GameObject _CnvsDamageObj;

    public UnitData LoadUnitData;       //読み込んだデータ保存

    [CheckOnly]
    public GameObject AttackTargetObj;   //プレイヤーユニットが選択した攻撃対象
    public List<List<GameObject>> _attackTargetObjs;

    public bool isCritical = false;     //フォーカスしたかどうか

    public bool isFriendUnit = false;     //くすんだ状態でフォーカスしたかどうか

    public bool isComboSpecial = false; //コンボアタックスペシャル用ﾌﾗｸﾞ

    public bool isEnemy = false;        //該当ﾕﾆｯﾄが敵かどうか

    public bool isBoss = false;         //エネミーの場合に限りボスかどうかを判定

    public bool isDead;

    public bool isAttackSelectMode = false; //ユーザーが攻撃先を選択出来る状態になった時にtrue

    public bool isSubComboNow = false;

    public bool isLastATK = false;    //今回の攻撃が3発目の強攻撃モーション始まり時にTrue

    public bool SpOkFlg = false;       //SP発動許可

    public bool isRushOkFlg = false;      //連撃対象
    public bool isRushSpecialOkFlg = false;      //連撃対象

    public Unit.eTiming lastTiming;      //前回入力されたATK種。

    public bool isDamage = false;    //攻撃先選択状態か否か

    public bool isSPReady = false;      //SP発動準備が完了したか

    public bool isAlreadyInputFlg = false;    //入力結果が確定しているかどうか

    public bool isAutoUnit = false;      //オートバトルで動かすユニットかどうかのフラグ

    public int isHostSubUnit; //ホストのサブユニット側で、メインとサブが逆転してるかどうか  1：メインユニット  2：サブユニット

    public bool isReqUpdateBuffIcon; //バフアイコン更新要求
    public bool isReqSortBuffIcon; //バフアイコンソート要求

    public ApiDef.LerpCharData EnemyLerpData;    //エネミー抽選データ保持用
    public List<ApiDef.LerpSkillData> EnemySkillLerpData; //エネミーが持つスキル抽選データ保持用
    public string UnitAttackName;   //アタックの名称格納
    public bool isSPChargeMode = false;  //SPモードにてUpDown倍率表示状態時にON
    public int OverKillDamage;     //オーバーキルした時に生じるダメージ値
    public IEnumerator AttributeDownCoroutine;

    // eAttackSetType: the copy in Unit.Timeline.cs builds; these values are used nowhere
#if BATTLE_UNUSED_COPY
    public enum eAttackSetType
    {
        NONE = -1, //リセットされた
        SMASH_ATTACK, //スマッシュアタック
        BOOST_ATTACK, //ブーストアタック
        SP_ATTACK, //SPアタック
        SLIP_ATTACK, //強攻撃のPush up版

    }
#endif
    public eAttackSetType AttackSetType;    //技をセットした時のタイプ

    private IEnumerator StepCoroutine;
    private IEnumerator DamageEffectCoroutine;
    private IEnumerator RushCoroutine;
    private IEnumerator SPRushCoroutine;
    public IEnumerator EnemySpDownCoroutine;

    public Tween Shake;       //揺れ用TransformTween

    public GameObject EffectAura;

    public int UI_OrderNum = 0;
    public int TotalDamage = 0;

    private bool isCallTransformStart = false;  //前の変身から1秒以上すぎたか
    public bool StAttackHitFlg = false; //弱攻撃が当たったかどうか
    public bool FirstStAttackHitFlg = false; //初回の弱攻撃が当たったかどうか
    public bool SkAttackHitFlg = false; //強攻撃が当たったかどうか
    public bool RushLastAttackHitFlg = false; //ラッシュ最終技が当たったかどうか

    public bool isLongDownTimeAnimationUnit;
    public bool isRushInputNowFlg;
    public bool isRushSpecialInputNowFlg;

    public float RushInputTime = 1f;
    public float RushSpecialInputTime = 1f;

    public List<Condition_Base.UnitConditionParam> rsvCondition = new List<Condition_Base.UnitConditionParam>();
    public UseActiveSkill UseActiveSkill = new UseActiveSkill();

    Condition_Base.eConditionType _lastCondition = 0;

    public bool isFirstRushOrSPHit = true;

    float ShooterOffsetPos = 2f;

    GameObject Zanzouobj;
    GameObject Zanzouobj2;
    GameObject Zanzouobj3;
    GameObject Zanzouobj4;
    GameObject Zanzouobj5;
    GameObject Zanzouobj6;
    GameObject Zanzouobj7;

    public bool isFirstStDamage = true;
    public bool isFirstRhDamage = true;
    public bool isFirstSpDamage = true;

    public int user_id = -1;

    public GameObject _atkPosBarObj;
    public GameObject _atkPosIconPref;
    public GameObject _atkPosIconInstance;
    TweenPosition _twp = null;

    readonly string[] tresure_icon_name = {
        "Eff_tresureWh",
        "Eff_tresureBl",
        "Eff_tresureGd"
    };

    List<BuffIcon> _buffIcon = new List<BuffIcon>(3);   //バフアイコン
    List<int> buff_value = new List<int>(11);   //バフ&デバフ値
    List<int> current_buff_value = new List<int>(11);    //現在のバフ&デバフ値

    readonly int POSGAUGE_WIDTH = 305;
    readonly float POSGAUGE_DIFF = 3.05f;
    readonly float POSGAUGE_OFFSET = 30f;

    UITexture[] timeline_icon = null;
    public bool isEmphasis = false;

    void Start()
    {
        Init();
        if (_baseSp != null)
        {
            _baseSp.InitData(Param.SpID);
        }
        _buffIcon = new List<BuffIcon>();
        for (int i = 0; i < 3; i++)
        {
            _buffIcon.Add(null);
        }

        for (int i = 0; i < 11; i++)
        {
            buff_value.Add(0);
            current_buff_value.Add(0);
        }
    }

    #region Initialize
    /// <summary>
    /// 各種オブジェクトの初期化
    /// </summary>
    void Init()
    {
        try
        {
            {
                _spineManager = GetComponent<SpineManager>();

                if (_spineManager == null)
                {
                    Debug.LogError("Unit Init Failed ! SpineManager is Null");
                    return;
                }

                var AtkAbilities = GetComponents<UnitAbility>();

                if (AtkAbilities.Length <= 4)
                {
                    Debug.LogError("Unit Init Failed ! BaseAtk is Null");
                    return;
                }

                AtkAbility = AtkAbilities[0];

                SAtkAbility = AtkAbilities[1];

                SpAbility = AtkAbilities[2];

                activeSkillAbility.Add(AtkAbilities[3]);
                activeSkillAbility.Add(AtkAbilities[4]);

                _baseSp = GetComponent<UnitSp>();
                if (_baseSp == null)
                {
                    Debug.LogError("Unit Init Failed ! BaseSp is Null");
                    return;
                }
                _baseSkill = GetComponent<UnitSkill>();
                if (_baseSkill == null)
                {
                    Debug.LogError("Unit Init Failed ! _baseSkill is Null");
                    return;
                }
                _baseCondition = GetComponent<UnitCondition>();
                if (_baseCondition == null)
                {
                    Debug.LogError("Unit Init Failed ! _baseCondition is Null");
                    return;
                }
                h_Con = GameObject.FindWithTag("HateController").GetComponent<HateController>();
                if (h_Con == null)
                {
                    Debug.LogError("Unit Init Failed ! HateController is Null");
                    return;
                }
                b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
                if (b_Mgr == null)
                {
                    Debug.LogError("Unit Init Failed ! BattleManager is Null");
                    return;
                }
                p_Con = GameObject.FindWithTag("PlayerController").GetComponent<PlayerController>();
                if (p_Con == null)
                {
                    Debug.LogError("Unit Init Failed ! PlayerController is Null");
                    return;
                }
                _CnvsObj = transform.Find("Canvas/Status").gameObject;
                _CnvsDamageObj = transform.Find("Canvas/Damage").gameObject;
                _hpSlider = _CnvsObj.transform.FindChild("HpSlider").GetComponent<Slider>();
                if (isEnemy) _hpGreenSlider = _hpSlider.transform.FindChild("Fill Area/Fill").GetComponent<Image>();
                if (isEnemy) _hpRedSlider = _hpSlider.transform.FindChild("Fill Area/FillRd").GetComponent<Image>();
                if (isEnemy) SPMaxGauge = _CnvsObj.transform.FindChild("SpSlider/SPmaxGauge").gameObject;
                if (!isEnemy)
                {
                    TurnCirecle = transform.Find("eff_circle").gameObject;
                }

                if (ABLoaderSpineChar.isTransformChangePossible(Param.UnitMID))
                {
                    ABLoaderSpineChar.ChangeSpineData(gameObject, Param.UnitMID, true);
                    InitSpineEventDelegate();

                    ABLoaderSpineChar.ChangeSpineData(gameObject, Param.UnitMID, false);
                    _spineManager.AnimationTransformEndEvent += TransformEnd;
                    _spineManager.ResetCallBack();

                }
                else
                {
                    ABLoaderSpineChar.ChangeSpineData(gameObject, Param.UnitMID, true);
                    InitSpineEventDelegate();
                    _spineManager.ResetCallBack();
                    if (_spineManager.CheckAnimationName(0 + "0_" + SpineManager.eUnitMotion.transform.ToString(), false))
                    {
                        // エネミーはボスステージの場合のみ変身待機中にする
                        if (!isEnemy || b_Mgr.APIBattleData.AllBattleData[b_Mgr.NowWave].isBossStage)
                        {
                            _spineManager.DisableUnitSkeleton();
                        }
                    }
                }
                if (isEnemy)
                {
                    _atkName = _CnvsObj.transform.FindChild("Atack Name").GetComponent<Text>();
                    _spineManager.FlipX(true);
                }
                _spSlider = _CnvsObj.transform.FindChild("SpSlider").GetComponent<Slider>();

                NormalShader = Shader.Find("Spine/Skeleton");
                AdditiveShader = Shader.Find("Sprites/Custom");
                MoveEnd();

                bool isLocalUnit = false;

                if (b_Mgr.isMultiPlay)
                {
                    // マルチの場合は自身のユニットかどうかチェックする
                    List<GameObject> myUnits = b_Mgr.GetMyUnit();

                    if (myUnits == null)
                    {
                        b_Mgr.BattleError();
                        b_Mgr.isMultiPlay = false;
                        b_Mgr._state = BattleManager.State.Error;
                        Loading.FinishConnecting();
                        return;
                    }

                    for (int i = 0; i < myUnits.Count; i++)
                    {
                        if (gameObject == myUnits[i])
                        {
                            isLocalUnit = true;
                            break;
                        }
                    }
                }

                if (b_Mgr.isMultiPlay && !isLocalUnit)
                {
                    PhotonRoomManager.InRoomPlayerData _data = b_Mgr.GetInRoomData(UI_OrderNum);

                    UnitDataSet(_data.TCharaData, _data.TSkillData);
                    user_id = _data.PlayerID;

                }
                else
                {
                    UnitDataSet(null, null);
                }

                _attackTargetObjs = new List<List<GameObject>>();

                if (isEnemy)
                {
                    //中の人がいる敵ユニット。　BattleStart（）実行時には　Stageのユニットが全員生成し終わっている事が前提条件
                    if (EnemySpDownCoroutine != null)
                    {
                        StopCoroutine(EnemySpDownCoroutine);
                    }
                    EnemySpDownCoroutine = EnemySpCountDown(true);
                    StartCoroutine(EnemySpDownCoroutine);
                }

                if (b_Mgr.isMultiPlay)
                {
                    isAttackSelectMode = true; // Upしても選択できるようにするため
                }

            }
        }
        catch (Exception e_DBGMSG)
        {
            if (e_DBGMSG != null)
            {
                LanritecDebug.LogError("ユニットデータ初期化失敗 UnitMID:" + Param.UnitMID + " Error:" + e_DBGMSG, "?");
                if (b_Mgr != null)
                {
                    b_Mgr._state = BattleManager.State.Error;
                }
                return;
            }

        }
    }
    #endregion Initialize

}
