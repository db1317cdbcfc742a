/*
 * A pop-up list from which the player picks a character for one party slot, either a quest slot or
 * a multiplayer lobby slot. Init creates one CharaListItem per owned character, marks the ones
 * already placed by their position in priSortList, and remembers the character currently in the
 * target slot. Tapping a row runs CrCharaSelect, which updates the slot badges, waits one second
 * and closes; OnPushRemark clears the slot through the same sequence with id -1. The chosen master
 * id is copied to SelectMCharaId only in OnFinishedPopdown, and input stays rejected from
 * InitWindow until OnFinishedPopup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラリスト画面
///  パーティ編成画面選択画面と、装備撤去選択画面の兼用
/// </summary>
public class CharaListWindow : SnkpPopWindow
{
    [SerializeField]
    UIGrid _charaGrid;
    [SerializeField]
    UIScrollView _charaScView;
    [SerializeField]
    GameObject _charaItemPrefab;
    [SerializeField]
    LanritecUIButton _remarkBtn;
    [SerializeField]
    UIPanel _sortPanel;
    [SerializeField]
    UIPopupList _sortPoplist;

    /// <summary>
    /// Master id of the character in the target slot, -1 for none; each selection updates it and
    /// closing the window publishes it.
    /// </summary>
    int _currentMCharaId;
    [CheckOnly]
    public int SelectMCharaId;

    /// <summary>
    /// Reason the slot cannot be emptied; OnPushRemark checks it.
    /// </summary>
    eRemarkReason _remarkReason;

    /// <summary>
    /// Row of the character already in the target slot, or null when Init found none among the
    /// placed characters.
    /// </summary>
    CharaListItem _currentChara;
    public enum eRemarkReason
    {
        Non,
        Leader,
        Unregist,
        Searched,	// マルチの検索用キャラ(スロット0)
    }
    /// <summary>リストの要素</summary>
    public enum eSelectState
    {
        Non = -1,		// なし
        /// <summary>
        /// A slot state is the base value plus the slot index plus one, so the numbering must stay
        /// contiguous: Quest 0 with slot 2 gives 3 (Quest_3), and Multi 10 with slot 0 gives 11
        /// (Multi_Main).
        /// </summary>
        Quest = 0,		// クエストに表示する場合
        Quest_1,		// クエスト左上キャラ
        Quest_2,		// クエスト右上
        Quest_3,		// クエスト左下
        Quest_4,		// クエスト右下
        Multi = 10,		// マルチロビーに表示する場合
        Multi_Main ,    // マルチリーダーキャラ
        Multi_Sub1,     // マルチサポートキャラ１
        Multi_Sub2,     // マルチサポートキャラ２(三人打ちになったときになくなるので末尾)
    }
    public eSelectState SelectState = eSelectState.Non;

    [SerializeField]
    GameObject _pref9905;
    /// <summary>
    /// After Init this holds the last row created, and the tutorial story uses that row as its
    /// target.
    /// </summary>
    GameObject _obj9905;	// チュートリアル用

    public SyvoraUIEventMgr SyvoraUIEventMgr { get { return _syvoraUIEventMgr; } }

    protected override void InitWindow()
    {
        // Input stays blocked while the window opens; OnFinishedPopup lifts the block.
        _syvoraUIEventMgr.UIEventReject = true;
    }

    /// <summary>
    /// Init
    /// </summary>
    /// <param name="mCharId">なし(-1)もあり得る. 画面上にアイコンが立っている子</param>
    /// <param name="priSortList">配置済みキャラのリスト</param>
    /// <param name="windowState">表示先の種類</param>
    /// <param name="currentSlot">クエスト表示時のスロット</param>
    /// <param name="remarkReason">外せない理由</param>
    public void Init(int mCharId, List<int> priSortList, eSelectState windowState, int currentSlot, eRemarkReason remarkReason = CharaListWindow.eRemarkReason.Non)
    {
        _currentMCharaId = mCharId;
        _remarkReason = remarkReason;
        _priSortList = priSortList;
        // Uses the same arithmetic as the row badges: Quest with currentSlot 1 gives Quest_2.
        SelectState = windowState + ( currentSlot + 1);
        _currentChara = null;
        // キャラアイテム
        for (int i = 0; i < DataUserInfo.Data.CharList.Count; i++ )
        {
            _obj9905 = NGUITools.AddChild(_charaGrid.gameObject, _charaItemPrefab);
            _obj9905.GetComponent<CharaListItem>().Init( DataUserInfo.Data.CharList[i].Id, this );

            // Placement is looked up by master id; the index in priSortList is the slot number,
            // and -1 means not placed.
            int slot = _priSortList.IndexOf( DataUserInfo.Data.CharList[i].CharId );
            if (slot != -1)
            {
                // 該当キャラなら背景を選択状態にする
                if (_currentMCharaId == DataUserInfo.Data.CharList[i].CharId)
                {
                    _currentChara = _obj9905.GetComponent<CharaListItem>();
                    _currentChara.SetItemView(true, windowState + ( slot + 1 ) );
                }
                else
                {
                    _obj9905.GetComponent<CharaListItem>().SetItemView(false, windowState + ( slot + 1 ) );
                }
            }
        }
        // These labels are the exact strings ChangeSort matches, so both lists must change
        // together.
        _sortPoplist.items = new List<string>() { "戦闘力順", "レア順", "獲得順", "火属性順", "水属性順", "木属性順", "光属性順", "闇属性順" };
        // Restores the last sort choice; the value is empty when none was saved, and ChangeSort
        // treats that as combat-power order.
        _sortPoplist.value = PlayerPrefs.GetString("CharaSort", string.Empty);
    }
    public void ChangeSort()
    {
        SortCharList.eSortCondition sort = SortCharList.eSortCondition.BattlePoint;
        // Unknown or empty values fall through the default case to BattlePoint.
        switch (_sortPoplist.value)
        {
            case "レア順":
                sort = SortCharList.eSortCondition.Rarity;
                break;
            case "獲得順":
                sort = SortCharList.eSortCondition.Acquisition;
                break;
            case "火属性順":
                sort = SortCharList.eSortCondition.Fire;
                break;
            case "水属性順":
                sort = SortCharList.eSortCondition.Water;
                break;
            case "木属性順":
                sort = SortCharList.eSortCondition.Tree;
                break;
            case "光属性順":
                sort = SortCharList.eSortCondition.Light;
                break;
            case "闇属性順":
                sort = SortCharList.eSortCondition.Dark;
                break;
            case "戦闘力順":
            default:
                sort = SortCharList.eSortCondition.BattlePoint;
                break;
        }
        // Reorders the grid children, then lays them out again and snaps the scroll view back to
        // its start.
        SortCharList.SortChar(_charaGrid, sort, _priSortList);
        _charaGrid.Reposition();
        _charaScView.ResetPosition();
        // Saved so that the next Init shows the same sort.
        PlayerPrefs.SetString("CharaSort", _sortPoplist.value);
    }
    List<int> _priSortList = new List<int>();

    /// <summary>
    /// キャラ押下
    /// </summary>
    /// <param name="mId"></param>
    /// <param name="selectChara"></param>
    public void CharaSelect(int mId, CharaListItem selectChara)
    {
        StoryBase.Skip();
        StartCoroutine(this.CrCharaSelect(mId, selectChara));
    }

    /// <summary>
    /// キャラ情報表示
    /// </summary>
    public void ShowCharaProf(int mId)
    {
        // Input is blocked while the status window is open and is released by that window's close
        // callback.
        _syvoraUIEventMgr.UIEventReject = true;
        CommonDialogManager.Instance.ShowCharaStatusWindow(DataMaster.GetCharaInfo(mId), DataUserInfo.Data.GetTCharaData(mId), transform.parent.gameObject,
            () =>
            {
                _syvoraUIEventMgr.UIEventReject = false;
            }, false, true, false);
    }

    protected override void SetDepth(int addDepth)
    {
        // All three panels shift by the same amount, so their relative layering is kept.
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        _charaScView.gameObject.GetComponent<UIPanel>().depth += addDepth;
        _sortPanel.depth += addDepth;
    }

    /// <summary>
    /// キャラ押下～背景アクティブ化～クローズ
    /// </summary>
    IEnumerator CrCharaSelect( int mId, CharaListItem selectChara)
    {
        _syvoraUIEventMgr.UIEventReject = true;

        // The list stops scrolling for the rest of the sequence.
        _charaScView.enabled = false;

        _currentMCharaId = mId;


        // No character was in the target slot.
        if (_currentChara == null)
        {
            if (selectChara != null)
            {
                // With the target slot empty, a row that already holds the leader slot (Quest_1 or
                // Multi_Main) cannot move; the balloon is shown and input is released without
                // closing.
                if( selectChara.SelectState == eSelectState.Multi_Main || selectChara.SelectState == eSelectState.Quest_1 )
                {
                    CommonDialogManager.Instance.ShowBalloonPopup(gameObject, Vector3.zero, "リーダーキャラをはずすことはできません", 1.5f, NGUIText.Alignment.Center);
                    _syvoraUIEventMgr.UIEventReject = false;
                    yield break;

                }
                // なかった
                selectChara.SetItemView(true, SelectState);
            }
            else
            {
                // Only OnPushRemark passes a null row; with no current character there is nothing
                // to clear, so the id becomes -1 and the window closes.
                LanritecDebug.LogErrorContinue("選択先のオブジェクト不正", "?");
                _currentMCharaId = -1;
                this.CloseWindow();
            }
        }
        else
        {
            if (selectChara != null)
            {
                // 差し替え
                eSelectState tmp = selectChara.SelectState;
                // Swap: the tapped row takes the target slot and the previous occupant takes
                // whatever the tapped row held, or Non if it was unplaced. For example, tapping
                // the Quest_3 row while editing Quest_2 moves the old Quest_2 character to
                // Quest_3.
                selectChara.SetItemView(true, SelectState);
                _currentChara.SetItemView(false, tmp);
            }
            else
            {
                // Removal: the previous occupant loses its badge, and _currentMCharaId is already
                // -1.
                _currentChara.SetItemView(false, eSelectState.Non);
            }
        }
        // Keeps the updated badges on screen for one second before closing.
        yield return new WaitForSeconds(1.0f);
        this.CloseWindow();
    }

    /// <summary>
    /// はい・だめ押下時
    /// </summary>
    public void PushOK()
    {
        this.CloseWindow();
    }
    public void PushCancel()
    {
        this.CloseWindow();
    }
    public void PushClose()
    {
        this.CloseWindow();
    }

    /// <summary>
    /// 外すボタン押下
    /// </summary>
    public void OnPushRemark()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false)) { return; }
        // Leader and Unregist refuse removal with a balloon; any other reason, including Searched,
        // clears the slot through the same sequence as a tap.
        switch (_remarkReason)
        {
            case eRemarkReason.Leader:
                CommonDialogManager.Instance.ShowBalloonPopup( gameObject, _remarkBtn.transform.localPosition, "リーダーキャラをはずすことはできません", 1.5f, NGUIText.Alignment.Center);

                break;

            case eRemarkReason.Unregist:
                CommonDialogManager.Instance.ShowBalloonPopup( gameObject, _remarkBtn.transform.localPosition, "未登録キャラをはずすことはできません", 1.5f, NGUIText.Alignment.Center);

                break;
            default:
                StartCoroutine(this.CrCharaSelect(-1, null));
                break;
        }

    }

    public void OnFinishedPopup()
    {
        // Releases the input block set in InitWindow.
        _syvoraUIEventMgr.UIEventReject = false;
        // チュートリアル起動判定
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1)
        {
            StartCoroutine(this.CrStartTutorial());
        }
    }

    public void OnFinishedPopdown()
    {
        // Readers of SelectMCharaId see the selection only from this point, after the closing
        // animation.
        SelectMCharaId = _currentMCharaId;
    }

    /// <summary>
    /// チュートリアル起動 SELECT_QUEST_1
    /// </summary>
    /// <returns></returns>
    IEnumerator CrStartTutorial()
    {

        // Progress is checked again inside the coroutine, and the one-frame wait comes after that
        // check.
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1)
        {
            // 強制遷移直後なのでOne Frame wait
            yield return null;

            // Only the last row created is passed as the enabled object for story 9905.
            List<GameObject> enable = new List<GameObject>();
            enable.Add(_obj9905);
            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9905, enable, _obj9905, _pref9905, null, false));
        }
    }
}
