/*
 * Stamina purchase window. InitWindow picks the shop entry with group 3, lists its items, shows
 * current and maximum stamina and starts a countdown coroutine for the recovery times. Clicking an
 * item opens a confirmation window whose OK callback reloads the shop entry, rebuilds the list and
 * redraws the stamina. All values are read directly from the shared user and store data on each
 * refresh.
 */
using System;
using System.Collections;
using UnityEngine;


public class UIPurchaseWindow_Stamina : SnkpPopWindow {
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
	/// 確認ウィンドウプレハブ
	/// </summary>
	[SerializeField] private GameObject _confirmWindowPref;
	/// <summary>
	/// スタミナ表示
	/// </summary>
	[SerializeField] private GameObject _staminaObj;

	/// <summary>
	/// スタミナ表示ラベル
	/// </summary>
	[SerializeField] private UILabel _staminaLbl;
	/// <summary>
	/// スタミナMAX値表示ラベル
	/// </summary>
	[SerializeField] private UILabel _staminaMaxLbl;
	/// <summary>
	/// スタミナ回復時間
	/// </summary>
	[SerializeField] private UILabel _leftTimeLbl;
	/// <summary>
	/// Shows the value for the caption in _leftTimeLbl; _leftAllTime below does the same for
	/// _leftAllTimeLbl.
	/// </summary>
	[SerializeField] private UILabel _leftTime;
	/// <summary>
	/// スタミナ最大回復時間
	/// </summary>
	[SerializeField] private UILabel _leftAllTimeLbl;
	[SerializeField] private UILabel _leftAllTime;

	/// <summary>
	/// 取得したスタミナ情報
	/// </summary>
	ApiDef.shopData _staminaShop;
	/// <summary>
	/// Coroutine
	/// </summary>
	private Coroutine _crLeftTimer;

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
		// Find returns null when no entry matches; the window then logs and leaves the labels,
		// timer and list unset.
		_staminaShop = DataStore.Data.ShopData.Find(x=>x.group == 3);
		if(_staminaShop == null){
			LanritecDebug.LogError("ショップ情報が無い", "StaminaWindow");
			return;
		}

		_leftTimeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText15);
		_leftAllTimeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText16);

		// Stamina is drawn before the timer starts and the list is built.
		OnChangeStamina();
		SetLeftTime();
		UpdateScrollView();
	}
	#endregion

	#region アウトゲーム以下固有処理
	/// <summary>
	/// スクロールビュー更新.
	/// </summary>
	public void UpdateScrollView() {
		//リスト中を消す
		foreach (Transform child in _gridObj.transform) {
			Destroy(child.gameObject);
		}
		_gridObj.transform.DetachChildren();

		foreach(var vData in _staminaShop.items){
			var inst = NGUITools.AddChild(_gridObj, _itemPref);
			inst.GetComponent<UIPurchaseItem_Stamina>().Init( vData ,this );
		}
		_gridObj.GetComponent<UIGrid>().Reposition();
		_scrollviewObj.GetComponent<UIScrollView>().ResetPosition();
		_scrollviewObj.GetComponent<UIScrollView>().OnScrollBar();
	}


	private void SetLeftTime() {
		// The previous timer is stopped first, so only one countdown ever writes to the labels.
		if(_crLeftTimer != null) {StopCoroutine(_crLeftTimer);}
		_crLeftTimer = StartCoroutine(CrCountTime());
	}

	/// <summary>
	/// 回復時間の計算をするコルーチン
	/// </summary>
	/// <returns>The count time.</returns>
	private IEnumerator CrCountTime() {
		// One WaitForSeconds is reused on every pass, so the labels refresh five times a second.
		var wait = new WaitForSeconds(0.2f);		// 毎のカウント間隔時間

		do{
			// TimeSpan text is hours:minutes:seconds, e.g. 125 seconds shows as "00:02:05".
			_leftTime.text = TimeSpan.FromSeconds(DataUserInfo.Data.User.StaminaNextRecovRemainTime).ToString();
			_leftAllTime.text = TimeSpan.FromSeconds(DataUserInfo.Data.User.StaminaFullRecovRemainTime).ToString();

			// While the next-recovery time is at or below zero, stamina is redrawn on every tick.
			if(DataUserInfo.Data.User.StaminaNextRecovRemainTime <= 0){
				OnChangeStamina();
			}

			// The body runs at least once, even when stamina is already full, and the loop ends
			// once the full-recovery time reaches zero.
			yield return wait;
		}while(DataUserInfo.Data.User.StaminaFullRecovRemainTime > 0);

		// After full recovery, a final redraw is done and both labels are set to "00:00:00";
		// clearing the handle means SetLeftTime will not stop a finished coroutine.
		OnChangeStamina();
		_leftTime.text = TimeSpan.FromSeconds(0).ToString(); 
		_leftAllTime.text = TimeSpan.FromSeconds(0).ToString();
		_crLeftTimer = null;
	}

	private void OnChangeStamina() {
		_staminaMaxLbl.text = DataUserInfo.Data.User.StaminaMax.ToString();

		// Above 999 the label shows "999+" in red, above the maximum it is cyan, and otherwise it
		// is white; e.g. with max 120, 150 shows cyan and 1200 shows "999+".
		if(DataUserInfo.Data.User.Stamina > 999) {
			_staminaLbl.text = 999 + "+";
			_staminaLbl.color = Color.red;
		} else if(DataUserInfo.Data.User.StaminaMax < DataUserInfo.Data.User.Stamina) {
			_staminaLbl.text = DataUserInfo.Data.User.Stamina.ToString();
			_staminaLbl.color = Color.cyan;
		} else {
			_staminaLbl.text = DataUserInfo.Data.User.Stamina.ToString();
			_staminaLbl.color = Color.white;
		}
	}

	/// <summary>
	/// デプスの変更
	/// </summary>
	protected override void SetDepth(int addDepth) {
		_scrollviewObj.GetComponent<UIPanel>().depth += addDepth;
	}
	#endregion
	#region アイテムをクリック時の挙動
	/// <summary>
	/// アイテムをクリック中.
	/// </summary>
	public void PushItem(ApiDef.shop_itemData item) {
		var win = NGUITools.AddChild(transform.parent.gameObject, _confirmWindowPref);
		win.GetComponent<UIPurchaseConfirmWindow>().Init(item); 
		// The shop entry is looked up again so the rebuilt list uses whatever the data store holds
		// after confirmation.
		win.GetComponent<UIPurchaseConfirmWindow>().OnPushOkAct = delegate () {
			_staminaShop = DataStore.Data.ShopData.Find(x=>x.group == 3);			

			//スクロールビュー更新
			UpdateScrollView();			
			OnChangeStamina();
		};
	}
	#endregion

	#region スタミナ表示ポップアップ

	/// <summary>
	/// ポップアップ表示終了後
	/// </summary>
	public void OnFinishedPopup() {
		// The stamina display appears only after the popup finishes opening and is hidden again by
		// OnPushClose.
		_staminaObj.SetActive(true);
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	public void OnPushClose() {
		_staminaObj.SetActive(false);

		// Rejecting UI events before CloseWindow keeps a second press from closing the window
		// again.
		_syvoraUIEventMgr.UIEventReject = true;	//2回呼ばれると不味い
		CloseWindow();
	}
	#endregion
}
