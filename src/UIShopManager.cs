/*
 * Runs the shop screen. Start builds one tab per group-1 shop, locks some of them, and selects the
 * first tab. Selecting a tab goes through ChangeTab, which sets _currentShop and calls SetParam to
 * redraw the background, items, currency, refresh button and countdown. _currentShop is shared
 * state, so SetCurrency, ShowSerif and OnPushUpdate need a tab to have been selected first.
 * Refreshing goes from the confirm dialog through ApiShopUpdate. Purchases use the static
 * ApiShopBuy with callbacks. The tutorial coroutines block UI events while they load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static ApiDef;

public class UIShopManager : MonoBehaviour {
	#region SerializeField
	[SerializeField] private GameObject	_root;				// 自身のルート
	[SerializeField] private UIGrid	_tabGrid;			// Tabのグリッド
	[SerializeField] private GameObject	_tabItemPref;		// Tabのプレファブ
	[SerializeField] private UIScrollView	_shopScroll;		// ショップのスクロールビュー

	[SerializeField] private UIGrid	_shopItemGrid;		// ショップアイテムのグリッド
	[SerializeField] private GameObject	_shopItemPref;		// ショップのプレファブ
	[SerializeField] private TweenAlpha	_serifTweena;		// キャラのセリフ
	[SerializeField] private UILabel	_serifLabel;		// キャラのセリフ

	// 共通表示
	[SerializeField] private UITexture 	_bgTexture;			// 背景
	[SerializeField] private UITexture	_charaTexture;		// キャラクター
	[SerializeField] private GameObject _currencyObj;		// 通貨オブジェクト
	[SerializeField] private UISprite	_currencyIcon;		// 通貨アイコン
	[SerializeField] private UILabel	_currencyValue;		// 通貨数
	[SerializeField] private UILabel	_nextUpdate;		// 更新残り時間
	[SerializeField] private GameObject	_updateBtn;			// 更新ボタン
	[SerializeField] private UILabel 	_updateBtnLabel;	// 更新ボタンの注釈
	[SerializeField] private GameObject	_eventLimitObj;		// イベント期間表示
	[SerializeField] private UILabel	_eventLimitLbl;		// イベント期間表記

	[SerializeField] private GameObject _crystallizeBtn;	// 結晶化ボタン
	[SerializeField] private UILabel _crystallizeBtnLbl;	// 結晶化ボタン

	// プレファブ
	[SerializeField] private GameObject _shortDialogPref; // 不足時の警告Dialog
	[SerializeField] private GameObject _buyDialogPref; // 購入確認Dialog
	[SerializeField] private GameObject _changeCrystalDialogPref; // 結晶変換ダイアログ
	#endregion

	#region Inner Val
	private ApiDef.shopData	_currentShop;	// 表示中のショップ
	/// <summary>
	/// Filled by SetParam from ABLoaderShop for the current shop type, so that type's bundle must
	/// already be loaded, as ShopPrePost.PreProcess does for group-1 shops.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> _assetDic;	// 素材の辞書　_currentのショップを描画した後に作られる
	/// <summary>
	/// ShowSerif combines a kind with the shop type as type*100+kind; for example, a BuyItem line
	/// in a type-3 shop is id 302.
	/// </summary>
	public enum eSerifKind{
		IntoShop	= 1,
		BuyItem		= 2,
		TapChara1	= 3,
		TapChara2	= 4,
		TapChara3	= 5,
		UpdateItems	= 6,
	}

	private readonly string _tagLog = "UIShopManager";
	private GameObject _selectTabObj;	// 現在表示中のタブオブジェクト
	/// <summary>
	/// CrCountTime subtracts this once per second of waiting.
	/// </summary>
	private readonly TimeSpan ONE_SEC = new TimeSpan(0, 0, 1);
	private TimeSpan _leftTime;
	[SerializeField] private GameObject _objUIRoot;
	private Coroutine _crLeftTimer = null;	// 走っているタイマーのインスタンスはこれ一つだけ
	#endregion

	#region Unity function
	void Awake() {

	}

	void Start(){
		GameObject tab = null;
		bool isLock = false; // イベントショップだけ未開放系対策
		foreach(ApiDef.shopData data in DataStore.Data.ShopData){
			if (data.group != 1){
				continue;
			}
			
			tab = NGUITools.AddChild(_tabGrid.gameObject, _tabItemPref);
			// Type 4 gets the name "0" and every other type its own number, such as "3", so that
			// ordering the grid by name puts type 4 first.
			tab.name = (data.type == 4) ? "0" : data.type.ToString();	// [Caution]グリッド整列用
			// isLock is declared outside the loop, so it must be reset for each shop.
			isLock = false;

			// チュートリアルで鍵付き対策
			if (data.type == 3 && DataUserInfo.Data.User.Level < 8)
				isLock = true;
			
			// 結晶化スキルを覚えていない場合はロック
			if(data.type == 8){
				// The type-8 tab opens once any owned character has AwakeId 6 or higher; with no
				// such character it stays locked.
				var chara = DataUserInfo.Data.CharList.Find(x=>x.AwakeId >= 6);
				if(chara == null) isLock = true;
			}


			if (!isLock) 	tab.GetComponent<UIShopTab>().Init(data, this);
			else			tab.GetComponent<UIShopTab>().InitwithLock(data.type, this);
				
		}
		
		// 取得した情報が無ければ(鍵付きは考慮しない)　エラー
		if (_tabGrid.transform.childCount == 0) {
			LanritecDebug.LogError("ショップ情報無し", _tagLog); 
			return;
		}
		// Reposition runs before GetChild(0) so that the tab selected is the first one in the
		// grid's order.
		_tabGrid.Reposition();
		// SelectTab passes isEvent false, so this first selection skips the UI-acceptance check.
		_tabGrid.GetChild(0).GetComponent<UIShopTab>().SelectTab();

		// チュートリアル9761
		if(DataUserInfo.Data.StartTutorialFlag.shop){
			StartCoroutine(CrTutorial9761());
		}

		// ボタンの注釈
		_updateBtnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText1);
		_crystallizeBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText18); // ショップで結晶化
	}

	// チュートリアル
	IEnumerator CrTutorial9761(){
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting(false);

		// Story読み込み
		StoryBase.CreateStory(null, true);
		yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9761));

		// フラグ更新
		yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(6));

		Loading.FinishConnecting();

		// Story再生開始
		StoryBase.SetUIObjectParent(_objUIRoot);
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9761, null, null, null, null, false));

		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
	}

	void Update(){
		// Checks the back key every frame while the shop is shown.
		MetaSceneManager.SyvoraUIEvtMgr.UpdateCheckBackkey();
	}
	#endregion
	
	#region Public function
	// 表示中情報を変更する
	private void SetParam(){

		// 素材
		_assetDic = ABLoaderShop.GetAssetDic(_currentShop.type);
		_bgTexture.mainTexture		= (Texture)_assetDic[Define.SHOP_TEX_BG_NAME];
		_charaTexture.mainTexture	= (Texture)_assetDic[Define.SHOP_TEX_CHARA_NAME];

		// 更新できるか
		if (_currentShop.reset_cost != null)	_updateBtn.SetActive(true);
		else									_updateBtn.SetActive(false);

		// 通貨
		SetCurrency();


		// アイテム
		GameObject item = null;
		// Destroy only takes effect at the end of the frame, so the children are detached too;
		// otherwise Reposition would still lay out the old items.
		foreach (Transform child in _shopItemGrid.transform) Destroy(child.gameObject); // 子の削除
		_shopItemGrid.transform.DetachChildren();	// アタッチした子の解除
		foreach(ApiDef.shop_itemData data in _currentShop.items){
			item = NGUITools.AddChild(_shopItemGrid.gameObject, _shopItemPref);
			item.GetComponent<UIShopItem>().Init(data, this);
		}
		_shopItemGrid.Reposition();
		// Scrolls back to the top for the new item list.
		_shopScroll.ResetPosition();
		_shopScroll.OnScrollBar();

		// 更新時間
		SetLeftTime();

		// イベント用の表示
		if(_currentShop.type == 4){
			_eventLimitObj.SetActive(true);
			// end is Unix time; it is shown as the month, day and time the event ends.
			_eventLimitLbl.text = LanritecUtilSmallThings.UnixTime2DateTime(_currentShop.end).ToString("MM/dd HH:mmまで");
		}else _eventLimitObj.SetActive(false);

		// 結晶化ボタン
		if(_currentShop.type == 8)	_crystallizeBtn.SetActive(true);
		else						_crystallizeBtn.SetActive(false);
	}

	/// <summary>
	/// Only the first main_currency entry is shown. Types 50 and 52 hide the counter, and type 500
	/// shows the held count of that item, or 0 if none is held. An unknown type is logged and
	/// leaves _currencyObj as it was.
	/// </summary>
	public void SetCurrency(){
		if (_currentShop.main_currency == null || _currentShop.main_currency.Count == 0){
			_currencyObj.SetActive(false);
			return;
		}
		var currencyInfo = _currentShop.main_currency[0];
		DataCommon.Data.SetIcon_Item(ref _currencyIcon, currencyInfo.item_id, currencyInfo.item_type_id);
		switch (currencyInfo.item_type_id) {
				// 通貨
			case 50:	// クリス
			case 52:	// スタミナ
				_currencyObj.SetActive(false);
				break;
			case 53:	// とも
				_currencyObj.SetActive(true);
				_currencyValue.text = DataUserInfo.Data.GetFriendPointNum().ToString("#,0");
				break;
			case 51:	// マルチ勲章
				_currencyObj.SetActive(true);
				_currencyValue.text = DataUserInfo.Data.GetMultiCoinNum().ToString("#,0");
				break;
			case 54:
				_currencyObj.SetActive(true);
				_currencyValue.text = DataUserInfo.Data.GetCrystalCoinNum().ToString("#,0");
				break;
				
				// アイテム
			case 500:
				_currencyObj.SetActive(true);
				
				// アイテム取得
				int num = 0;
				ApiDef.t_itemData item = DataUserInfo.Data.GetItemData(currencyInfo.item_type_id, currencyInfo.item_id);
				if (item != null) num = item.Num;
				
				_currencyValue.text = num.ToString("#,0");
				break;
			default:
				LanritecDebug.LogError("ショップで使用する通貨が不正:" + _currentShop.type, _tagLog);
				return;
		}
	}
	#endregion

	#region belows
	// 更新の残り時間
	private void SetLeftTime(){
		// Any running countdown is stopped before a new one starts, so switching tabs never leaves
		// two timers writing _nextUpdate.
		_leftTime = new TimeSpan(0, 0, LanritecUtilSmallThings.GetLeftTime(_currentShop.renewal_time));
		if (_crLeftTimer != null) StopCoroutine(_crLeftTimer);
		_crLeftTimer = StartCoroutine(CrCountTime());
	}
	/// <summary>
	/// The label is rewritten only when the minute changes. For example, 1h05m30s shows "01:05"
	/// until 65 minutes are left. The do-while always waits at least one second, and the loop stops
	/// once less than a whole minute remains, then shows "00:00".
	/// </summary>
	private IEnumerator CrCountTime(){
		var wait = new WaitForSeconds(1);
		int min = -1;
		do{
			if (min != _leftTime.Minutes){
				min = _leftTime.Minutes;
				string time = _leftTime.Hours.ToString("00") + ":" + _leftTime.Minutes.ToString("00");
				_nextUpdate.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText10, time);
			}
			yield return wait;
			_leftTime -= ONE_SEC;
		}while ((int)_leftTime.TotalMinutes > 0);
		_nextUpdate.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText10, "00:00");
		_crLeftTimer = null;
	}

	// タブの切り替え
	public void ChangeTab(int shopId, GameObject obj, bool isEvent){
		// isEvent is true for taps, which must pass the UI-acceptance check; SelectTab passes
		// false.
		if(isEvent && !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;
		
		// Hides the highlight of the previously selected tab before the new one is marked.
		if (_selectTabObj != null)	_selectTabObj.transform.Find("Select").gameObject.SetActive(false);	// 表示してたselectタブを非表示に

		obj.transform.Find("Select").gameObject.SetActive(true);
		_selectTabObj = obj;
	
		// If no shop has this id, _currentShop becomes null.
		_currentShop = DataStore.Data.ShopData.Find(x=>x.id == shopId);
		SetParam();

		_charaTexture.GetComponent<UIPlayTween>().Play(true);	// キャラを飛び跳ねさせる
		ShowSerif(eSerifKind.IntoShop);

		// チュートリアル9795
		if(_currentShop.type == 8 && DataUserInfo.Data.StartTutorialFlag.crystal){
			// Started on GameManager, so this coroutine is not tied to this component's lifetime.
			GameManager.Instance.StartCoroutine(CrTutorial9795());
		}
	}

	/// <summary>
	/// Unlike CrTutorial9761, this saves tutorial flag 10 before loading story 9795, and it accepts
	/// UI events again before starting the story.
	/// </summary>
	IEnumerator CrTutorial9795(){
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting(false);

		// フラグ更新
		yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(10));

		Loading.FinishConnecting();

		// Story読み込み
		StoryBase.CreateStory(null, true);
		yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9795));

		// Story再生開始
		StoryBase.SetUIObjectParent(_objUIRoot);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9795, null, null, null, null, false));
	}

	public void OnTapChara(){
		eSerifKind kind;
		// The integer Range excludes its upper bound, so each of the three tap lines is picked
		// with equal chance.
		switch (UnityEngine.Random.Range(0, 3)){
			case 0:	kind = eSerifKind.TapChara1;	break;
			case 1:	kind = eSerifKind.TapChara2;	break;
			default:kind = eSerifKind.TapChara3;	break;
		}
		ShowSerif(kind);
	}

	// 更新時間を消費して強制更新
	public void OnPushUpdate(){
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		int crrNum = 0;
		eLocTextNum textNum;
		switch (_currentShop.reset_cost.item_type_id){
			case 50:
				crrNum = DataUserInfo.Data.GetDiaNum();
				textNum = eLocTextNum.ShopText5;
				break;
			case 52:
				crrNum = DataUserInfo.Data.GetCoinNum();
				textNum = eLocTextNum.ShopText11;
				break;
			case 53:
				crrNum = DataUserInfo.Data.GetFriendPointNum();
				textNum = eLocTextNum.ShopText12;
				break;
			case 51:
				crrNum = DataUserInfo.Data.GetMultiCoinNum();
				textNum = eLocTextNum.ShopText13;
				break;
			default:
				LanritecDebug.LogWarning("アイテムを消費するのは想定外なので要実装", "Shop_Reset");
				return;
		}

		CommonDialogManager.Instance.ShowConfirmDialog(_root, CommonDialogManager.eConfirmType.Update
		                                               , LocalizeText.GetLocalizeTextFormat(textNum), _currentShop.reset_cost.num,
		                                               () => this.StartCoroutine(ApiShopUpdate(_currentShop.id, crrNum)));
	}

	// 結晶化を押したら結晶変換ダイアログを開く
	public void OnPushCrystallize(){
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;
		var instD = NGUITools.AddChild(_root, _changeCrystalDialogPref);
		var wndD = instD.GetComponent<UIShopCrystallizeChangeDialog>();
		wndD.Init();
	}

	// アイテムが押された時の処理　購入ダイアログへ
	public void OnPushItem(ApiDef.shop_itemData shopItem, GameObject soldOutObj, GameObject saleObj){
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;
		GameObject instD = NGUITools.AddChild(_root, _buyDialogPref);
		instD.GetComponent<UIShopBuyDialog>().SetParam(shopItem, this, soldOutObj, saleObj, _root);
	}
	#endregion
	
	#region Serif
	public void ShowSerif(eSerifKind kind){
		int sid = _currentShop.type * 100 + (int)kind;
		_serifLabel.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocShopSerif, sid);
		// Rewinding before enabling replays the speech-bubble tween even when it is already
		// showing.
		_serifTweena.ResetToBeginning();
		_serifTweena.enabled = true;
	}
	#endregion
	
	#region Api
	// アイテム更新
	private IEnumerator ApiShopUpdate(int shopId, int crrNum){
		Loading.StartConnecting(false);
		
		// 残額不足時の挙動
		if (_currentShop.reset_cost.num > crrNum){
			Loading.FinishConnecting();
			if (_currentShop.reset_cost.item_type_id == 50)
				CommonDialogManager.Instance.ShowShortageDialog(_root, _currentShop.reset_cost.num);
			else{
				GameObject dialog = NGUITools.AddChild(_root, _shortDialogPref);
				dialog.GetComponent<UIShopShortageDialog>().SetParam(_currentShop.reset_cost.item_type_id, _currentShop.reset_cost.item_id
				                                                     , crrNum, _currentShop.reset_cost.num);
			}
			yield break;
		}
		
		var handler = Api_17003_ShopReset.CrApiComm(shopId);
		yield return StartCoroutine(handler);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)handler.Current;
		
		Loading.FinishConnecting();
		
		eLocTextNum error = eLocTextNum.CommonErr1;
		switch(res.HandlingCode){
			case 0:
				_currentShop = DataStore.Data.ShopData.Find(x=>x.id == shopId);
				SetParam();
				ShowSerif(eSerifKind.UpdateItems);
				yield break;	// 正常終了
			case 17003001: error = eLocTextNum.CommonErr1;		break;	// パラメタ不正
			case 17003002: error = eLocTextNum.CommonErr1;		break;	// 残額不足
			case 17003003: error = eLocTextNum.CommonErr1;		break;	// 引いたら0以下
			default:					 LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);	yield break;	// 予期せぬエラー
		}
		
		StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_root, CommonDialogManager.eTitleKind.Error
		                                                               , LocalizeText.GetLocalizeTextFormat(error)));
	}
	
	// 指定されたアイテムを購入するApi	　成功時:true 失敗時:false　に応じて、引数で渡したdelegateを実行
	public static IEnumerator ApiShopBuy(int shopItemId, Action onSuccess, Action onFailed){
		Loading.StartConnecting(false);
		var handler = Api_17002_ShopBuy.CrApiComm(shopItemId);
		yield return GameManager.Instance.StartCoroutine(handler);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)handler.Current;
		
		Loading.FinishConnecting();
		
		// 共通処理(エラー処理)
		eLocTextNum error = eLocTextNum.CommonErr1;
		switch(res.HandlingCode){
			case 0:
				if(onSuccess != null) onSuccess();
				yield break;	// 正常終了
			case 17002001: error = eLocTextNum.ShopErr2;	break;	// パラメタ不正
			case 17002002: error = eLocTextNum.ShopErr3;	break;	// プレゼントBOX最大
			case 17002003: error = eLocTextNum.CharaErr3;	break;	// 世界の壁
			case 17002004: error = eLocTextNum.ShopErr1;	break;	// 残額不足
			case 17002005: error = eLocTextNum.ShopErr5;	break;	// 売り切れ
			default:					 LanritecDebug.LogError("APIのエラーハンドリングが無い", "ShopBuy");	yield break;	// 予期せぬエラー
		}
		
		GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(error)));

		// 失敗時の処理　共通で入ってたほうが便利
		if(onFailed != null) onFailed();
	}
	#endregion

	/// <summary>
	/// Accepts UI events, waits about 0.28 seconds, plays the sold-out sound, then sets the flag to
	/// accept events again.
	/// </summary>
	public IEnumerator CrSoldOutSEPlay(){
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		yield return new WaitForSeconds(0.2753871f);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_026, LanritecSndGroup.eSubGroup.Non);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
	}
}
