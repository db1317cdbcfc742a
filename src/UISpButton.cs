/*
 * Shows one unit's SP and HP gauges, rarity stars, attribute icon and dead or auto state on an SP
 * button. Start finds the controllers and builds the star, attribute and rhombus decorations once
 * from the unit's parameters. Update then refreshes the gauges on every unpaused frame. If the
 * controllers or _ctrlUnit are missing, Start logs an error and stops setup.
 */
using UnityEngine;

/// <summary>
/// SPボタン UIパーツにアタッチしてある
/// </summary>
public class UISpButton : MonoBehaviour
{
    BattleManager b_Mgr;
    private PlayerController _pCon;
    /// <summary>
    /// Must be assigned before Start; Update reads it every frame.
    /// </summary>
    [CheckOnly] public Unit _ctrlUnit;    // このボタンで操作するキャラ
    [SerializeField] private UISlider _spGauge;   // SPゲージ
    [SerializeField] private UISprite _spThumb;   // SPゲージの先端
    /// <summary>
    /// Fraction of the gauge that counts as empty; see the formula in Update.
    /// </summary>
    [SerializeField] private float _spOffset;     // ゲージ量を調整するためのオフセット

    [SerializeField] private UISlider _hpGauge;   // HPゲージ
    [SerializeField] private GameObject _spFlickObj;// こいつがアクティブになったら、SPボタンが光る
    [SerializeField] private UISprite _hpGaugeSprite;

    [SerializeField] private GameObject _strengthFramePos;
    [SerializeField] private GameObject _strengthPos;
    [SerializeField] private GameObject _starPos;
    [SerializeField] private GameObject _stars6;
    [SerializeField] private GameObject _attrPos;
    [SerializeField] private GameObject _backGround;

    [SerializeField] private GameObject _isAutoLabel;
    [SerializeField] private GameObject _isDeadSprite;
    
    [SerializeField] private GameObject _StarPrefab;
    [SerializeField] private GameObject _StrengthPrefab;
    [SerializeField] private System.Collections.Generic.List<GameObject> _AttrPrefab;

    
    public UISprite CharIconTexture;

    private float _spCoolTime = 1F;
    private float _spProgress = 1F;

	void Awake () {
        
	}

	void Start () {
		_pCon = GameObject.FindGameObjectWithTag("PlayerController").GetComponent<PlayerController>();
		if(_pCon == null) {
			LanritecDebug.LogError("PlayerController設定失敗)", CLASS_NAME);
            return;
		}
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
		if(b_Mgr == null) {
			LanritecDebug.LogError("BattleManager設定失敗)", CLASS_NAME);
            return;
		} 
        if(_ctrlUnit == null) {
            LanritecDebug.LogError("ユニット設定失敗", CLASS_NAME);
            return;
        }

        // Set to zero before the NotCommApi check, so it is zero even when the decorations are
        // skipped.
        _spCoolTime = 0;
        
        // With NotCommApi set, no stars, attribute icon or rhombus are built.
        if(DataCommon.Data.Common.NotCommApi == true) return;

        // キャラのレアリティ、フレーム、五角形を取得
        DataUserInfo.CharDtatRef InitData = new DataUserInfo.CharDtatRef ();
        InitData.t_char = new ApiDef.t_charData ();
        InitData.t_char.EvolutionId = ((int)(_ctrlUnit.Param.EvolutionId));
        InitData.t_char.AwakeId = ((int)(_ctrlUnit.Param.AwakeId));
        InitData.t_char.Exp = (long)0;
        InitData.m_char = new DataMaster.Char ();
        InitData.m_char.m_attribute_id = ((int)(_ctrlUnit.Param.UnitAttribute));

        // キャラのレアリティに応じてレアリティを表示
        int rareNumber = (int)(InitData.t_char.AwakeId);
        // Spacing is 16 for fewer than five stars and 12 for five or more.
        int interval = 0;
        if (rareNumber >= 5){
            interval = 12;
        }else{
            interval = 16;
        }

        for (int i = 0; i < rareNumber; ++i)
        {
            GameObject Myobj = NGUITools.AddChild(_starPos,_StarPrefab);
            //マテリアル名=じぶんスター＋星番号
            Myobj.name = "Star_"+ (i+1);
            // Stars run right to left from x 7. For example, three stars with spacing 16 land at
            // 7, -9 and -25, each 5 below the prefab's y and at a z equal to its index.
            Myobj.transform.localPosition = new Vector3 (-interval * i + 7, Myobj.transform.localPosition.y - 5, i);
        }
        // The attribute's enum value indexes _AttrPrefab directly, so the list needs an entry for
        // every attribute in enum order.
        NGUITools.AddChild(_attrPos,_AttrPrefab[(int)_ctrlUnit.Param.UnitAttribute]);
        UIChara_CommonUIs.SetStars(rareNumber, _starPos.transform, _stars6, "hoshi_5", "result_unit_panel");
        UIChara_CommonUIs.SetRhombus(InitData.t_char.EvolutionId, _strengthFramePos.transform, _strengthPos.transform, _backGround.transform, UIChara_CommonUIs.IMG_NAME_RHOMBUS, UIChara_CommonUIs.IMG_NAME_FRAMES, "result_unit_panel");
    }
	
