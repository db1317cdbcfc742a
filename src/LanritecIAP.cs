/*
 * Wraps Unity IAP as an IStoreListener. Awake registers products through InterfaceIAP and starts
 * UnityPurchasing.Initialize, after which OnInitialized or OnInitializeFailed moves _status out of
 * Initializing. BuyProduct remembers the requested product and sets Processing; ProcessPurchase
 * and OnPurchaseFailed match each callback against it to set FinishBuy or ErrorBuy, and handle
 * other successful purchases as restores. The product list, controller and restore dictionary are
 * static, so they outlive one component and are shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// アプリ内課金処理
/// </summary>
public class LanritecIAP : MonoBehaviour, IStoreListener {

	const string _tagLog = "LanritecIAP";

	public class LanritecProduct {

		//以降コアコンポーネント向けの情報
		public	ProductDefinition	Definition;
		public	ProductMetadata		Metadata;
	}

	/// <summary>
	/// Rebuilt on each successful initialization and holds only products available for purchase.
	/// </summary>
	public static List<LanritecProduct> ProductList = new List<LanritecProduct>();

	private static IStoreController	_storeController;
	private static IExtensionProvider _extensionProvider;	//ストア毎の特殊な処理を行うための拡張機能を取得できるプロバイダ

	public enum eStatus {
		Initializing,
		ErrorInitialize,
		Ready,
		Processing,
		FinishBuy,
		ErrorBuy,
	}
	/// <summary>
	/// Starts at Initializing, the enum's first value, so a newly added component reports
	/// Initializing until a store callback arrives.
	/// </summary>
	private eStatus _status;
	public eStatus Status { get { return _status; } }

	private InitializationFailureReason _initializeFailureReason;
	public InitializationFailureReason InitializeFailureReason { get { return _initializeFailureReason; } }

	private PurchaseEventArgs _buyReceipt;
	public PurchaseEventArgs BuyReceipt { get { return _buyReceipt; } }

	private PurchaseFailureReason _buyFailureReason;
	public PurchaseFailureReason BuyFailureReason { get { return _buyFailureReason; } }

	public class RestoreInfo {
		public PurchaseEventArgs Purchase;
		public bool Validate;
		public RestoreInfo( PurchaseEventArgs args ) {
			Purchase = args;
			Validate = false;
		}
	}
	/// <summary>
	/// Keyed by transaction id, so a second callback for the same transaction replaces the earlier
	/// entry.
	/// </summary>
	private static Dictionary<string, RestoreInfo> _restoreReceipt = new Dictionary<string, RestoreInfo>();
	public static Dictionary<string, RestoreInfo> RestoreReceipt { get { return _restoreReceipt; } }

	/// <summary>
	/// Non-null only between BuyProduct and the matching store callback; it is how callbacks tell a
	/// purchase from a restore.
	/// </summary>
	private LanritecProduct _buyingProduct;

	// ゲーム開始時など最初に呼ぶ （IAPを使う場合は必須）
	void Awake() {

		//ログ表示
		LanritecDebug.Log( "Awake()", _tagLog );

		// ビルダーの生成
		StandardPurchasingModule module = StandardPurchasingModule.Instance();

		// widthFakeUIを表示できるように設定（StanderdなStoreのFakeUIの設定）
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;	//「これ購入します」でテスト用メッセージ
		
		// Unity Purchase　の初期化
		var builder = ConfigurationBuilder.Instance( module );
		// Products must be added to the builder before Initialize, which answers through this
		// component's IStoreListener methods.
		InterfaceIAP.AddProduct( builder );
		UnityPurchasing.Initialize( this, builder );
	}
	// ゲーム起動時など IAP機能を使わない可能性がある時点で
	// すでにBuilderが生成されている場合に一旦破棄する場合に使用
	// これを実行しないとInitializeの上限（４回）に行き着いて使えなくなる。
	public static void InitializeBoot() {

		//ログ表示
		LanritecDebug.Log( "InitializeBoot()", _tagLog );

		// builderの状態をクリア
		_storeController = null;
		_extensionProvider = null;
	}

	/// <summary>
	/// UnityPurchase 初期化成功時
	/// (IStoreListener)
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="extensions">Extensions.</param>
	public void OnInitialized( IStoreController controller, IExtensionProvider extensions ) {

		//ログ表示
		LanritecDebug.Log( "OnInitialized()", true, true, _tagLog );

		// 履歴を保存
		_storeController = controller;
		_extensionProvider = extensions;


		// このタイミングで商品内容が取れるので、プロパティにストアします。
		ProductList = new List<LanritecProduct>();
		// Products that are not available to purchase are skipped, so ProductList can hold fewer
		// entries than the store controller.
		foreach ( Product product in _storeController.products.all ) {
			if ( !product.availableToPurchase ) {
				continue;
			}
			LanritecProduct myProduct = new LanritecProduct();
			// Definition and metadata are copied into new objects from the product's values.
			myProduct.Definition	= new ProductDefinition(
				product.definition.id,
				product.definition.storeSpecificId,
				product.definition.type );
			myProduct.Metadata		= new ProductMetadata(
				product.metadata.localizedPriceString,
				product.metadata.localizedTitle,
				product.metadata.localizedDescription,
				product.metadata.isoCurrencyCode,
				product.metadata.localizedPrice );

			ProductList.Add( myProduct );
		}

		_status = eStatus.Ready;

	}

	/// <summary>
	/// UnityPurchase 初期化失敗時
	/// (IStoreListener)
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnInitializeFailed( InitializationFailureReason error ) {

		//ログ表示
		LanritecDebug.Log( "OnInitializeFailed()\n"+ error.ToString(), true, true, _tagLog );

		_initializeFailureReason = error;
		_status = eStatus.ErrorInitialize;
	}



	/// <summary>
	/// UnityPurchase 購入イベント（成功・失敗を問わず買い物の度に必ず呼び出される）
	/// 拡張機能の未成年者保護などの拡張機能の記録をする
	/// (IStoreListener)
	/// </summary>
	/// <param name="args">Arg.</param>
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args ) {

		string mode;

		// 通常購入の結果を受け取り
		if ( _buyingProduct != null && _buyingProduct.Definition.id == args.purchasedProduct.definition.id ) {
			mode = "Buy";
			_buyReceipt = args;
			_buyingProduct = null;
			_status = eStatus.FinishBuy;
		}
		// リストア購入の結果を受け取り
		else {
			mode = "Restore";
			// Restored purchases do not change _status, so a pending buy keeps waiting.
			_restoreReceipt[ args.purchasedProduct.transactionID ] = new RestoreInfo( args );
		}

		//ログ表示
		LanritecDebug.Log( string.Format( "ProcessPurchase() [{0}]:{1} <{3}>\n{2}", mode, args.purchasedProduct.definition.id, args.purchasedProduct.receipt, args.purchasedProduct.hasReceipt.ToString() ), true, true, _tagLog );

		// トランザクションを完了させる
		return PurchaseProcessingResult.Complete;

	}

	/// <summary>
	/// UnityPurchase 購入失敗時
	/// (IStoreListener)
	/// </summary>
	/// <param name="product">Product.</param>
	/// <param name="failureReason">Failure reason.</param>
	public void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason ) {

		string mode;

		// A failure for another product only gets logged and leaves the pending purchase
		// unchanged.
		if ( _buyingProduct != null && _buyingProduct.Definition.id == product.definition.id ) {
			mode = "Buy";
			_buyingProduct = null;
			_buyFailureReason = failureReason;
			_status = eStatus.ErrorBuy;
		}
		else {
			mode = "Restore";
		}

		//ログ表示
		LanritecDebug.Log( string.Format( "OnPurchaseFailed() [{0}]:{1} - {2}", mode, product.definition.id, failureReason.ToString() ), true, true, _tagLog );

	}


	public enum eBuyAcceptResult {

		Success,
		NotInitialized,
		InvalidProduct,
		BuyException,

	}

	public eBuyAcceptResult BuyProduct( LanritecProduct buyProduct, string payload ) {

		// 購入可能な状態かどうかをチェック
		if ( !IsBuyAvailable() ) {

			// ログ表示
			LanritecDebug.LogError( "BuyProduct [初期化が完了していないのに商品を購入しようとした] state:" + _status.ToString(), _tagLog );
			return eBuyAcceptResult.NotInitialized;
		}

		// 商品が購入可能かどうかをチェック
		Product product = _storeController.products.WithID( buyProduct.Definition.id );
		if ( product == null || !product.availableToPurchase ) {
			_status = eStatus.ErrorBuy;
			return eBuyAcceptResult.InvalidProduct;
		}

		//パラメータをセットして購入ウィンドウを起動
		try {
			// Status and the pending product are set before InitiatePurchase, so a callback
			// arriving after the call finds them in place.
			_status = eStatus.Processing;
			_buyingProduct = buyProduct;
			_storeController.InitiatePurchase( product, payload );
		}
		catch ( Exception e ) {
			LanritecDebug.LogErrorContinue( "商品購入時の例外\n" + e.ToString(), _tagLog );
			_status = eStatus.ErrorBuy;
			return eBuyAcceptResult.BuyException;
		}

		return eBuyAcceptResult.Success;
	}

	/// <summary>
	/// Ready, FinishBuy and ErrorBuy all allow a new purchase, so another buy can start once the
	/// previous one has finished.
	/// </summary>
	public bool IsBuyAvailable() {

		switch ( _status ) {

		case eStatus.Initializing:
		case eStatus.ErrorInitialize:
		case eStatus.Processing:
			return false;

		default:
			return true;

		}

	}
}
