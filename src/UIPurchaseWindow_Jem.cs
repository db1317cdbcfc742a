/*
 * Diamond purchase window driven by a per-frame state machine over an IAPManager created on the
 * same GameObject. Update fetches the product list, builds one row per product and waits in Ready,
 * where a row's PushItem starts a purchase. A successful purchase moves to receipt validation,
 * then to a reward refresh and a completion dialog, and then back to fetching the list. Whenever a
 * dialog is shown, the state is parked in UserInputWait and only the dialog callbacks choose the
 * next state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 購入画面.
/// </summary>
public class UIPurchaseWindow_Jem : SnkpPopWindow {
	/// <summary>
	/// アイテムプレハブ
	/// </summary>
	[SerializeField] private GameObject _itemPref;
	/// <summary>
	/// スクロールビューのオブジェクト
	/// </summary>
	[SerializeField] private GameObject _scrollviewObj;
	/// <summary>
	/// スクロールビューのグリッドオブジェクト
	/// </summary>
	[SerializeField] private GameObject _gridObj;
	/// <summary>
	/// 法律ポップアッププレハブ
	/// </summary>
	[SerializeField] private GameObject _lawInfoWindowPref;
	/// <summary>
	/// ジェムラベルＬｂｌ
	/// </summary>
	[SerializeField] private UILabel _freeJemLbl;
	/// <summary>
	/// ジェム値ラベルＬｂｌ
	/// </summary>
	[SerializeField] private UILabel _freeJemValueLbl;
	/// <summary>
	/// 所持中ラベルＬｂｌ
	/// </summary>
	[SerializeField] private UILabel _chargedJemLbl;
	/// <summary>
	/// 所持中値ラベルＬｂｌ
	/// </summary>
	[SerializeField] private UILabel _chargedJemValueLbl;

	/// <summary>
	/// Recreated on every pass through ReqInitialize; purchase, list and validation progress are
	/// read by polling its state properties.
	/// </summary>
	private IAPManager _iapMgr;
	private string _tagLog;

	/// <summary>
	/// 処理.
	/// </summary>
	private eState _state;
	/// <summary>
	/// 処理.
	/// </summary>
	private enum eState
	{
		/// <summary>
		/// The first member is the field's default value, so a new window starts fetching products
		/// on its first Update.
		/// </summary>
		ReqInitialize,
		Initialize,
		Ready,
		Buy,
		ReqValidate,
		Validate,
		/// <summary>
		/// Update does nothing here; only dialog callbacks or CrUpdateMission move the state on.
		/// </summary>
		UserInputWait,
	};

	/// <summary>
	/// マネージャ取得
	/// </summary>
	public SyvoraUIEventMgr SyvoraUIEvtMgr {
		get{return _syvoraUIEventMgr;}
	}

	#region 共通処理
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void InitWindow() {
		// Used as the log tag when a receipt or the product list is missing.
		_tagLog = this.GetType().Name;

		_freeJemLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText9);
		_chargedJemLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText8);
		//通信状態に入る
		Loading.StartConnecting();

		//課金マネージャー作成
		_iapMgr = IAPManager.Initialize(this.gameObject);

	}

	/// <summary>
	/// 毎フレーム.
	/// </summary>
	protected void Update() {
		switch(_state){
		case eState.ReqInitialize:			//リクエスト状態初期化
			StateReqInitialize();
			break;
		case eState.Initialize:				//リクエスト状態初期化
			StateInitialize();
			break;
		case eState.Ready:					//基本的に常時はこのモードで待機する
			// The base per-frame logic runs only in Ready and is skipped while any purchase step
			// is pending.
			base.Update();
			break;
		case eState.Buy:					//商品購入中
			StateBuying();
			break;
		case eState.ReqValidate:			//バリデーション実行
			StateReqValidate();
			break;
		case eState.Validate:				//バリデーション実行中
			StateValidate();
			break;
		case eState.UserInputWait:			//ユーザーの入力を待つ
			break;
		default:
			break;
		}
	}
	#endregion
	#region 状態
	/// <summary>
	/// 状態のリクエスト初期化.
	/// </summary>
	private void StateReqInitialize() {
		//UI作るのに必要なもの
		_freeJemValueLbl.text = DataUserInfo.Data.CurrencyArray[2].Value.ToString("#,0");
		// Balances are re-read on every pass through this state, so they reflect each completed
		// purchase; "#,0" adds group separators, e.g. 12345 becomes "12,345".
		_chargedJemValueLbl.text = DataUserInfo.Data.CurrencyArray[1].Value.ToString("#,0");

		// The manager made in InitWindow is replaced here so that each list request, including
		// retries, starts from a fresh manager.
		if(_iapMgr != null){
			Destroy(_iapMgr);
			_iapMgr = null;
			_iapMgr = IAPManager.Initialize(this.gameObject);
		}
		//商品情報リクエストに入る
		StartCoroutine(_iapMgr.CrGetProductList());
		//実行状態へ移行
		_state = eState.Initialize;
	}
	/// <summary>
	/// 状態の初期化.
	/// </summary>
	private void StateInitialize() {
		// Polled once per frame; Busy leaves the state unchanged until the request finishes.
		switch(_iapMgr.StateGetProductList){
		// In the dialog, the second callback retries from ReqInitialize and the other two close
		// the window.
		case IAPManager.eStateGetProductList.NoInternet:	//失敗終了
			Loading.FinishConnecting();
			_state = eState.UserInputWait;
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(
				null ,CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr1) ,true 
				,delegate() {
					CloseWindow();
				}
				,delegate() {
					Loading.StartConnecting();
					_state = eState.ReqInitialize;
				}
				,delegate() {
					CloseWindow();
				}
			));
			break;
		case IAPManager.eStateGetProductList.NotReady:						//初期化中でリトライ
			Loading.FinishConnecting(); // 通信中表示を消し、
			_state = eState.UserInputWait; // 入力待ち状態に

			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(
				null ,CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr12) ,true 
				,delegate() {
					CloseWindow();
				}
				,delegate() {
					Loading.StartConnecting();
					_state = eState.ReqInitialize;
				}
				,delegate() {
					CloseWindow();
				}
			));
			break;
		case IAPManager.eStateGetProductList.Ready:	//初期化できてるので正常系
			// If building the rows fails, UpdateScrollView has already cleared the indicator and
			// parked the state, so the window stays idle with no dialog.
			if(UpdateScrollView() == false){return;}
			Loading.FinishConnecting();
			//年齢確認
			if(DataStore.Data.age_verification) {
				_state = eState.UserInputWait;
				GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(
					null ,CommonDialogManager.eTitleKind.AgeVerification, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText1) ,true 
					,delegate() {
						CloseWindow();
					}
					,LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText2)	//18歳以上
						,delegate() {
							LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
							Loading.StartConnecting();
							// The age answer is sent as false for the 18-or-over button and true
							// for the under-18 one; Ready is set only when that request completes,
							// so rows stay unclickable until then.
							GameManager.Instance.StartCoroutine(IAPManager.CrApiAgeVerificaton(false, ()=>{
								_state = eState.Ready;
								Loading.FinishConnecting();
							}));
						}
					,LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText3)	//18歳未満
						,delegate() {
							LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
							Loading.StartConnecting();
							GameManager.Instance.StartCoroutine(IAPManager.CrApiAgeVerificaton(true, ()=>{
								_state = eState.Ready;
								Loading.FinishConnecting();
							}));
						}
				));
			}else{
				_state = eState.Ready;			//アイテム一覧表示、UIの使用を開放
			}
			break;
		// A stored receipt is still unvalidated: the list is built, but a dialog that cannot be
		// cancelled forces validation before anything else.
		case IAPManager.eStateGetProductList.ToValidate:
			if(UpdateScrollView() == false){return;}
			//レシートがあるのでバリデーションエラー
			Loading.FinishConnecting();

			_state = eState.UserInputWait;
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
				null, CommonDialogManager.eTitleKind.Confirm, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr3) ,false ,null ,delegate() {
					Loading.StartConnecting();
					_state = eState.ReqValidate;
				}, false	//キャンセルさせない
			));
			break;
		case IAPManager.eStateGetProductList.Busy:
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// 状態の購入中.
	/// </summary>
	private void StateBuying() {
		// This default message is shown for any result that no case below handles.
		eLocTextNum tErrorID = eLocTextNum.CommonErr1; //初期値設定しておく
		switch(_iapMgr.StateBuyProduct){
		// The connecting indicator stays on, because validation continues straight from here.
		case IAPManager.eStateBuyProduct.Success:		//購入完了⇒バリデーション
			_state = eState.ReqValidate;
			return;
		case IAPManager.eStateBuyProduct.UserCancelled:	//購入キャンセル
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
				null, CommonDialogManager.eTitleKind.Confirm, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr4) ,true 
			));
			// Here Ready is restored immediately, without waiting for the player to close the
			// notice.
			_state = eState.Ready;
			Loading.FinishConnecting();
			return;
		case IAPManager.eStateBuyProduct.ProductIsOwned:	//所有済みのアイテム
			//IAPマネージャの初期化に行く
			_state = eState.ReqInitialize;
			Loading.FinishConnecting();
			return;
		case IAPManager.eStateBuyProduct.Busy:
			return;
		case IAPManager.eStateBuyProduct.NoInternet:
			{
				tErrorID = eLocTextNum.ShopDiamondErr1;
			}
			break;
		case IAPManager.eStateBuyProduct.ProcessError:
			{
				tErrorID = eLocTextNum.ShopDiamondText7;
			}
			break;
		case IAPManager.eStateBuyProduct.SalesPeriodOutside:
			{
				tErrorID = eLocTextNum.ShopDiamondErr5;
			}
			break;
		case IAPManager.eStateBuyProduct.LimitOverBuyCount:
			{
				tErrorID = eLocTextNum.ShopDiamondErr6;
			}
			break;
		case IAPManager.eStateBuyProduct.LimitOverAmount:
			{
				tErrorID = eLocTextNum.ShopDiamondErr7;
			}
			break;
		case IAPManager.eStateBuyProduct.LimitOverMonth:
			{
				tErrorID = eLocTextNum.ShopDiamondErr8;
			}
			break;
		case IAPManager.eStateBuyProduct.AlreadyGoldPass:		//パス重複エラー
			{
				tErrorID = eLocTextNum.ShopDiamondErr10;
			}
			break;
		default:
			break;
		}
		// Every error case reaches this point; both dialog callbacks return to Ready, so the
		// player can try again.
		Loading.FinishConnecting();
		_state = eState.UserInputWait;

		GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
			null, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(tErrorID), true
			,delegate() {
				_state = eState.Ready; // 問題無ければ入力待機状態に戻す
			}
			,delegate() {
				_state = eState.Ready; // 問題無ければ入力待機状態に戻す
			}
			,false
			));
	}
	/// <summary>
	/// Starts validation of the pending receipt. A missing receipt is logged and the window returns
	/// to Ready, so it does not stay waiting.
	/// </summary>
	private void StateReqValidate() {
		IAPManager.PurchasingReceipt rec = _iapMgr.GetReceipt();
		if(rec == null){			//ここに来るということは本当にありえないぐらいありえない
			LanritecDebug.LogError("レシートが存在しない", _tagLog);
			_state = eState.Ready;
			Loading.FinishConnecting();
			return;
		}

		StartCoroutine(_iapMgr.CrValidateReceipt(rec));
		_state = eState.Validate;
	}
	/// <summary>
	/// バリデーション中
	/// </summary>
	private void StateValidate() {
		// On success, CrUpdateMission takes over and ends in ReqInitialize; the indicator stays on
		// until it finishes.
		switch(_iapMgr.StateValidate){
		case IAPManager.eStateValidate.Success:
			_state = eState.UserInputWait;
			GameManager.Instance.StartCoroutine(this.CrUpdateMission());
			break;
		case IAPManager.eStateValidate.NoInternet:		//通信できない
		case IAPManager.eStateValidate.Error:			//通信できる、
		{
				// Both failures share one dialog and differ only in the message; Yes restarts
				// validation, and the other answers return to Ready.
				eLocTextNum tErrorWord = (_iapMgr.StateValidate == IAPManager.eStateValidate.NoInternet) ? eLocTextNum.ShopDiamondText4 : eLocTextNum.ShopDiamondText5;
				_state = eState.UserInputWait;
				Loading.FinishConnecting();

				GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(
				null ,CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(tErrorWord) ,true 
				,delegate() {
					_state = eState.Ready;
				}
				,delegate() {
					Loading.StartConnecting();
					_state = eState.ReqValidate;
				}
				,delegate() {
					_state = eState.Ready;
				}
			));
			break;
		}
		// The dialog has no callback, so Ready is set right away while it is still showing.
		case IAPManager.eStateValidate.CriticalError:	//致命的なエラー
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
				null ,CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr9)
				));
			_state = eState.Ready;
			Loading.FinishConnecting();
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// Runs on GameManager rather than this window. It refreshes rewards for the current game
	/// screen, hides the indicator, waits for the completion dialog and then reloads the products
	/// and balances.
	/// </summary>
	public IEnumerator CrUpdateMission() {
		//各画面の再処理呼び出し
		var state = GameManager.Instance.GetNowState();
		if(state == GameManager.eGameState.Home) {
			// Home and Quest refreshes are awaited, but Mission and Campaign ones are only
			// started, so the dialog may appear before they finish.
			yield return GameManager.Instance.StartCoroutine(UIHomeManager.RewardsRenew());
		} else if(state == GameManager.eGameState.Quest) {
			yield return GameManager.Instance.StartCoroutine(UIMenuDock.RewardsRenew());
		} else if(state == GameManager.eGameState.Mission) {
			GameManager.Instance.StartCoroutine(UIMissionManager.RenewMissions());
		} else if(state == GameManager.eGameState.Campaign) {
			GameManager.Instance.StartCoroutine(UICampaignManager.RenewMissions());			
		}
		
		Loading.FinishConnecting();
		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
			null ,CommonDialogManager.eTitleKind.PurchaseComplete, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText6) ,true 
		));
		_state = eState.ReqInitialize;
	}
	#endregion

	#region アウトゲーム以下固有処理

	/// <summary>
	/// デプスの変更
	/// </summary>
	protected override void SetDepth(int addDepth) {
		_scrollviewObj.GetComponent<UIPanel>().depth += addDepth;
	}

	/// <summary>
	/// スクロールビュー更新.
	/// </summary>
	public bool UpdateScrollView() {
		//リスト中を消す
		foreach (Transform child in _gridObj.transform) {
			// Destroy takes effect only at the end of the frame, so DetachChildren is needed to
			// remove the old rows from the grid before Reposition.
			Destroy(child.gameObject);
		}
		_gridObj.transform.DetachChildren();
		
		// Without a list, the indicator is cleared and the state parked, and the caller returns
		// early.
		if(_iapMgr == null || _iapMgr.ProductList == null){
			Loading.FinishConnecting();
			LanritecDebug.LogError( "商品リストがnull: iapMgr="+_iapMgr, _tagLog );
			_state = eState.UserInputWait;
			return false;
		}

		foreach(var vData in _iapMgr.ProductList){
			var inst = NGUITools.AddChild(_gridObj, _itemPref);
			// The first row whose Init fails stops the build; rows already added stay in the grid.
			if(!inst.GetComponent<UIPurchaseItem_Jem>().Init( vData, this )) {
				Loading.FinishConnecting();
				_state = eState.UserInputWait;
				return false;
			}
		}
		_gridObj.GetComponent<UIGrid>().Reposition();
		_scrollviewObj.GetComponent<UIScrollView>().ResetPosition();
		_scrollviewObj.GetComponent<UIScrollView>().OnScrollBar();

		return true;
	}
	

	/// <summary>
	/// デプスの変更
	/// </summary>
	public void ChangeDepth(eDepthLayer dpt ,int addOrder) {
		_depthLv = dpt;
		// Both this panel and the scroll view panel are shifted by the same amount, so their
		// relative order is kept.
		gameObject.GetComponent<UIPanel>().sortingOrder += addOrder;
		_scrollviewObj.GetComponent<UIPanel>().sortingOrder += addOrder;
	}
	#endregion
	#region アイテムをクリック時の挙動
	/// <summary>
	/// アイテムをクリック中.
	/// </summary>
	public void PushItem(IAPManager.AppProductList item) {
		// Clicks are ignored unless the machine is idle in Ready, which blocks a second purchase
		// while one is in progress.
		if(_state != eState.Ready){return;}
		Loading.StartConnecting();
		// A receipt that is still unvalidated must be validated before a new purchase can start.
		if(_iapMgr.CheckNotValidateReceipt()) {
			Loading.FinishConnecting();
			_state = eState.UserInputWait;
			GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
				null, CommonDialogManager.eTitleKind.Confirm, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondErr3) ,false, null, delegate() {
					Loading.StartConnecting();
					_state = eState.ReqValidate;
				}, false	//キャンセルさせない
			));
			return;
		}
		StartCoroutine(_iapMgr.CrBuyProduct(item));
		_state = eState.Buy;
	}

	/// <summary>
	/// 資金決済法ボタン押下
	/// </summary>
	public void OnPushShikin() {
		// Both legal-notice buttons open the same prefab; the flag passed to SetParam selects
		// which notice it shows.
		var win = NGUITools.AddChild(transform.parent.gameObject, _lawInfoWindowPref);
		win.GetComponent<UILawInfoDialog>().SetParam(true);
	}
	/// <summary>
	/// 特定商取引法ボタン押下
	/// </summary>
	public void OnPushTokusyo() {
		var win = NGUITools.AddChild(transform.parent.gameObject, _lawInfoWindowPref);
		win.GetComponent<UILawInfoDialog>().SetParam(false);
	}
	#endregion

}
