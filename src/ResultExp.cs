/*
 * Shows the experience gained in a battle: one gauge and label for the player's own level, and one
 * gauge per own party unit, all filled from DataBattle.BattleEnd. SetUp must run first, because it
 * finds BattleManager and builds the _unitExpBar list that the later states walk. StartScene moves
 * to GAUGE_START, where Update enables every gauge and starts a looping sound once. In GAUGE_UP it
 * then waits for a tap, for every gauge to finish, or for three seconds. On leaving, it stops the
 * sound, shows the next button and, after a level-up, opens the rank-up popup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戦闘結果EXP確認
/// </summary>
public class ResultExp : MonoBehaviour {
    private enum eState
    {
        INVALID = 0,
        SLIDE_IN,
        GAUGE_START,
        GAUGE_UP,
        NEXT_WAIT,
        END,
    }

    private BattleManager b_Mgr = null;
    
    [SerializeField]
    private GameObject uiRoot = null;

    [SerializeField]
    private List<UILabel> _unitExpLabel = null;

    private List<Gauge> _unitExpBar = null;

    [SerializeField]
    private UIGrid _unitGrid = null;
    [SerializeField]
    private GameObject _nextButton = null;
    private long _getExp = 0;
    [SerializeField]
    private Gauge _expBar = null;
    [SerializeField]
    private UILabel _expLabel = null;

    [SerializeField]
    private GameObject _UnitIconPrefab = null;
    [SerializeField]
    private GameObject _UnitExpBarPrefab = null;

    [SerializeField]
    private GameObject _rankUpPrefab = null;

    private float _timer = 0f;
    private int gauge_channel;


	private eState _state = eState.INVALID;


	/// <summary>
	/// Returns the exp of the DataMaster.mLevel entry at index current while current is at most
	/// max, and 0 beyond it. For example, with max 50, current 12 yields mLevel[12].exp and current
	/// 51 yields 0. It sets the initial gauge limit and is also handed to Gauge.SetUp as a
	/// callback.
	/// </summary>
	long UserExpMaxFunc(int current, int max, bool lvup)
	{
		if(current <= max)
		{
			return DataMaster.mLevel[current].exp;
		}
		return 0;
	}


    /// <summary>
    /// 結果表示初期化
    /// </summary>

    public void SetUp()
    {
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();

        _unitExpBar = new List<Gauge>();
        _unitExpLabel = new List<UILabel>();

        _getExp = DataBattle.BattleEnd.user_levelup.add_user_exp;
        _expLabel.text = "EXP+" + _getExp.ToString();

		int max_level = 0;
		// The cap is the highest level field in the table, not its entry count; an empty table
		// leaves it at 0.
		foreach(var level in DataMaster.mLevel)
		{
			max_level = Mathf.Max(max_level, level.level);
		}

		_expBar.SetUp(_getExp, DataBattle.BattleEnd.user_levelup.before_user_exp, UserExpMaxFunc(DataBattle.BattleEnd.user_levelup.before_user_level, max_level, false), 2f, DataBattle.BattleEnd.user_levelup.before_user_level, max_level,UserExpMaxFunc);
        // In single play every non-friend unit gets a panel, and its party index doubles as the
        // index into before_chars.
        if (!b_Mgr.isMultiPlay)
        {
            for (int i = 0; i < b_Mgr.PlayersList.Count; i++)
            {
                if (!b_Mgr.PlayersList[i].GetComponent<Unit>().isFriendUnit)
                {
                    SetPanel(i, i);
                }
            }
        }
        else
        {
            // In multiplay only the party entries that are this player's units get a panel. The
            // data index is the unit's position j in GetMyUnit, so before_chars is read in that
            // list's order.
            List<GameObject> playerList = b_Mgr.GetMyUnit();
            for (int i = 0; i < b_Mgr.PlayersList.Count; i++)
            {
                for (int j = 0; j < playerList.Count; j++)
                {
                    if (b_Mgr.PlayersList[i].gameObject == playerList[j])
                    {
                        SetPanel(i,j);
                        break;
                    }
                }
            }
        }

        _unitGrid.Reposition();
    }

    /// <summary>
    /// EXP増え始める
    /// </summary>
    public void StartScene()
    {
        _state = eState.GAUGE_START;
    }    

    
    void Update()
    {
        if (_state == eState.GAUGE_START)
        {
            StartExpGauge();
        }
        else if (_state == eState.GAUGE_UP)
        {
            AddExpGauge();
        }
        else if (_state == eState.NEXT_WAIT)
        {

        }
    }

    private void StartExpGauge()
    {
        // The state is switched first so this setup runs on a single frame. The channel id is kept
        // so AddExpGauge can stop the loop.
        _state = eState.GAUGE_UP;
        for (int i = 0; i < _unitExpBar.Count; i++)
        {
            _unitExpBar[i].enabled = true;
        }
        _expBar.enabled = true;

        gauge_channel = LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_010_lp);
    }
    private bool IsGaugeAnimeEnd()
    {
        // There is one slot per unit gauge plus one for the user gauge, and each finished gauge
        // removes one. With three units num starts at 4 and reaches 0 only when all four report
        // IsEnd.
        int num = _unitExpBar.Count + 1;
        for (int i = 0; i < _unitExpBar.Count; i++)
        {
            if (_unitExpBar[i].IsEnd())
            {
                num--;
            }
        }

        if (_expBar.IsEnd())
        {
            num--;
        }

        return num == 0;
    }
    /// <summary>
    /// EXP増え中
    /// </summary>
    private void AddExpGauge()
    {
        if (Input.GetMouseButtonUp(0) || IsGaugeAnimeEnd())
        {
            // A tap, or all gauges finishing, sets the timer to 3 and skips every gauge to its
            // end. The deltaTime added below keeps the timer at 3 or more, so the state leaves
            // GAUGE_UP on this same frame.
            _timer = 3f;
            for (int i = 0; i < _unitExpBar.Count; i++)
            {
                _unitExpBar[i].Skip();
            }
            _expBar.Skip();
        }

        _timer += Time.deltaTime;
        // If neither the units nor the user gained any exp, the scene advances at once instead of
        // waiting out the three seconds.
        if (_timer >= 3f || (DataBattle.BattleEnd.add_char_exp <= 0 && DataBattle.BattleEnd.user_levelup.add_user_exp <= 0 ))
        {
            LanritecSndChannel.Instance.StopChannel(gauge_channel);

            _nextButton.SetActive(true);
            _timer = 0;
            _state = eState.NEXT_WAIT;

            // Any nonzero is_levelup counts as a level-up; the popup is created under uiRoot with
            // the stamina value from BattleManager.
            if (DataBattle.BattleEnd.user_levelup.is_levelup != 0)
            {
                NGUITools.AddChild(uiRoot, _rankUpPrefab).GetComponent<UICommon_RankUpPopup>().Init(UICommon_RankUpPopup.Type.BATTLE, b_Mgr.clear_stamina);
            }
        }
    }

    /// <summary>
    /// ユニットのEXPバー設定
    /// </summary>
    /// <param name="party_idx">パーティー順番</param>
    /// <param name="data_idx">データ順番</param>
    private void SetPanel(int party_idx,int data_idx)
    {
        var unitObj = b_Mgr.PlayersList[party_idx];
        var unit = unitObj.GetComponent<Unit>();

        var charPanel = NGUITools.AddChild(_unitGrid.gameObject, _UnitIconPrefab).GetComponent<UIUnitPanel>();
        // 150を180で表示
        charPanel.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        charPanel.SetUp(data_idx, b_Mgr.GetFaceIcon(party_idx), (int)unit.Param.UnitAttribute, false);

        var _UnitExpBar = NGUITools.AddChild(_unitGrid.gameObject, _UnitExpBarPrefab).GetComponent<Gauge>();

        var data = DataMaster.GetAwakeInfo(unit.Param.AwakeId);
        int max_level = data.max_level;

        long getChrExp = DataBattle.BattleEnd.add_char_exp;
        long befExp = DataBattle.BattleEnd.before_chars[data_idx].Exp;
        // before_chars holds total exp, so the threshold of the unit's current level from
        // GetLevelInfo(2, level) is subtracted to get exp within the level. For example, 1500
        // total with a 1200 threshold starts the bar at 300.
        befExp = befExp - DataMaster.GetLevelInfo(2, DataBattle.BattleEnd.before_chars[data_idx].Level).exp;

        _UnitExpBar.SetUp(
            getChrExp,
            befExp,
            charPanel.GaugeMaxFunc(DataBattle.BattleEnd.before_chars[data_idx].Level + 1, max_level, false),
            2f,
            DataBattle.BattleEnd.before_chars[data_idx].Level,
            max_level,
            charPanel.GaugeMaxFunc);

        // The offset is set while the bar is still a child of the grid. Assigning transform.parent
        // afterwards keeps the world position, and the scale is then reset to one under the
        // enlarged panel.
        _UnitExpBar.transform.localPosition = new Vector3(0, -104f, 0);
        _UnitExpBar.transform.parent = charPanel.transform;
        _UnitExpBar.transform.localScale = Vector3.one;

        _unitExpBar.Add(_UnitExpBar);
        _unitExpLabel.Add(charPanel.GetComponentInChildren<UILabel>());

        // Every unit label shows the same shared add_char_exp amount, and the bar stays disabled
        // until StartExpGauge enables it with the others.
        _unitExpLabel[data_idx].text = "EXP+" + DataBattle.BattleEnd.add_char_exp.ToString();
        _unitExpBar[data_idx].enabled = false;
    }
}
