/*
 * Drives in-app purchases against both the game server and the store wrapper LanritecIAP, with
 * each coroutine publishing its progress through its own state property for callers to poll.
 * CrGetProductList calls the store-top API, creates and waits for LanritecIAP once, joins store
 * products with server store items, marks restored purchases and reports whether an unvalidated
 * receipt is pending. CrBuyProduct needs that list and the LanritecIAP instance: it asks the
 * server to prepare the sale, starts the store purchase, waits for the outcome and saves the
 * receipt to PlayerPrefs. CrValidateReceipt sends a saved receipt to the server and deletes it
 * once the result is final.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

/// <summary>
/// アプリ内課金の検証
///	本体とのやりとりがあるので
///	こっちで検証します。
/// </summary>
public class IAPManager : MonoBehaviour {

	const string _tagLog = "IAPManager";

	/// <summary>
	/// Created by the first CrGetProductList call that reaches the store step and kept afterwards;
	/// CrBuyProduct uses it without a null check, so the list must have been fetched first.
	/// </summary>
	private LanritecIAP _iap;
	/// <summary>
	/// Per-instance flag, so only the first fetch that gets past store initialization can report
	/// ToValidate.
	/// </summary>
	private bool	_checkedFirstReceipt;

	[Serializable]
	public class PurchasingReceipt {
		public string ProductId;
		public string Payload;
		public string Receipt;
		public string Currency;
		public string Price;
	}

	void Awake() {

	}
	/// <summary>
	/// Clears the store items and payload shared through DataStore when this component goes away.
	/// </summary>
	void OnDestroy() {
		DataStore.Data.StoreItems = null;
		DataStore.Data.Payload = null;
	}


	public static IAPManager Initialize( GameObject parent ) {

		IAPManager ret = parent.AddComponent<IAPManager>();
		if ( ret == null ) {
			LanritecDebug.LogError( "IAPManagerのインスタンスが作成できない", _tagLog );
		}

		return ret;
	}




	/// <summary>
	/// Pairs a server store item with the store product whose definition id equals its
	/// product_code.
	/// </summary>
	public class AppProductList {
		public ApiDef.m_store_itemsData	apiProduct;
		public LanritecIAP.LanritecProduct		iapProduct;
	}
	private List<AppProductList> _productList;
	public List<AppProductList> ProductList { get { return _productList; } }
	private eStateGetProductList _stateGetProductList;
	public eStateGetProductList StateGetProductList { get { return _stateGetProductList; } }

	public IEnumerator CrGetProductList() {

		_stateGetProductList = eStateGetProductList.Busy;

		//リアルタイムチェックにする。
		//前後の処理があって毎回InternetReachabilityPingがチェックされるようになった。
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			_stateGetProductList = eStateGetProductList.NoInternet;
			yield break;
		}


		//商品リスト取得
		IEnumerator cr = Api_16001_StoreTop.CrApiComm();
		yield return GameManager.Instance.StartCoroutine( cr );
		// Once the nested coroutine has ended, Current holds its last yielded value, which is
		// taken as the API result.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		// A non-zero code is only logged; the fetch still goes on to the store step.
		switch ( res.HandlingCode ) {
		case 0:
			//なにもしない
			break;
		default:
			LanritecDebug.LogError( "APIのエラーハンドリングが無い", _tagLog );
			break;
		}

		//ストア接続 onSDKと異なりほぼ瞬断で失敗せずに返ってくる。
		//があくたまで失敗する場合はタイムアウト処理必須
		if ( _iap == null ) {
			_iap = gameObject.AddComponent<LanritecIAP>();
			float timeStart = Time.realtimeSinceStartup;
			const float timeout = 1.0f * 60;
			// Leaves the wait when the status moves off Initializing or 60 seconds of real time
			// (1.0 × 60) pass; realtimeSinceStartup ignores time scale.
			while ( _iap.Status == LanritecIAP.eStatus.Initializing ) {
				//タイムアウトしてもwhileを抜ける。
				if ( timeStart + timeout < Time.realtimeSinceStartup ) {
					break;
				}
				yield return null;
			}
			//状態を確認
			if ( _iap.Status != LanritecIAP.eStatus.Ready ) {
				_stateGetProductList = eStateGetProductList.NotReady;
				Destroy( _iap );
				_iap = null;
				yield break;
			}
		}

		//商品リストをマージ
		_productList = new List<AppProductList>();
		foreach( LanritecIAP.LanritecProduct product in LanritecIAP.ProductList ) {
			// Store products with no matching server entry are dropped; if several server entries
			// share a product_code, Find returns the first.
			ApiDef.m_store_itemsData apiProduct = DataStore.Data.StoreItems.Find( c => c.product_code == product.Definition.id );
			if ( apiProduct != null ) {
				AppProductList joinProduct = new AppProductList();
				joinProduct.apiProduct = apiProduct;
				joinProduct.iapProduct = product;
				_productList.Add( joinProduct );
			}
		}

		//未処理のリストア対象が残っていないか確認
		yield return StartCoroutine( CrValidateRestoreReceipt() );

		//初回通信　履歴に未検証の課金が残っているか確認（専売納品検品正常化対応）
		if ( !_checkedFirstReceipt ) {

			// A receipt still in PlayerPrefs means SetRaceipt ran but CrValidateReceipt has not
			// deleted it, so the caller gets ToValidate and should validate before buying; later
			// fetches report Ready.
			_stateGetProductList = CheckNotValidateReceipt() ? eStateGetProductList.ToValidate : eStateGetProductList.Ready;
			_checkedFirstReceipt = true;

		} else {

			_stateGetProductList = eStateGetProductList.Ready;

		}

		yield break;
	}



	private eStateBuyProduct _stateBuyProduct;
	public eStateBuyProduct StateBuyProduct { get { return _stateBuyProduct; } }

	public IEnumerator CrBuyProduct( AppProductList product ) {

		_stateBuyProduct = eStateBuyProduct.Busy;
		
		//リアルタイムチェックにする。
		//前後の処理があって毎回InternetReachabilityPingがチェックされるようになった。
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			_stateBuyProduct = eStateBuyProduct.NoInternet;
			yield break;
		}

		//販売期間内でないか確認
		IEnumerator cr = Api_16002_StorePrepare.CrApiComm( product.apiProduct.id );
		yield return GameManager.Instance.StartCoroutine( cr );
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		// Each non-zero code ends the purchase before the store is contacted, with a state that
		// names the reason; unknown codes become ProcessError.
		switch ( res.HandlingCode ) {
		case 0:
			//なにもしない
			break;
		case 16002001:	//パラメータ不正(未使用)
		case 16002002:	//リソース不正
			_stateBuyProduct = eStateBuyProduct.ProcessError;
			yield break;
		case 16002003:	//販売期間外
			_stateBuyProduct = eStateBuyProduct.SalesPeriodOutside;
			yield break;
		case 16002004:	//購入上限個数を超える
			_stateBuyProduct = eStateBuyProduct.LimitOverBuyCount;
			yield break;
		case 16002005:	//購入上限金額を超える
			_stateBuyProduct = eStateBuyProduct.LimitOverAmount;
			yield break;
		case 16002006:	//購入上限金額（月間）を入る
			_stateBuyProduct = eStateBuyProduct.LimitOverMonth;
			yield break;
		case 16002007:	//既にゴールドパスを所持している
			_stateBuyProduct = eStateBuyProduct.AlreadyGoldPass;
			yield break;
		default:
			LanritecDebug.LogError( "APIのエラーハンドリングが無い", _tagLog );
			_stateBuyProduct = eStateBuyProduct.ProcessError;
			yield break;
		}

		//購入実行
		LanritecIAP.eBuyAcceptResult acceptResult = _iap.BuyProduct( product.iapProduct, DataStore.Data.Payload );
		switch ( acceptResult ) {
		case LanritecIAP.eBuyAcceptResult.Success:
			//なにもしない
			break;
		default:
			_stateBuyProduct = eStateBuyProduct.ProcessError;
			yield break;
		}

		//ビジー解除を待つ
		while ( _iap.Status == LanritecIAP.eStatus.Processing ) {
			yield return null;
		}

		//結果を記録
		switch ( _iap.Status ) {
		case LanritecIAP.eStatus.FinishBuy:
			PurchasingReceipt receipt = new PurchasingReceipt();
			receipt.ProductId = product.iapProduct.Definition.storeSpecificId;
			receipt.Payload	= DataStore.Data.Payload;
			receipt.Receipt	= _iap.BuyReceipt.purchasedProduct.receipt;
			receipt.Currency = product.iapProduct.Metadata.isoCurrencyCode;
			receipt.Price	= product.iapProduct.Metadata.localizedPrice.ToString();
			// The receipt is written and saved before Success is reported, so it outlasts a
			// restart until CrValidateReceipt deletes it.
			SetRaceipt( receipt );
			// Reports the payment with a quantity of one, the currency code and the localized
			// price as a double.
			Partytrack.sendPayment( receipt.ProductId.ToString(), 1, receipt.Currency, (double)product.iapProduct.Metadata.localizedPrice );
			_stateBuyProduct = eStateBuyProduct.Success;
			break;
		case LanritecIAP.eStatus.ErrorBuy:
			//エラー情報を記録
			switch ( _iap.BuyFailureReason ) {
			// Only cancellation and duplicate transaction get their own states; every other store
			// failure reason becomes ProcessError.
			case PurchaseFailureReason.UserCancelled:
				_stateBuyProduct = eStateBuyProduct.UserCancelled;
				break;
			case PurchaseFailureReason.DuplicateTransaction:
				_stateBuyProduct = eStateBuyProduct.ProductIsOwned;
				break;
			default:
				_stateBuyProduct = eStateBuyProduct.ProcessError;
				break;
			}
			break;
		default:
			_stateBuyProduct = eStateBuyProduct.ProcessError;
			break;
		}


	}



	private eStateValidate _stateValidate;
	public eStateValidate StateValidate { get { return _stateValidate; } }

	public IEnumerator CrValidateReceipt( PurchasingReceipt receipt ) {

		_stateValidate = eStateValidate.Busy;

		//端末が内部に購入履歴を保持しているので
		//ビジー状態で何度もループを継続する必要は無いと判断。
		while ( _stateValidate == eStateValidate.Busy ) {

			//リアルタイムチェックにする。
			//前後の処理があって毎回InternetReachabilityPingがチェックされるようになった。
			if ( Application.internetReachability == NetworkReachability.NotReachable ) {
				_stateValidate = eStateValidate.NoInternet;
				yield break;
			}

			//リクエスト
			IEnumerator cr = Api_16003_StoreBuy.CrApiComm( receipt );
			yield return GameManager.Instance.StartCoroutine( cr );
			LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

			bool deleteReceipt = false;

			//処理結果
			switch ( res.HandlingCode ) {
			// An already-processed purchase counts as success, so resending a receipt the server
			// has handled still clears it.
			case 16003006:	//購入処理はすでに実施済み
			case 0:
				deleteReceipt = true;
				_stateValidate = eStateValidate.Success;
				break;
			// A store connection error keeps the receipt saved, so CheckNotValidateReceipt stays
			// true and validation can be retried.
			case 16003007:	//AppStore/GooglePlay接続エラー
				_stateValidate = eStateValidate.Error;
				break;
			// These server rule failures are final: the state becomes CriticalError and the
			// receipt is deleted so it is not sent again.
			case 16003001:	//ユーザーデータ同時更新
			case 16003002:	//売り切れもしくは販売時間が締め切り
			case 16003003:	//購入数量制限をこえている（一つの商品への購入上限）
			case 16003004:	//X回数制限をこえている（一日/一週間/一ヶ月、
												//一回あたりの購入上限-複数回で買えていた時に使う）
			case 16003005:	//購入金額制限をこえている（一日/一週間/一ヶ月、
												//一回あたりの購入上限-複数回で買えていた時に使う）
			case 16003008:	//有償通貨（クリスタル）の残高が足りない
			case 16003009:	//無償通貨(覚醒石)の残高が足りない
			case 16003010:	//GPスコアの残高が足りない
			case 16003011:	//アイテムの所持数量が消費する分足りない
			case 16003012:	//クエストチケットが足りない
			case 16003013:	//パーティー編成数制限をこえている（開放できるのにアイテムを持っていなかった）
			case 16003014:	//所持キャラ数制限をこえている
			case 16003015:	//クエスト挑戦回数制限をこえている
			case 16003016:	//パーティー編成ポイント制限をこえている
			case 16003017:	//キャラストック制限をこえている
			case 16003018:	//ゲートを撃てる回数以上の回数を購入しようとしている場合
			case 16003019:	//ブランクカードの枚数が配置上限以上ある
			case 16003021:	//降臨挑戦キーの残高が足りない
			case 16003022:	//BINGO抽選回数の残高が足りない（全部引いちゃってた場合など）
			case 16003023:	//副官カード配置上限数を超えてしまう場合。
			case 16003024:	//副官カードストック上限数を超えてしまう場合。
			case 16003025:	//Androidのみ　購入アイテム自体に誤りがある。
				_stateValidate = eStateValidate.CriticalError;
				deleteReceipt = true;
				break;
			default:
				LanritecDebug.LogError( "APIのエラーハンドリングが無い", _tagLog );
				_stateValidate = eStateValidate.CriticalError;
				deleteReceipt = true;
				break;
			}

			//更新かがあれば領収書の記録を削除
			if ( deleteReceipt ) {
				DeleteReceipt();
				break;
			}
		}

	}
	/// <summary>
	/// PlayerPrefs holds a single receipt slot, so each call replaces the stored receipt; Save
	/// writes it to disk at once.
	/// </summary>
	private void SetRaceipt( PurchasingReceipt receipt ) {
		PlayerPrefsMgr.SetClass( PlayerPrefsMgr.eKey.Receipt, receipt );
		PlayerPrefs.Save();
	}
	public IAPManager.PurchasingReceipt GetReceipt() {
		return PlayerPrefsMgr.GetClass<IAPManager.PurchasingReceipt>( PlayerPrefsMgr.eKey.Receipt );
	}
	private void DeleteReceipt() {
		PlayerPrefsMgr.DeleteKey( PlayerPrefsMgr.eKey.Receipt );
	}
	/// <summary>
	/// True while a receipt saved after a purchase has not yet been deleted by CrValidateReceipt.
	/// </summary>
	public bool CheckNotValidateReceipt() {
		return PlayerPrefsMgr.ExistKey( PlayerPrefsMgr.eKey.Receipt );
	}

	//年齢確認の結果を送信
	public static IEnumerator CrApiAgeVerificaton( bool overage, Action act = null ) {
		yield return GameManager.Instance.StartCoroutine( Api_16004_StoreAge_verification.CrApiComm( overage ) );
		if ( act != null ) {
			act();
		}
	}

	//リストアされた購入を検証済みにする
	public IEnumerator CrValidateRestoreReceipt() {
		// Entries are only marked, never removed, so the static dictionary keeps every restore;
		// each unmarked one is logged and takes one frame.
		foreach ( KeyValuePair<string, LanritecIAP.RestoreInfo> kvp in LanritecIAP.RestoreReceipt ) {
			if ( kvp.Value.Validate ) {
				continue;
			}
			LanritecDebug.Log( "リストア検証 : " + kvp.Value.Purchase.purchasedProduct.transactionID + " / " + kvp.Value.Purchase.purchasedProduct.metadata.localizedTitle, _tagLog );
			yield return null;
			kvp.Value.Validate = true;
		}
	}





	/// <summary>
	/// ToValidate means the list is ready but a saved receipt still awaits server validation.
	/// </summary>
	public enum eStateGetProductList {
		Busy,
		NoInternet,
		NotReady,
		Ready,
		ToValidate,
	}

	/// <summary>
	/// Busy is set at the start of each purchase; every other value is a final outcome of
	/// CrBuyProduct.
	/// </summary>
	public enum eStateBuyProduct {
		Busy,
		NoInternet,
		ProcessError,
		SalesPeriodOutside,
		LimitOverBuyCount,
		LimitOverAmount,
		LimitOverMonth,
		AlreadyGoldPass,
		UserCancelled,
		ProductIsOwned,
		Success,
	}

	public enum eStateValidate {
		Busy,
		NoInternet,
		Error,
		CriticalError,
		Success,
	}

}
