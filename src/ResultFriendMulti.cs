/*
 * Builds the other-players row of the multiplayer battle result; outside multiplay SetUp does
 * nothing. In multiplay it shows the first-meeting bonus text, then adds an icon panel for each
 * party unit belonging to another player. Each panel gets that player's name from
 * UIResultManager._otherProf, block and friend buttons when they are not yet friends, and a First
 * badge for users met for the first time. The buttons are wired by method name to PushBlockN and
 * PushFriendN, which forward to the result manager only after StartScene has set NEXT_WAIT.
 */
using UnityEngine;

/// <summary>
/// 戦闘結果フレンド(マルチ版)
/// </summary>
public class ResultFriendMulti : MonoBehaviour
{
    private enum eState
    {
        INVALID = 0,
        SLIDE_IN,
        NEXT_WAIT,
        END,
    }

    private BattleManager b_Mgr = null;
    private UIResultManager r_Mgr = null;

    [SerializeField]
    private GameObject uiRoot = null;
    [SerializeField]
    private GameObject _nextButton = null;
    [SerializeField]
    private GameObject _friendParts = null;
    // 初めてのマルチフレンド
    [SerializeField]
    private GameObject _firstMeeting = null;
    // ファーストプレイボーナス
    [SerializeField]
    private UILabel _firstMeetingLabel = null;
    [SerializeField]
    private UIGrid _friendGrid = null;
    [SerializeField]
    private GameObject _UnitIconPrefab = null;
    // ファーストプレイボーナス　初回フレンドプレイボーナス
    [SerializeField]
    private UILabel _initBonusNum = null;
    
    // タイマー
    private float _timer = 0f;
    // ステート
    private eState _state = eState.INVALID;

    /// <summary>
    /// 結果表示初期化
    /// </summary>
    public void SetUp()
    {
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
        r_Mgr = GameObject.FindWithTag("UIManager").GetComponent<UIResultManager>();

        if(b_Mgr.isMultiPlay)
        {
            // ボーナス
            _firstMeeting.SetActive(true);
            // ファーストプレイボーナス文言
            if (DataBattle.BattleEnd.first_meet_users.Count > 0)
            {
                // With first meetings the text gets the count and the total reward, count times
                // meet_reward.Num; for example, 2 users and Num 50 give 2 and 100. Otherwise only
                // the per-meeting reward is shown.
                _firstMeetingLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText3, new object[] { DataBattle.BattleEnd.first_meet_users.Count, DataBattle.BattleEnd.meet_reward.Num * DataBattle.BattleEnd.first_meet_users.Count });
            }
            else
            {
                _firstMeetingLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText14, new object[] { DataBattle.BattleEnd.meet_reward.Num });
            }

            int cnt = 1;
            var playerList = b_Mgr.GetMyUnit();
            for (int i = 0; i < b_Mgr.PlayersList.Count; i++)
            {
                // A unit is skipped when its ActorID matches any of this player's units or, past
                // index 0, the ActorID at party index 0. With an empty GetMyUnit list nothing is
                // skipped.
                bool find = false;
                for (int j = 0; j < playerList.Count; j++)
                {
                    int actorId = b_Mgr.PlayersList[i].GetComponent<Unit>().ActorID;
                    int myId = playerList[j].GetComponent<Unit>().ActorID;

                    // 本人データ
                    int mainId = b_Mgr.PlayersList[0].GetComponent<Unit>().ActorID;

                    // idで判断
                    if (actorId == myId || (i > 0 && actorId == mainId))
                    {
                        find = true;
                        break;
                    }
                }

                // idで判断
                if (!find)
                {
                    var units = b_Mgr.PlayersList[i].GetComponent<Unit>();

                    var charPanel = NGUITools.AddChild(_friendGrid.gameObject, _UnitIconPrefab).GetComponent<UIUnitPanel>();
                    // Party index i selects both the face icon and, below, the profile in
                    // _otherProf, so that list is read in party order.
                    charPanel.SetUp(i, b_Mgr.GetFaceIcon(i), (int)units.Param.UnitAttribute, true);

                    GameObject friend = NGUITools.AddChild(_friendGrid.gameObject, _friendParts);
                    friend.transform.parent = charPanel.transform;

                    friend.GetComponentInChildren<UILabel>().text = r_Mgr._otherProf[i].Name;

                    // フレンドでない場合は追加できるように
                    // フレンドだと紹介できるように
                    if (DataUserInfo.Data.Friends.Find(x => x.profile_data.UserId == r_Mgr._otherProf[i].UserId) == null)
                    {
                        // Handlers are looked up by name with i + 1, so party index 2 binds
                        // PushBlock3 and PushFriend3, which call ShowBlock(2) and ShowFriend(2).
                        // Handlers exist for indexes 0 to 3.
                        EventDelegate e = new EventDelegate(this, "PushBlock" + (i + 1));
                        friend.transform.FindChild("BlockButton").GetComponent<LanritecUIButton>().onClick.Add(e);

                        EventDelegate e2 = new EventDelegate(this, "PushFriend" + (i + 1));
                        friend.transform.FindChild("FriendButton").GetComponent<LanritecUIButton>().onClick.Add(e2);
                    }
                    else
                    {
                        // For users already in the friend list both buttons are hidden instead of
                        // wired.
                        friend.transform.FindChild("BlockButton").gameObject.SetActive(false);
                        friend.transform.FindChild("FriendButton").gameObject.SetActive(false);
                    }

                    // 初めてのフレンド
                    foreach (var user_id in DataBattle.BattleEnd.first_meet_users)
                    {
                        // The badge shows when the unit's user_id appears in first_meet_users; a
                        // repeated id just sets it active again.
                        if (user_id == units.user_id)
                        {
                            friend.transform.FindChild("First").gameObject.SetActive(true);
                        }
                    }

                    cnt++;
                }
            }

            _friendGrid.Reposition();
        }
    }

    /// <summary>
    /// 始める
    /// </summary>
    public void StartScene()
    {
        _state = eState.NEXT_WAIT;
    }

    void Update()
    {
        if (_state == eState.NEXT_WAIT)
        {
        }
    }

    /// <summary>
    /// Each handler is ignored until StartScene and passes its zero-based slot, one less than the
    /// number in its name.
    /// </summary>
    public void PushFriend1()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowFriend(0);
        }
    }

    public void PushFriend2()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowFriend(1);
        }
    }

    public void PushFriend3()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowFriend(2);
        }
    }

    public void PushFriend4()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowFriend(3);
        }
    }

    public void PushBlock1()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowBlock(0);
        }
    }

    public void PushBlock2()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowBlock(1);
        }
    }

    public void PushBlock3()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowBlock(2);
        }
    }

    public void PushBlock4()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowBlock(3);
        }
    }
}
