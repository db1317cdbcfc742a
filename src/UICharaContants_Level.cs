/*
 * Runs the level-up tab of the power-up screen: it shows how much experience the current character
 * needs, lets the player feed level-up material items to it, and offers a diamond level-up.
 * Holding an item icon starts a coroutine that counts units at faster and faster intervals and
 * previews the resulting level and experience bar; releasing the icon sends the counted units to
 * the strengthen API. The bulk-use button instead picks enough units to reach the level cap,
 * taking owned items in order, and sends them after a confirmation. SetParam must run first, since
 * it caches the owned items and calls UpdateParam, which sets the _levelLimit that every use path
 * checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DataMaster.EnumExtend;

/// <summary>
/// パワーアップ画面 レベルアップ・レアリティアップ
/// </summary>
public class UICharaContants_Level : UICharaContants
{
	// ↓inspectorで設定
    [SerializeField] private GameObject _limitMask;
    /// <summary>
    /// Shows the experience still needed for the next level, "MAX" at the cap, or "あと" plus the
    /// remaining amount while an item is being held.
    /// </summary>
    [SerializeField] private UILabel _nextExp;				// 次のレベルアップまで
    /// <summary>
    /// UpdateParam hides this once the level reaches the cap.
    /// </summary>
    [SerializeField] private GameObject _diaLvUpBtn;		// ダイヤでレベルアップボタン
    /// <summary>
    /// UpdateParam darkens this when no material slot returns true or the level is at the cap; a
    /// press on the dark button shows a balloon instead of using items.
    /// </summary>
    [SerializeField] private LanritecUIButton _allUseButton;	// 一括使用ボタン
    
    
    /// <summary>
    /// Slot i shows material item id i+1, and UpdateParam reactivates each slot on every refresh.
    /// </summary>
    [SerializeField] private UIChara_Parts[] _itemIconList = new UIChara_Parts[5];	// レアリティUPの素材をアイコン表示する
    /// <summary>
    /// SetParam fills these once with "EXP+" and the master value of material id i+1, so a slot
    /// whose value is 100 reads "EXP+100".
    /// </summary>
    [SerializeField] private UILabel[] _itemExpList = new UILabel[5]; 				// レアリティUPの素材アイテム獲得量

	
	// ↓Inspectorで設定しない
	private List<ApiDef.t_itemData> _tItemList;
	/// <summary>
	/// Every bulk-use press reuses this list: it is cleared, refilled, then handed to the confirm
	/// callback.
	/// </summary>
	private List<ApiDef.tItemNum> _sendList = new List<ApiDef.tItemNum>();
	/// <summary>
	/// Level-up effect prefab; it is added under _LevelUpTarget and then reparented to _rootObj
	/// whenever a preview or an API result raises the level.
	/// </summary>
	[SerializeField]private GameObject _LevelUpPref;
	[SerializeField]private GameObject _LevelUpTarget;

	/// <summary>
	/// Holds the item id and unit count for the hold-to-use path: OnPressBtn sets the id,
	/// ContinueUseItem counts the units and OnReleaseBtn sends them. UpdateParam zeroes the count.
	/// </summary>
	private ApiDef.tItemNum senditem = new ApiDef.tItemNum(0, 0);
    /// <summary>
    /// Maximum level for the current awake stage, refreshed by UpdateParam; every use path stops
    /// once the level equals it.
    /// </summary>
    private int _levelLimit;
	
	/// <summary>パラメータセット</summary>
	public override void SetParam()
	{
		{
			// Snapshot of the owned level-up materials. The bulk and hold paths read it, so it
			// only changes when SetParam runs again.
			_tItemList = DataUserInfo.Data.ItemList.FindAll((x) => x.ItemType == eItemScope.LvupProduct);
		}
		{
			DataMaster.Item item_;
			for (int i = 0; i < _itemExpList.Length; ++i)
			{
				// Material master ids start at 1, so label index 0 maps to id 1.
				item_ = DataMaster.GetItemData(eItemScope.LvupProduct,i+1);
				_itemExpList[i].text = "EXP+" + item_.value.ToString();
			}
		}

		
		UpdateParam();
        
        
        // Story 9912 starts on opening this tab only while the tutorial is at the level-up step.
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp) { StartCoroutine(CrStartTutorial9912()); }
	}
	
	private IEnumerator CrStartTutorial9912()
	{
		// The flag keeps a second call from queuing while the first waits for a running story, and
		// story 9912 is not restarted if it is already current.
		if(_bootStory9912) yield break;
		if(StoryBase.StoryId==9912) yield break;
		_bootStory9912=true;
		while(StoryBase.IsRunStory) yield return null;
		System.Collections.Generic.List<GameObject> enable = new System.Collections.Generic.List<GameObject>();
		enable.Add(_obj9912);
		// The story is started on the GameManager, so this coroutine clears the flag right after
		// starting it rather than after the story ends.
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9912,enable,_obj9912,_pref9912));
		_bootStory9912=false;
	}
	
	/// <summary>パラメータ更新 複数の項目が変更される場合に引っ張ってくる</summary>
	public override void UpdateParam()
	{
		// Clears any count left from a previous hold, so a stale senditem is not sent again.
		senditem.num = 0;

        _levelLimit = DataMaster.GetAwakeInfo(_cMgr.CurrentTChar.AwakeId).max_level;
        
        if (_cMgr.CurrentTChar.Level < _levelLimit)
        {
            // Remaining experience is the next level's cumulative threshold in level table 2 minus
            // the character's experience; a threshold of 1200 with 1000 experience shows 200.
            _nextExp.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText99, (int)(DataMaster.GetLevelInfo(2,_cMgr.CurrentTChar.Level+1).exp - _cMgr.CurrentTChar.Exp));
            _limitMask.SetActive(false);
            _diaLvUpBtn.SetActive(true);
        }
        else
        {
            _nextExp.text = "MAX";
            _limitMask.SetActive(true);
            _diaLvUpBtn.SetActive(false);
        }

        bool active = false;
        for (int i = 0; i < _itemIconList.Length; ++i)
        {
            _itemIconList[i].gameObject.SetActive(true);
            // The bulk button stays usable if at least one slot's SetParam returns true.
            if(_itemIconList[i].SetParam(1,(i+1)))active = true;
        }

        // 素材がない場合
        if(!active || _cMgr.CurrentTChar.Level == _levelLimit)
        {
            _allUseButton.EnableDark = true;
        }
        else
        {
            _allUseButton.EnableDark = false;
        }
    }

	/// <summary> 一括使用ボタン押下 </summary>
	public void OnPushAllUseBtn()
	{
		if(!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false)) return;
		// At the cap a bulk-use press ends silently, before the dark check can show its balloon.
		if(_cMgr.CurrentTChar.Level == _levelLimit) return;	//レベルがMAXならやめて！
        if (_allUseButton.EnableDark)
        {
            // The balloon is placed 128 units above the button's local position.
            CommonDialogManager.Instance.ShowBalloonPopup(
				gameObject,
				new Vector3(0, 128, 0) + _allUseButton.transform.localPosition,
				LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocBalloon,100),
				1.5f,
				NGUIText.Alignment.Center);
            return;
        }

        _sendList.Clear();

        DataMaster.Item masterdata;
        // Experience still needed to reach the cap's threshold; the loop below spends it.
        long totalexp = DataMaster.GetLevelInfo(2, _levelLimit).exp - _cMgr.CurrentTChar.Exp;
        int useunit;
        for (int i = 0; i < _tItemList.Count; i++)
        {
            masterdata = DataMaster.GetItemData(_tItemList[i].ItemType, _tItemList[i].ItemId);
            useunit = 0;

            // Adds units one at a time and stops as soon as the need is met, so the last unit may
            // overshoot: needing 250 with a 100-exp item owned five times uses 3 units.
            for (int j = 0; j < _tItemList[i].Num; j++)
            {
                ++useunit;
                totalexp -= masterdata.value;
                if (totalexp <= 0) break;
            }

            // Items that contributed no units are left out of the request.
            if(useunit != 0)
                _sendList.Add(new ApiDef.tItemNum(_tItemList[i].UserItemId, useunit));
            // Once the need is covered, the remaining owned items are left alone; needing 250 with
            // two 100-exp units and then several 50-exp units sends 2 of the first item and 1 of
            // the second.
            if (totalexp <= 0)
                break;
        }
        
        StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(
            _rootObj,
            CommonDialogManager.eTitleKind.Confirm,
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText65),
            true,
            null,
			()=>{
				// Passing true makes ApiStrengthen compare levels after the call and play the
				// level-up effect itself.
				PowupChara_LevelUp(_sendList, true);
			}
        ));
	}

    private UIChara_Parts _crrParts = null;
    public void OnPressBtn(
		UIChara_Parts parts
	)
	{
		if(!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false)) return;
	    // Blocks other UI events for as long as the icon is held; OnReleaseBtn lifts the block.
	    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

	    _crrParts = parts;

        senditem.t_item_id = parts.TItemID;

        // A new press stops any running count and restarts counting from zero for the newly
        // pressed item.
        if(_crContinueUseItem!=null) StopCoroutine(_crContinueUseItem);
	    _crContinueUseItem = StartCoroutine(ContinueUseItem());		
	}

	public void OnReleaseBtn()
	{
        // The block is lifted even when no hold coroutine is running.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		if(_crContinueUseItem==null) return;
	    StopCoroutine(_crContinueUseItem);   
	    _crContinueUseItem = null;
        
	    // Nothing is sent if the count stayed at zero, as when the cap was already reached.
	    if (senditem.num > 0)
	    {
            StoryBase.Skip();
	        // The single-item overload passes false, so ApiStrengthen plays no level-up effect;
	        // the preview already played it while counting.
	        PowupChara_LevelUp(senditem);
	    }
    
       _crrParts = null;
	}

	/// <summary>
	/// Set by OnPressBtn and cleared by OnReleaseBtn. A release only sends the counted units while
	/// this is non-null.
	/// </summary>
	private Coroutine _crContinueUseItem = null;
	private IEnumerator ContinueUseItem() {
        // Looks up the held item in the cached snapshot by its user item id.
        ApiDef.t_itemData tItem = _tItemList.Find((x) =>x.UserItemId == senditem.t_item_id);

        senditem.num = 0;

        if (_cMgr.CurrentTChar.Level == _levelLimit)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(gameObject, Vector3.zero,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CharaErr7), 1.5f, NGUIText.Alignment.Center);
            yield break;    // 育成上限に達してたら終了
        }
	
        long maxExp = DataMaster.GetLevelInfo(2, _levelLimit).exp;
        long currentExp = _cMgr.CurrentTChar.Exp;
        // Experience granted by one unit of the held item.
        int exp = DataMaster.GetItemData(tItem.ItemType, tItem.ItemId).value;
		
        // Wall-clock start of the hold; the longer the icon is held, the shorter the delay between
        // units.
        float start_time = Time.realtimeSinceStartup;

        int skp_n = 0;
        senditem.num = 1;
        // Counts units from 1 up to the owned amount, updating the icon's remaining count and the
        // preview on each step.
        while (senditem.num <= tItem.Num) {
	        
			_crrParts.SetItemNum(tItem.Num - senditem.num);
            currentExp += exp;

            // Reaching the cap threshold previews the max state and stops, so the count ends at
            // the unit that reached the cap.
            if (maxExp <= currentExp)
            {
                UIPreviewExpUp(maxExp, true);
                break;
            }
            UIPreviewExpUp(currentExp);

            // Mathf.Lerp clamps its fraction, so the delay falls from 0.5 s at the press to 0.01 s
            // after one second and stays there.
            float dt = Mathf.Lerp(0.5f, 0.01f, Time.realtimeSinceStartup - start_time);

            if (skp_n > 0) {
                --skp_n;
            }else {
                // When the delay is shorter than one frame at 30 fps, several units are counted
                // without waiting: a delay of 0.01 gives skp_n 3, so counting waits once every 4
                // units.
                skp_n = (int)(0.033333f / dt);
            }

            if (skp_n == 0) {
                yield return new WaitForSeconds(dt);
            }

            senditem.num++;
        }
		
		
        // After running through every owned unit, the count ends one past the owned amount and is
        // clamped back. The coroutine then idles so it stays alive until OnReleaseBtn stops it.
        if (senditem.num > tItem.Num)senditem.num = tItem.Num;

        while (true) yield return null;
    }

    public void UIPreviewExpUp(long currentExp, bool is_max = false) {

        // Starts from the level the common UI label currently shows; this starting value is also
        // compared at the end to decide whether the level-up effect plays.
        int totalLevel = _cmnUI.GetLabelLevel();
	    int prev_level = totalLevel;
        int remainExp = 0;
        int exp_barValue = 0;

        // At the cap the level is set to the limit and remainExp stays 0.
        if (is_max)
        {
            totalLevel = _levelLimit;
        }
        else
        {
            // Walks up the levels until one's threshold is above currentExp, then steps back one.
            // From level 5, with thresholds 500 and 900 for levels 6 and 7 and currentExp 600, it
            // stops at 7 with 300 remaining and settles on 6.
            do
            {			//ここにマジックナンバーで上限レベルの64を埋め込むと上限レベル解放のとき問題になる
                if (totalLevel == _levelLimit)
                {
                    break;
                }
                remainExp = (int)(DataMaster.GetLevelInfo(2, ++totalLevel).exp - currentExp);
            } while (remainExp <= 0);  // レベルが一つ上がった場合 閾値未満なら終了

            --totalLevel;
        }

        exp_barValue = UIChara_CommonUIs.GetRelativeExp(totalLevel, _levelLimit);

        _cmnUI.UpdateExp(remainExp, exp_barValue, totalLevel);
	    _nextExp.text = "あと" + remainExp;

        // Plays the effect whenever the previewed level differs from the label's level at the
        // start of this call.
        if (prev_level != totalLevel)
        {
            var lvup_obj = NGUITools.AddChild(_LevelUpTarget, _LevelUpPref);
            lvup_obj.transform.parent = _rootObj.transform;
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007,LanritecSndGroup.eSubGroup.Non);
        }
	}
	
	/// <summary>ダイヤレベルアップボタン押下時</summary>
	public void OnPushDiause(int uplavel)
	{
		if(!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false)) return;

	    PowupChara_LevelUpByDia(uplavel);
	}
	
	/// <summary>
	/// キャラクター強化 単体の場合
	/// </summary>
	/// <param name="itemNum">使用するアイテム</param>
	public void PowupChara_LevelUp(ApiDef.tItemNum itemNum)
	{
	    var itemlist = new List<ApiDef.tItemNum>();

	    itemlist.Add(itemNum);

	    PowupChara_LevelUp(itemlist,false);
	}

	/// <summary>
	/// キャラクター強化 リストで投げる場合
	/// </summary>
	/// <param name="items">使用するアイテム一覧</param>
    public void PowupChara_LevelUp(List<ApiDef.tItemNum> items, bool is_lvchk)
	{
        // At the cap the request is refused with a balloon instead of calling the API.
        if (_cMgr.CurrentTChar.Level == _levelLimit)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(gameObject, Vector3.zero,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CharaErr7), 1.5f, NGUIText.Alignment.Center);
            return;
        }
        StartCoroutine(ApiStrengthen(_cMgr.CurrentTChar.Id, items, is_lvchk));
	}

	/// <summary>
	/// ライズ：ダイヤでレベルアップ利用
	/// </summary>
	public void PowupChara_LevelUpByDia(int uplevel)
	{
		if (_cMgr.CurrentTChar.Level == _levelLimit)
		{
			CommonDialogManager.Instance.ShowBalloonPopup(gameObject,Vector3.zero,
				LocalizeText.GetLocalizeTextFormat(eLocTextNum.CharaErr7),1.5f,NGUIText.Alignment.Center);
			return;
		}
		StartCoroutine(ApiStrengByDia(_cMgr.CurrentTChar.Id, uplevel));
	}

	/// <summary>
	/// API通信 キャラクター強化
	/// </summary>
	/// <param name="tid">キャラクターID</param>
    private IEnumerator ApiStrengthen(int tid, List<ApiDef.tItemNum> items, bool is_lvchk)
	{
		
		// Recorded before the call, so the level after UpdateTCharaData can be compared to decide
		// on the effect.
		int prev_level = _cmnUI.GetLabelLevel();
		Loading.StartConnecting(false);
	    // UI events stay blocked and the loading indicator stays up until the result is known, and
	    // on success until the tutorial steps have also finished.
	    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
	    IEnumerator cr = Api_05002_CharStrengthen.CrApiComm(tid, items);
	    yield return GameManager.Instance.StartCoroutine(cr);
	    // The API coroutine's last yielded value is its response, which is read here after it
	    // finishes.
	    LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes) cr.Current;
	    // Codes without a case below fall back to the common error text.
	    eLocTextNum textNum = eLocTextNum.CommonErr1;
	    switch (res.HandlingCode)
	    {
	        case 0: // 正常
	            // At the level-up tutorial step, a success also advances tutorial progress and
	            // starts story 9913 before the screen is released.
	            if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp)
	            {
	                yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.GetProgress));
	                yield return StartCoroutine(CrStartTutorial9913());
	            }

	            Loading.FinishConnecting();
	            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            if (is_lvchk)
            {
                _cMgr.UpdateTCharaData();
                if (prev_level != _cMgr.CurrentTChar.Level)
                {
                    var lvup_obj = NGUITools.AddChild(_LevelUpTarget, _LevelUpPref);
                	lvup_obj.transform.parent = _rootObj.transform;
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007, LanritecSndGroup.eSubGroup.Non);
                }	
            }
	            
	            _pwPanel.UpdateParam();
	            yield break;
	        case 5002001:		
	            textNum = eLocTextNum.CharaErr11; // エラー:所持コイン不足
	            break;
	        case 5002002:
	            textNum = eLocTextNum.ShopErr2; // エラー:最大レベルを超過
	            break;
            case 5002003:
                textNum = eLocTextNum.ShopErr2; // エラー:最大レベルを超過
                break;
            case 5002004:
	            textNum = eLocTextNum.CharaErr3; // エラー:対象キャラクターは強化できない
	            break;
	        case 5002005:
	            textNum = eLocTextNum.CharaErr4; // エラー:使用できない強化素材
	            break;
	        case 5002006:
	            textNum = eLocTextNum.CharaErr6; // エラー:すでに入手済みの素材
	            break;
            case 5002007:
                textNum = eLocTextNum.ShopStaminaText12; // エラー:ビルド中
                break;

        }
		
		Loading.FinishConnecting();
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
            _cMgr.RootObj,
            CommonDialogManager.eTitleKind.Error,
            LocalizeText.GetLocalizeTextFormat(textNum),
            true));
	}

	/// <summary>
	/// API通信 ダイヤの強化
	/// </summary>
	/// <param name="tid"></param>
	/// <param name="uplevel"></param>
	/// <returns></returns>
	private IEnumerator ApiStrengByDia(int tid, int uplevel)
	{
		Loading.StartConnecting(false);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		IEnumerator cr = Api_05007_CharStrengthen_by_dia.CrApiComm(tid, uplevel);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes) cr.Current;
		// Unlike ApiStrengthen, this releases the loading indicator and the UI block before
		// looking at the result.
		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		eLocTextNum textNum = eLocTextNum.CommonErr1;
		switch (res.HandlingCode)
		{
			case 0: // 正常
				_pwPanel.UpdateParam();
				// A successful diamond level-up always plays the effect, without comparing levels.
				var lvup_obj = NGUITools.AddChild(_LevelUpTarget, _LevelUpPref);
				lvup_obj.transform.parent = _rootObj.transform;
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007,LanritecSndGroup.eSubGroup.Non);
				yield break;
			case 5007001:		
				textNum = eLocTextNum.CharaErr11; // エラー:所持コイン不足
				break;
			case 5007002:
				textNum = eLocTextNum.CharaErr6; // エラー:レベル範囲内外
				break;
			case 5007003:
				textNum = eLocTextNum.SetProfileErr6; // エラー:無効な称号
				break;
			case 5007004:
				textNum = eLocTextNum.CharaErr5; // なんかパラメーターがおかしいぞ！
				break;
		}
		
		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
            _cMgr.RootObj,
            CommonDialogManager.eTitleKind.Error,
            LocalizeText.GetLocalizeTextFormat(textNum),
            true));
	}

	private IEnumerator CrStartTutorial9913()
	{
		while(StoryBase.IsRunStory) yield return null;
		System.Collections.Generic.List<GameObject> enable = new System.Collections.Generic.List<GameObject>();
		enable.Add(_obj9913);
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9913,enable,_obj9913,_pref9913));
	}

	// チュートリアル用
	[SerializeField] private GameObject _obj9912;
	[SerializeField] private GameObject _pref9912;
	[SerializeField] private GameObject _obj9913;
	[SerializeField] private GameObject _pref9913;

    /// <summary>
    /// Set while CrStartTutorial9912 waits for a running story, which blocks duplicate starts.
    /// </summary>
    private bool _bootStory9912 = false;


    public void OnPushDaiaLvUpBtn()
    {
        // Finds the manager through the "UIManager" tag rather than through _cMgr.
        UICharaManager syvoraCharMana = GameObject.FindWithTag("UIManager").GetComponent<UICharaManager>();

        // Compares against the awake stage's max level directly instead of _levelLimit, so this
        // check does not depend on UpdateParam having run.
        if (syvoraCharMana.CurrentTChar.Level == DataMaster.GetAwakeInfo(syvoraCharMana.CurrentTChar.AwakeId).max_level)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(
                    gameObject,
                    _diaLvUpBtn.transform.localPosition,
                    LocalizeText.GetLocalizeTextFormat(eLocTextNum.CharaErr6),
                    1.5f,
                    NGUIText.Alignment.Center);
            return;
        }

        syvoraCharMana.ShowDiaLvUpPopup_Item(syvoraCharMana.CurrentMChar.id);
    }
}