	// Update is called once per frame
	void Update () {
        // While paused nothing is refreshed, including the dead state.
        if (LanritecTimeScale.Instance.IsPause()) return;
        
        if (_ctrlUnit.isDead) {       // 死んでいれば操作不能
            SetBtnSPReady(false);               
            _isDeadSprite.SetActive(true);
            _spGauge.value = 0F;
            _hpGauge.value = 0.0F;
            _spThumb.enabled = false;           
        } else {
            // SPゲージの量を更新
            _spProgress = _ctrlUnit.GetSpCount();
            // Maps an SP count of 0 to 1000 onto the range offset to 1. With offset 0.1 and count
            // 500, the value is 0.1 + 0.5 * 0.9 = 0.55; a count of 0 gives exactly the offset,
            // which the check below snaps to 0 whenever the offset is at most 0.1.
            _spGauge.value = _spOffset + (_spProgress/1000)* (1F - _spOffset);      // 変換公式～(現在Countの値/Max値) * (100%最新値 -　Disable値(=Offset値))
            if(_spGauge.value <= 0.1f) {
                _spGauge.value = 0f;
            }
            
            // The thumb is hidden at either end. With offset 0.1 it shows only for values strictly
            // between 0.1 and 0.9.
            if(_spGauge.value >= 1f - _spOffset|| _spGauge.value <= _spOffset){         // ゲージが100%ならサムを非表示
                _spThumb.enabled = false;           // 100%以上になってしまうと棒から外れてしまう
            } else {
                _spThumb.enabled = true;
            }
            
            // HPゲージのアップデート
            _hpGauge.value = (float)_ctrlUnit.Param.HP / (float)_ctrlUnit.Param.MAXHP;
            // Any HP below the maximum switches to the other sprite; only full HP uses the green
            // one.
            if(_hpGauge.value < 1f)
            {
            	//HPオレンジ
            	_hpGaugeSprite.spriteName = "gauge_hp_obi_ye";
            }else {
            	//HPグリーン
            	_hpGaugeSprite.spriteName = "gauge_hp_obi_gr";
            }
            _isDeadSprite.SetActive(false);
        }
        
        // オートの場合はオート表示
        if(_ctrlUnit.isAutoUnit == true){
            // The auto label is only switched on here.
            _isAutoLabel.SetActive(true);
        }
	}

    public void PushSpBtn() {
    }


    public void ReleaseSpBtn () {

    }

    void OnFlick()
    {
    }

    public void DragOutSpBtn () { 

    }
	public void SetBtnSPReady(bool isReady){
        _spFlickObj.SetActive(isReady);
        // The forced full gauge lasts only until the next Update, which recomputes the value for a
        // living unit.
        if(isReady) _spGauge.value = 1f;
    }
    	
    // ラッシュモード中はボタン操作不能
    public bool IsRushMode()
    {
        return true;
    }
	
	/// <summary>
	/// The CLAS s_ NAME.
	/// </summary>
	private const string CLASS_NAME = "SpBtn";
}
