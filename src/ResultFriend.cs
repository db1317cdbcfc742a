/*
 * Builds the friend row of the single-play battle result. Each friend unit in the party gets an
 * icon panel showing the helper's name from the first UIResultManager._otherProf entry, plus a
 * friend button when that user is not yet in the player's friend list. SetUp has to run before
 * StartScene, and the button only acts once StartScene has set NEXT_WAIT.
 */
using UnityEngine;

/// <summary>
/// 戦闘結果フレンド(マルチじゃない版)
/// </summary>
public class ResultFriend : MonoBehaviour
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
    private GameObject _UnitIconPrefab = null;
    [SerializeField]
    private GameObject _friendParts = null;
    [SerializeField]
    private UIGrid _friendGrid = null;
    
	private float _timer = 0f;

    private eState _state = eState.INVALID;

    /// <summary>
    /// 結果表示初期化
    /// </summary>
    public void SetUp()
    {
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
        r_Mgr = GameObject.FindWithTag("UIManager").GetComponent<UIResultManager>();

        // cnt counts every party entry passed so far, so at a friend unit it equals that unit's
        // party index and selects its face icon.
        int cnt = 0;
        foreach (var plr in b_Mgr.PlayersList)
        {
            var units = plr.GetComponent<Unit>();
            if (!units.isFriendUnit)
            {
                cnt++;
            }
            else
            {
                var charPanel = NGUITools.AddChild(_friendGrid.gameObject, _UnitIconPrefab).GetComponent<UIUnitPanel>();
                charPanel.SetUp(cnt,b_Mgr.GetFaceIcon(cnt), (int)units.Param.UnitAttribute,true);
                // 150を180で表示
                charPanel.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

                GameObject friend = NGUITools.AddChild(_friendGrid.gameObject, _friendParts);
                friend.transform.parent = charPanel.transform;
                friend.transform.localScale = Vector3.one;

                friend.GetComponentInChildren<UILabel>().text = r_Mgr._otherProf[0].Name;

                // フレンドでない場合は追加できるように
                // フレンドだと紹介できるように
                if (DataUserInfo.Data.Friends.Find(x => x.profile_data.UserId == r_Mgr._otherProf[0].UserId) == null)
                {
                    // The handler is bound by method name, so renaming PushFriend1 detaches the
                    // button without any compile error.
                    EventDelegate e = new EventDelegate(this, "PushFriend1");
                    friend.transform.FindChild("FriendButton").GetComponent<LanritecUIButton>().onClick.Add(e);
                }

                cnt++;
            }
        }

        _friendGrid.Reposition();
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
    /// Clicks before StartScene are ignored; afterwards they open the friend view for profile 0.
    /// </summary>
    public void PushFriend1()
    {
        if (_state == eState.NEXT_WAIT)
        {
            r_Mgr.ShowFriend(0);
        }
    }
}
