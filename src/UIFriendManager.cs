/*
 * Drives the friend screen. Each tab toggle rebuilds one pooled grid from the matching
 * DataUserInfo.Data list and sets the shared count label to friends or blocks, and the search tab
 * also runs a recommended search. Request, agree, deny, cancel and unblock each run an API
 * coroutine behind a loading indicator. On HandlingCode 0 they rebuild the affected list; on a
 * listed code they show a localized error dialog. Searches and the tutorial hold
 * SyvoraUIEvtMgr.UIEventReject while they run, and the static UpdatedList compares friend IDs
 * saved in PlayerPrefs with the current friends to set IsFriendUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using static LanritecApi;

/// <summary>
/// フレンド管理クラス
/// </summary>
public class UIFriendManager : MonoBehaviour
{

    //=============================================================
    //定数
    public enum eFriendTab//タブの順序をこれにあわせてください。これはゲーム内在庫バナーがURL埋め込みで使用しているため、暫定対応
    {
        /// <summary>
        /// UpdateScrollView hands this value to every item through SetParam or Init, together with
        /// its data.
        /// </summary>
        FirendList = 0,
        Received = 1,
        Send = 2,
        Search = 3,
        Block = 4,
    }
    //=============================================================
    //変数
    private GameObject _rootObj;

    //UIFriendList
    [SerializeField]
    private GameObject _gridObj;
    //UIScrollView
    [SerializeField]
    private GameObject _scrollViewObj;
    //Prefab
    [SerializeField]
    private GameObject _friendItemPref;

    //検索窓
    [SerializeField]
    private GameObject _searchViewObj;

    //フレンド数
    [SerializeField]
    private GameObject _friendNumObj;

    //プロフィール窓のプレハブ
    [SerializeField]
    private GameObject _profileWindowPref;

    //フレンド数の値を切り替える際、保持しておく
    private UILabel _friendNumValue;

    /// <summary>
    /// Lets the first Tab_FriendList call run without the tab SE; every later call plays it.
    /// </summary>
    private bool _isFirst = true;

    /// <summary>
    /// Tab_FriendList hides it and a successful ApiAgreeFriend shows it again.
    /// </summary>
    [SerializeField]
    private GameObject _akapotiObj_List;
    /// <summary>
    /// Set on every UpdateScrollView call, whatever the tab: shown while OthersRequests has
    /// entries, hidden when it is empty.
    /// </summary>
    [SerializeField]
    private GameObject _akapotiObj_OtherReq;

    //===============================================================================
    private void Awake()
    {
        // Found in Awake so it is set before Start and before any tab callback; it parents profile
        // windows, the tutorial story UI and error dialogs.
        _rootObj = GameObject.FindGameObjectWithTag("UIRoot");
    }
    private void Start()
    {
        // Also caches _friendNumValue, which ApiAgreeFriend writes to, so the label exists before
        // any request is agreed.
        ChangeLabel(true);
        

        if (DataUserInfo.Data.StartTutorialFlag.friend)
        {
            StartCoroutine(CrTutorial9741());
        }
        else
        {
            // Without the tutorial, input is opened here; CrTutorial9741 opens it itself when it
            // ends.
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        }
    }

    /// <summary>
    /// true shows the friend count and false the block count, both against 100; either way the
    /// Value label is cached in _friendNumValue.
    /// </summary>
    private void ChangeLabel(bool friend)
    {
        if (friend)
        {
            _friendNumObj.transform.Find("FriendNum").GetComponent<UILabel>().text = "フレンド数:";
            _friendNumValue = _friendNumObj.transform.Find("Value").GetComponent<UILabel>();
            _friendNumValue.text = DataUserInfo.Data.Friends.Count.ToString();
            _friendNumObj.transform.Find("Max").GetComponent<UILabel>().text = @"/100";
            
        }
        else
        {
            _friendNumObj.transform.Find("FriendNum").GetComponent<UILabel>().text = "ブロック数:";
            _friendNumValue = _friendNumObj.transform.Find("Value").GetComponent<UILabel>();
            _friendNumValue.text = DataUserInfo.Data.Blocks.Count.ToString();
            _friendNumObj.transform.Find("Max").GetComponent<UILabel>().text = @"/100";
        }

    }

    /// <summary>
    /// フレンド　チュートリアル
    /// </summary>
    /// <returns></returns>
    IEnumerator CrTutorial9741()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        Loading.StartConnecting(false);
        // Saves tutorial progress with argument 4 while input is blocked and the connecting
        // indicator is up.
        yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(4));
        Loading.FinishConnecting();

        StoryBase.SetUIObjectParent(_rootObj);
        // The story coroutine is started without waiting, so the reject flag below is cleared
        // while the story is still running.
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9741));

        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    //===============================================================================
    private void Update()
    {
        // Lets the shared event manager check the back key once per frame.
        MetaSceneManager.SyvoraUIEvtMgr.UpdateCheckBackkey();
    }

    // ログイン時刻比較
    private static int CompareByLoginTime(ApiDef.help_userData a, ApiDef.help_userData b)
    {
        // Subtraction gives ascending LoginTimeDiff: for 30 and 5 the result is 25, so the entry
        // with 5 sorts first.
        return a.profile_data.LoginTimeDiff - b.profile_data.LoginTimeDiff;
    }

    /// <summary>
    /// フレンドの再描画処理
    /// ScrollViewに表示するものはすべてここで処理する
    /// </summary>
    /// <param name="tab"></param>
    public void Tab_FriendList(GameObject tab)
    {
        // The toggle callback also fires when this tab is turned off; only a tab that is now on
        // rebuilds the grid.
        if (!tab.GetComponent<UIToggle>().value) return;
        ChangeLabel(true);
        if(DataUserInfo.Data.OthersRequests.Count == 0)
        {
            //申請が無くなったときに赤丸をだすかどうかのフラグをたたせておく。
            DataUserInfo.Data.IsFriendUpdate = false;
        }

        // Opening the friend list clears its marker before the grid is rebuilt.
        _akapotiObj_List.SetActive(false);
        UpdateScrollView(DataUserInfo.Data.Friends, eFriendTab.FirendList);



        //SE
        if (_isFirst)
        {
            _isFirst = false;
        }
        else
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        }
    }

    public void Tab_RequestReceive(GameObject tab)
    {
        if (!tab.GetComponent<UIToggle>().value) return;
        ChangeLabel(true);
        // The received and sent tabs keep the friend count in the label.
        UpdateScrollView(DataUserInfo.Data.OthersRequests, eFriendTab.Received);

        //SE
        LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
    }

    public void Tab_RequestSend(GameObject tab)
    {
        if (!tab.GetComponent<UIToggle>().value) return;
        ChangeLabel(true);
        UpdateScrollView(DataUserInfo.Data.MyRequests, eFriendTab.Send);

        //SE
        LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
    }

    public void Tab_Search(GameObject tab)
    {
        // Unlike the other tabs, this one also acts when turned off, swapping the search view back
        // out for the count label.
        if (tab.GetComponent<UIToggle>().value)
        {
            _searchViewObj.SetActive(true);
            _friendNumObj.SetActive(false);
            //おすすめフレンドを表示してあげる
            StartCoroutine(CrOnPushRecommendSearch());

            //SE
            LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
        }
        else
        {
            _searchViewObj.SetActive(false);
            _friendNumObj.SetActive(true);
        } 
    }

    public void Tab_Block(GameObject tab)
    {
        if (!tab.GetComponent<UIToggle>().value) return;
        // The block tab is the only one that switches the label to the block count.
        ChangeLabel(false);
        UpdateScrollView(DataUserInfo.Data.Blocks,eFriendTab.Block);

        //SE
        LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
    }


    /// <summary>
    /// 送られてきたフレンドオブジェクトをソートしてスクロールビューに表示
    /// </summary>
    /// <param name="dataList"></param>
    public void UpdateScrollView(List<ApiDef.help_userData> dataList ,eFriendTab tab)
    {
        // Sorts the caller's list in place, so the DataUserInfo list itself is reordered. Existing
        // grid children are reused first, and new ones are added only past the current count. With
        // 3 children and 5 entries, children 0 to 2 get SetParam and two new items get Init. A
        // later call with 2 entries updates children 0 and 1 and hides 2 to 4.
        UIFriendItem item = null;
        int gridChildCount = _gridObj.transform.childCount;

        ///昇順ソートを行う。    
        dataList.Sort(CompareByLoginTime);
        

        for (int i = 0; i < dataList.Count; i++)
        {
            //もとのオブジェクトから持ってくる
            if (i < gridChildCount)
            {
                item = _gridObj.transform.GetChild(i).gameObject.GetComponent<UIFriendItem>();
                item.SetParam(dataList[i], tab);
                item.gameObject.SetActive(true);
            }
                //余ったのは作成する
            else
            {
                item = NGUITools.AddChild(_gridObj, _friendItemPref).GetComponent<UIFriendItem>();
                item.Init(dataList[i], tab);
                item.gameObject.SetActive(true);
            }
        }

        //余ったものは非表示にしておく
        if (gridChildCount > dataList.Count)
        {
            for (int i = dataList.Count; i < gridChildCount; i++)
            {
                _gridObj.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // The grid is laid out again after items were shown or hidden, and the scroll view is then
        // reset to its start.
        _gridObj.GetComponent<UIGrid>().Reposition();
        _scrollViewObj.GetComponent<UIScrollView>().ResetPosition();

        //申請が１件以上あるなら表示する。
        if (DataUserInfo.Data.OthersRequests.Count > 0)
        {
            _akapotiObj_OtherReq.SetActive(true);
        }
        else
        {
            _akapotiObj_OtherReq.SetActive(false);
        }
    }

    /// <summary>
    /// プロフィールウィンドウの表示
    /// </summary>
    /// <param name="param"></param>
    public void ShowProfile(ApiDef.profileData param)
    {
        //プロフィールウィンドウの表示
        UIProfileWindow profWindow = NGUITools.AddChild(_rootObj, _profileWindowPref).GetComponent<UIProfileWindow>();
        // A new window is created under the UI root on every call and filled from param.
        profWindow.Init(param);
    }

    /// <summary>
    /// 名前検索ボタン
    /// </summary>
    public void OnPushNameSearch(UIInput input)
    {
        // Both checks return silently, so a push while events are refused or with an empty box
        // plays no SE and starts no search.
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        if (string.IsNullOrEmpty(input.value)) return;
        StartCoroutine(CrOnPushNameSearch(input));

        //SE
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
    }

    private IEnumerator CrOnPushNameSearch(UIInput input)
    {
        // Input stays refused until the search coroutine, including its grid refresh, has
        // finished.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        yield return StartCoroutine(CrApiSearchFriend(Api_11002_FriendSearch.eSearchType.UserName, input.value, false));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// ID検索ボタン
    /// </summary>
    public void OnPushIDSearch(UIInput input)
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        if (string.IsNullOrEmpty(input.value)) return;
        StartCoroutine(CrOnPushIDSearch(input));

        //SE
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
    }

    private IEnumerator CrOnPushIDSearch(UIInput input)
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        yield return StartCoroutine(CrApiSearchFriend(Api_11002_FriendSearch.eSearchType.OpenId, input.value, false));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// オススメを表示ボタン
    /// </summary>
    public void OnPushRecommendSearch()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        
        StartCoroutine(CrOnPushRecommendSearch());
        
        //SE
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
    }

    private IEnumerator CrOnPushRecommendSearch()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        // The recommended list is requested as a UserName search with an empty keyword and
        // isFavorite set to true.
        yield return StartCoroutine(CrApiSearchFriend(Api_11002_FriendSearch.eSearchType.UserName, string.Empty, true));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// フレンド申請API
    /// </summary>
    public static IEnumerator ApiSendRequest(int userId)
    {
        // Static, so it runs on GameManager and cannot reach this instance's root object or grid.
        Loading.StartConnecting(false);

        IEnumerator cr;
        cr = Api_11003_FriendRequest.CrApiComm(userId);
        yield return GameManager.Instance.StartCoroutine(cr);

        // After the API coroutine ends, Current holds the last value it yielded, which is cast to
        // its response.
        LanritecApiRes res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();

        eLocTextNum messageNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            // Codes 0 and 11003009 end the coroutine with no dialog, and each other listed code
            // picks a message. An unlisted code logs an error and then yields forever, so anything
            // waiting on this coroutine never resumes.
            case 11003009:
            case 0:
                yield break;
            case 11003001:
                messageNum = eLocTextNum.FriendErr1;//自分のIDじゃだめですよ
                break;
            case 11003002://申請相手のライフが0
                            messageNum = eLocTextNum.FriendErr3;                        
                break;
            case 11003003://自分のライフが0
                messageNum = eLocTextNum.FriendErr4;
                break;
            case 11003004://フレンド数が上限に達している場合
                messageNum = eLocTextNum.FriendErr5;
                break;
            case 11003005://申請相手のフレンド数が上限に達している
                messageNum = eLocTextNum.FriendErr6;                
                break;
            case 11003007://既に申請しています
                messageNum = eLocTextNum.FriendErr8;
                break;
            case 11003008://申請相手と自分がブロックしあっている
                messageNum = eLocTextNum.FriendErr14;
                break;
            case 11003010:
                messageNum = eLocTextNum.FriendErr9;
                break;
            case 11003006:
                messageNum = eLocTextNum.FriendErr7;
                break;
            case 11003011:
                messageNum = eLocTextNum.FriendErr18;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
                while (true)
                {
                    yield return null;
                }
        }

        // The dialog gets a null parent here, since this static method has no _rootObj.
        yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
            null, 
            CommonDialogManager.eTitleKind.Error, 
            LocalizeText.GetLocalizeTextFormat(messageNum)
        ));

    }

    /// <summary>
    /// フレンド検索
    /// </summary>
    /// <param name="type"></param>
    /// <param name="keyword"></param>
    /// <param name="isFavorite"></param>
    private IEnumerator CrApiSearchFriend(Api_11002_FriendSearch.eSearchType type, string keyword, bool isFavorite)
    {
        Loading.StartConnecting(false);
        IEnumerator cr;
        cr = Api_11002_FriendSearch.CrApiComm(type, keyword,isFavorite);
        yield return GameManager.Instance.StartCoroutine(cr);

        Loading.FinishConnecting();

        // Results are read from DataUserInfo.Data.ProfileSearchResult and shown with the Search
        // tab value.
        UpdateScrollView(DataUserInfo.Data.ProfileSearchResult, eFriendTab.Search);
    }

    /// <summary>
    /// フレンド承認する
    /// </summary>
    /// <param name="userID"></param>
    public IEnumerator ApiAgreeFriend(int userID)
    {
        Loading.StartConnecting(false);
        IEnumerator cr;
        cr = Api_11005_FriendAgree.CrApiComm(userID);
        yield return GameManager.Instance.StartCoroutine(cr);

        LanritecApiRes res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum messageNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                // On success the received list is rebuilt, the friend count is written through the
                // label cached by ChangeLabel, and the list tab's marker is turned on.
                UpdateScrollView(DataUserInfo.Data.OthersRequests, eFriendTab.Received);
                _friendNumValue.text = DataUserInfo.Data.Friends.Count.ToString();
                _akapotiObj_List.SetActive(true);
                yield break;
            case 11005001:
                messageNum = eLocTextNum.FriendErr12;
                break;
            // Both codes share one message.
            case 11005002://申請相手のライフが0
            case 11005004://申請相手のフレンド数が上限に達している
                messageNum = eLocTextNum.FriendErr13;
                break;
            case 11005003:
                messageNum = eLocTextNum.FriendErr14;
                break;

            // As in ApiSendRequest, an unlisted code logs an error and this coroutine then never
            // finishes.
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
                while (true)
                {
                    yield return null;
                }
        }

        // Unlike ApiSendRequest, the dialog is parented to the UI root.
        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_rootObj, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(messageNum)));
            
    }

    /// <summary>
    /// フレンド拒否
    /// </summary>
    /// <param name="userID"></param>
    public IEnumerator ApiDenialFriend(int userID)
    {
        Loading.StartConnecting(false);
        IEnumerator cr;
        cr = Api_11006_FriendDenial.CrApiComm(userID);
        yield return GameManager.Instance.StartCoroutine(cr);

        LanritecApiRes res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum messageNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                // A successful denial only rebuilds the received list; the friend count label is
                // left as it is.
                UpdateScrollView(DataUserInfo.Data.OthersRequests, eFriendTab.Received);
                yield break;
            case 11006001:
                messageNum = eLocTextNum.FriendErr15;
                break;
            case 11006002:
                messageNum = eLocTextNum.FriendErr16;
                break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
                while (true)
                {
                    yield return null;
                }
        }


        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_rootObj, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(messageNum)));
        
    }

    /// <summary>
    /// フレンド申請キャンセルAPI
    /// </summary>
    /// <param name="userID"></param>
    public IEnumerator ApiChancelRequest(int userID)
    {
        Loading.StartConnecting(false);
        IEnumerator cr;
        cr = Api_11004_FriendCancel.CrApiComm(userID);
        yield return GameManager.Instance.StartCoroutine(cr);

        LanritecApiRes res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        // Starts at the same message as code 11004001, so only 11004002 changes it.
        eLocTextNum messageNum = eLocTextNum.FriendErr10;
        switch (res.HandlingCode)
        {
            case 0:
                UpdateScrollView(DataUserInfo.Data.MyRequests, eFriendTab.Send);
                yield break;
            case 11004001:
                messageNum = eLocTextNum.FriendErr10;
                break;
            case 11004002:
                messageNum = eLocTextNum.FriendErr11;
                break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
                while (true)
                {
                    yield return null;
                }
        }


        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_rootObj, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(messageNum)));


    }

    /// <summary>
    /// ブロック解除API
    /// </summary>
    /// <param name="userID"></param>
    public IEnumerator ApiBlockChancel(int userID)
    {
        Loading.StartConnecting(false);
        IEnumerator cr;
        cr = Api_12002_BlockDelete.CrApiComm(userID);
        yield return GameManager.Instance.StartCoroutine(cr);


        LanritecApiRes res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum messageNum = eLocTextNum.BlockErr7;
        switch (res.HandlingCode)
        {
            case 0:
                // Success rebuilds the block list; the block count label is not rewritten here.
                UpdateScrollView(DataUserInfo.Data.Blocks,eFriendTab.Block);
                yield break;
            case 12002001:
                messageNum = eLocTextNum.BlockErr7;
                break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", "UIPresentBoxWindow");
                while (true)
                {
                    yield return null;
                }
        }

        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_rootObj, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(messageNum)));

    }

    /// <summary>
    /// Holds the friend user IDs last saved under PlayerPrefsMgr.eKey.FriendList by UpdatedList.
    /// </summary>
    public class FriendsPrefData
    {
        public List<int> ids = new List<int>();
    }
    /// <summary>
    /// Rewrites the saved ID list when it differs from Friends, and raises IsFriendUpdate when a
    /// new friend appears or others' requests exist; it never lowers the flag. With saved {1,2,3},
    /// friends {1,2} only rewrites the list, while friends {1,2,4} also raises the flag because 4
    /// is missing. With no saved list, any friends cause a save without raising the flag.
    /// </summary>
    public static void UpdatedList()
    {
        bool update = false;

        //名前は古いが、フレンド一覧が入っている
        if (DataUserInfo.Data.FriendsPrefList == null)
        {
            if(DataUserInfo.Data.Friends.Count != 0)
            update = true;
        }
        else
        {
            if (DataUserInfo.Data.FriendsPrefList.ids.Count != DataUserInfo.Data.Friends.Count)
            {
                update = true;
            }

            for (int i = 0; i < DataUserInfo.Data.Friends.Count; i++)
            {
                if (!DataUserInfo.Data.FriendsPrefList.ids.Contains(DataUserInfo.Data.Friends[i].profile_data.UserId))
                {
                    DataUserInfo.Data.IsFriendUpdate = true;
                    update = true;
                    break;
                }
            }

        }

        if (update)
        {
            DataUserInfo.Data.FriendsPrefList =new FriendsPrefData();
            // The new list is built from the current Friends in their present order.
            for (int i = 0; i < DataUserInfo.Data.Friends.Count; i++)
            {
                DataUserInfo.Data.FriendsPrefList.ids.Add(DataUserInfo.Data.Friends[i].profile_data.UserId);
            }

            PlayerPrefsMgr.SetClass(PlayerPrefsMgr.eKey.FriendList, DataUserInfo.Data.FriendsPrefList);
            // Forces the new PlayerPrefs value to be written to storage right away.
            PlayerPrefs.Save();

        }


        // Pending requests from others raise the flag even when the friend list is unchanged.
        if (DataUserInfo.Data.OthersRequests.Count != 0)
        {
            //その他リストがものが会ったらアップデート
            DataUserInfo.Data.IsFriendUpdate = true;
        }

    }
}
