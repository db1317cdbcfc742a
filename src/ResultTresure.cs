/*
 * Lays out the treasure boxes and coin totals of a battle result, then opens the boxes on a tap.
 * SetUp creates one BoxOpen per reward under _boxesTf: leader rewards first, then clear rewards,
 * each ordered by treasure_box_id, and last the extra rewards with a positive count. It also sets
 * the coin label and the star coin bonus. After StartScene the first mouse press moves to
 * BOX_OPEN_START, where all boxes start their animation in one frame and the next button appears.
 */
using UnityEngine;

/// <summary>
/// 戦闘結果お宝表示
/// </summary>
public class ResultTresure : MonoBehaviour
{
    public enum eTresureColor
    {
        None = 0,
        Gold,
        Blue,
        White,
        Max,
    }
    /// <summary>
    /// Indexed by treasure_box_id when a box is set up; the SetUp filters only pass ids 0 to 3,
    /// which match these four entries.
    /// </summary>
    public static readonly string[] boxPrefixNames = new string[]
    {
        "takarabox_wh_",
        "takarabox_rd_",
        "takarabox_ao_",
        "takarabox_wh_"
    };

    private enum eState
    {
        INVALID = 0,
        SLIDE_IN,
        WAIT,
        BOX_OPEN_START,
        NEXT_WAIT,
        END,
    }

    private BattleManager b_Mgr = null;

    [SerializeField]
    private GameObject uiRoot = null;

    private int _getCoin = 0;
    [SerializeField]
    private UILabel _coinLabel = null;
    [SerializeField]
    private UILabel _coinBonusLabel = null;

    [SerializeField]
    private GameObject _nextButton = null;

    private float _timer = 0f;

    [SerializeField]
    private Transform _boxesTf;  //箱を並べるトランスフォーム
    [SerializeField]
    private GameObject _boxPrefab; //箱のプレハブ
    [SerializeField]
    private GameObject _boxRect2; // 箱がある場合の背景が小さいほうを出すため

    private eState _state = eState.INVALID;

    private int boxCnt = 0;


