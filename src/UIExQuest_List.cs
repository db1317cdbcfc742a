/*
 * Shows the extra-quest list: a left column with one banner per DataQuest.Data.ExtraQuest entry,
 * and a right panel for the quest UIExQuestManager holds as current. Each banner is named by its
 * group_id, and that name links everything together: clicks parse it to pick a quest, and OnEnable
 * finds banners by it to refresh their akapoti markers. Textures come from the asset dictionary
 * ABLoaderExtraQuest keeps per group_id, looked up by file name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIExQuest_List : MonoBehaviour {

    private readonly string _tagLog = "UIExQuest_List";

    /// <summary>
    /// Found in Start through the "UIManager" tag, so it is still null during the first OnEnable,
    /// which Unity calls before Start.
    /// </summary>
    UIExQuestManager _qMgr;
    #region _uiroot以下

    //--- 左側UI ---
    [SerializeField]
    [Header("--- 左側UI --------")]
    GameObject _questListGrid;
    [SerializeField]
    GameObject _questBannerItemPref;
    [SerializeField]
    GameObject _upObj;
    [SerializeField]
    GameObject _downObj;
    /// <summary>
    /// With 4 or more quests the scroll arrows can show; below that they stay hidden.
    /// </summary>
    private readonly int SCROLL_ITEMNUM = 4;

    //--- 右側UI ---
    [SerializeField]
    [Header("--- 右側UI --------")]
    UITexture _questBGTexture;

    [SerializeField]
    UITexture _questTitleTexture;

    [SerializeField]
    UILabel _questDeskLabel;

    [SerializeField]
    UITexture _questCharaTexture;

    [SerializeField]
    GameObject _itemListGrid;

    [SerializeField]
    GameObject _itemIconPref;
    
    [SerializeField]
    UILabel _leftTimes;

    [SerializeField]
    LanritecUIButton _playBtn;
    #endregion

    #region その他のコンポーネント

    /// <summary>
    /// Applied after MakePixelPerfect, so an icon 200 pixels wide ends up 68 pixels wide.
    /// </summary>
    private readonly float SCALE_ITEMICON = 0.34f;

    #endregion

    void Start()
	{
        _qMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIExQuestManager>();
        InitLeftUI();

        UpdateRightUI();
    }
	
    void Update()
	{
	}

    /// <summary>
    /// The body runs only after Start has set _qMgr, that is, on later enables. It passes the
    /// current group_id back to ChangeCurrent, redraws the right panel, and sets each banner's
    /// akapoti from today_play_count.
    /// </summary>
    void OnEnable()
    {
        if (_qMgr != null)
        {
            _qMgr.ChangeCurrent( _qMgr.CurrentQuest.group_id);
            UpdateRightUI();


            foreach (ApiDef.extra_listData t_data in DataQuest.Data.ExtraQuest)
            {
                if (t_data.today_play_count > 0)
                {
                    _questListGrid.transform.Find(t_data.group_id + "/akapoti").GetComponent<UISprite>().enabled = true;
                }
                else
                {
                    _questListGrid.transform.Find(t_data.group_id + "/akapoti").GetComponent<UISprite>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// 左下UIの初期化
    /// </summary>
    private void InitLeftUI()
    {
        GameObject t_bannerObj;
        foreach(ApiDef.extra_listData t_data in DataQuest.Data.ExtraQuest)
        {
            t_bannerObj = NGUITools.AddChild(_questListGrid, _questBannerItemPref);
            t_bannerObj.name = t_data.group_id.ToString();

            t_bannerObj.GetComponent<UITexture>().mainTexture = ABLoaderExtraQuest.GetAssetDic(t_data.group_id)["banner.png"] as Texture;

            EventDelegate t_evtDeleg = new EventDelegate(this, "OnPushBanner");
            EventDelegate.Set(t_bannerObj.GetComponent<LanritecUIButton>().onClick, t_evtDeleg);
            // Makes the delegate's first parameter the banner itself, so OnPushBanner receives the
            // banner and can read its group_id from the name.
            t_bannerObj.GetComponent<LanritecUIButton>().onClick[0].parameters[0].obj = t_bannerObj;

            t_bannerObj.transform.FindChild("akapoti").GetComponent<UISprite>().enabled =(t_data.today_play_count>0);

        }
        _questListGrid.GetComponent<UIGrid>().Reposition();

        if(DataQuest.Data.ExtraQuest.Count>=SCROLL_ITEMNUM)
        {
            _upObj.SetActive(true);
            _downObj.SetActive(true);
        }
        else
        {
            _upObj.SetActive(false);
            _downObj.SetActive(false);
        }
    }

    
    
    /// <summary>
    /// 選ぶクエストを変更するボタンが押された。
    /// </summary>
    public void OnPushBanner(GameObject obj)
    {
        //--- イベント受付不可の場合は無視 ---
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }
        
        //CurrentQuestが変わる為先にSE
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

        int t_group_id = 0;
        // If a banner name isn't a number, an error is logged and the selection is left unchanged.
        if (!int.TryParse(obj.name, out t_group_id))
        {
            LanritecDebug.LogError("オブジェクト不正:" + obj.name, _tagLog);
            return;
        }

        _qMgr.ChangeCurrent(t_group_id);
        UpdateRightUI();
    }

    /// <summary>
    /// 下画面スクロールバーの値が変動
    /// </summary>
    /// <param name="bar"></param>
    public void OnScrollChange(UIScrollBar bar)
    {
        if (DataQuest.Data.ExtraQuest.Count >= SCROLL_ITEMNUM)
        {
            // For example, at value 0 only the down arrow shows, at 0.5 both show, and at 1 only
            // the up arrow shows.
            _upObj.SetActive(bar.value > 0.05f);
            _downObj.SetActive(bar.value< 0.95f);
        }
        else
        {
            _upObj.SetActive(false);
            _downObj.SetActive(false);
        }
    }




    /// <summary>
    /// 右画面UIの更新
    /// </summary>
    private void UpdateRightUI()
    {
        Dictionary<string, UnityEngine.Object> t_dic = ABLoaderExtraQuest.GetAssetDic(_qMgr.CurrentQuest.group_id);

        _questBGTexture.mainTexture = t_dic["bg.png"] as Texture;
        _questTitleTexture.mainTexture = t_dic["txt.png"] as Texture;
        _questTitleTexture.MakePixelPerfect();
        _questCharaTexture.mainTexture = t_dic["chara.png"] as Texture;
        _questCharaTexture.MakePixelPerfect();

        _questDeskLabel.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocExQuestDesc,_qMgr.CurrentQuest.group_id);

        _leftTimes.text = _qMgr.CurrentQuest.today_play_count.ToString();

        // The button stays enabled either way; only EnableDark depends on whether today's play
        // count is zero.
        if (_qMgr.CurrentQuest.today_play_count == 0)
        {
            _playBtn.isEnabled = true;
            _playBtn.EnableDark = true;
        }
        else
        {
            _playBtn.isEnabled = true;
            _playBtn.EnableDark = false;
        }


        #region アイテムリスト再構築

        //--- リストの中身をクリア ---
        foreach (Transform t_trans in _itemListGrid.transform)
        {
            // Destroy takes effect at the end of the frame, so DetachChildren below removes the
            // old icons from the grid now and Reposition doesn't count them.
            UnityEngine.Object.Destroy(t_trans.gameObject);
        }
        _itemListGrid.transform.DetachChildren();


        UISprite t_icon;
        //--- リストの中身を再構築 ---
        foreach(var t_data in _qMgr.CurrentQuest.quest[0].quest_list[0].drop_reward)
        {
            t_icon = NGUITools.AddChild(_itemListGrid, _itemIconPref).GetComponent<UISprite>();
            DataCommon.Data.SetIcon_Item(ref t_icon, t_data.Item_id, t_data.Item_type_id);

            //--- アイテム情報取得 ---
            DataMaster.Item t_itemData = DataMaster.GetItemData(t_data.Item_type_id, t_data.Item_id);
            // Returns from the whole method, so later rewards aren't added and the grid isn't
            // repositioned.
            if (t_itemData == null) return;

            //--- 枠 ---
            t_icon.transform.GetChild(1).GetComponent<UISprite>().spriteName = DataCommon.Data.GetFrameName(t_itemData.m_item_type_id, t_itemData.m_rare_id);
            t_icon.transform.GetChild(2).GetComponent<UISprite>().spriteName = DataCommon.Data.GetKiraName(t_itemData.m_item_type_id, t_itemData.m_rare_id);

            t_icon.MakePixelPerfect();
            t_icon.transform.localScale *= SCALE_ITEMICON;

        }
        _itemListGrid.GetComponent<UIGrid>().Reposition();


        #endregion
    }
}