    public void SetUp()
    {
        boxCnt = 0;
        //箱のタイプ別パネル展開
        for (int box_type = 0; box_type < (int)eTresureColor.Max; box_type++)
        {
            // The outer loop over box types groups boxes by type, so rewards with ids 2, 0, 2 are
            // created as 0, 2, 2. An id outside 0 to 3 is never shown.
            for (int j = 0; j < DataBattle.BattleEnd.leader_reward.Count; j++)
            {
                if (DataBattle.BattleEnd.leader_reward[j].treasure_box_id == box_type)
                {
                    var box = NGUITools.AddChild(_boxesTf.gameObject, _boxPrefab).GetComponent<BoxOpen>();
                    UISprite r_icon = box.GetItemSprite();
                    DataCommon.Data.SetIcon_Item(ref r_icon, DataBattle.BattleEnd.leader_reward[j].reward.Item_id, DataBattle.BattleEnd.leader_reward[j].reward.Item_type_id);
                    // Leader and clear rewards differ only in the last flag passed to
                    // BoxOpen.SetUp, true here and false below.
                    box.SetUp(r_icon, DataBattle.BattleEnd.leader_reward[j].reward.Num.ToString(), boxPrefixNames[DataBattle.BattleEnd.leader_reward[j].treasure_box_id], DataBattle.BattleEnd.leader_reward[j].reward.Item_type_id,DataBattle.BattleEnd.leader_reward[j].reward.Item_id, false, true);
                    boxCnt++;
                }
            }
        }
        for (int box_type = 0; box_type < (int)eTresureColor.Max; box_type++)
        {
            for (int j = 0; j < DataBattle.BattleEnd.clear_reward.Count; j++)
            {
                if (DataBattle.BattleEnd.clear_reward[j].treasure_box_id == box_type)
                {
                    var box = NGUITools.AddChild(_boxesTf.gameObject, _boxPrefab).GetComponent<BoxOpen>();
                    UISprite r_icon = box.GetItemSprite();
                    DataCommon.Data.SetIcon_Item(ref r_icon, DataBattle.BattleEnd.clear_reward[j].reward.Item_id, DataBattle.BattleEnd.clear_reward[j].reward.Item_type_id);
                    box.SetUp(r_icon, DataBattle.BattleEnd.clear_reward[j].reward.Num.ToString(), boxPrefixNames[DataBattle.BattleEnd.clear_reward[j].treasure_box_id], DataBattle.BattleEnd.clear_reward[j].reward.Item_type_id, DataBattle.BattleEnd.clear_reward[j].reward.Item_id, false, false);
                    boxCnt++;
                }
            }
        }
        // Extra rewards have no box type, so they get an empty prefix name and the sixth flag set,
        // and they are skipped when Num is 0 or less.
        for (int j = 0; j < DataBattle.BattleEnd.extra_endure_reward.Count; j++)
        {
            if (DataBattle.BattleEnd.extra_endure_reward[j].Num > 0)
            {
                var box = NGUITools.AddChild(_boxesTf.gameObject, _boxPrefab).GetComponent<BoxOpen>();
                UISprite r_icon = box.GetItemSprite();
                DataCommon.Data.SetIcon_Item(ref r_icon, DataBattle.BattleEnd.extra_endure_reward[j].Item_id, DataBattle.BattleEnd.extra_endure_reward[j].Item_type_id);
                box.SetUp(r_icon, DataBattle.BattleEnd.extra_endure_reward[j].Num.ToString(), string.Empty, DataBattle.BattleEnd.extra_endure_reward[j].Item_type_id, DataBattle.BattleEnd.extra_endure_reward[j].Item_id, true, false);
                boxCnt++;
            }
        }
        // Reposition lays the new boxes out in the grid; five or fewer boxes also switch on the
        // smaller background.
        _boxesTf.GetComponent<UIGrid>().Reposition();
        if (boxCnt <= 5)
        {
            _boxRect2.SetActive(true);
        }

        // The shown coin total is add_coin plus extra_add_coin; star_add_coin appears only in the
        // bonus label.
        _getCoin = DataBattle.BattleEnd.add_coin + DataBattle.BattleEnd.extra_add_coin;
        _coinLabel.text = "×" + _getCoin.ToString() ;

        // 実績はクリア時のみ
        int starNum = 0;
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
        // Stars are counted as on the star screen: only on a win, and only until the first missing
        // one.
        if (DataCommon.Data.ToBattleEnd.battle_result == Api_09002_BattleEnd.eResult.Win)
        {
            for (int i = 0; i < 3; ++i)
            {
                if (b_Mgr.IsAchieveStar(i))
                {
                    starNum++;
                }
                else
                {
                    break;
                }
            }
        }
        // The bonus line appears only with two or more stars. For example, 2 stars show the star
        // coin amount followed by the localized text formatted with 2; otherwise the label is
        // cleared.
        if (starNum > 1)
        {
            _coinBonusLabel.text = "＋" + DataBattle.BattleEnd.star_add_coin.ToString() + "  " + LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText13, new object[] { starNum });
        }
        else
        {
            _coinBonusLabel.text = string.Empty;
        }
    }


    /// <summary>
    /// タイム増え始める
    /// </summary>
    public void StartScene()
    {
        _state = eState.WAIT;
    }

    void Update()
    {
        if (_state == eState.WAIT)
        {
            Wait();
        }
        else if (_state == eState.BOX_OPEN_START)
        {
            OpenBoxs();
        }
        else if (_state == eState.NEXT_WAIT)
        {
        }
    }

    /// <summary>
    /// Any mouse press while waiting starts the boxes; presses before StartScene are ignored
    /// because the state is still INVALID.
    /// </summary>
    private void Wait()
    {
        //箱スタートに移動
        if (Input.GetMouseButtonDown(0))
        {
            _state = eState.BOX_OPEN_START;
        }
    }

    private void OpenBoxs()
    {
        //箱を開くアニメーションの開始
        for (int i = 0; i < _boxesTf.childCount; i++)
        {
            _boxesTf.GetChild(i).gameObject.GetComponent<BoxOpen>().StartAnim();
        }
        // The opening sound plays once for all boxes, and only when at least one box exists. The
        // state changes right after, so this runs on a single frame.
        if (_boxesTf.childCount >= 1)
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_020);
        }

        _state = eState.NEXT_WAIT;
        //Next表示
        _nextButton.SetActive(true);
    }
}
