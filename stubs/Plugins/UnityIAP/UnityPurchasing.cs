// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialisation succeeds one frame later
// (IStoreListener.OnInitialized, every configured product listed as purchasable), and every purchase fails one frame
// later with OnPurchaseFailed(product, UnityPurchasing.StandInFailureReason). Only a test may set
// UnityPurchasing.StandInPurchasesSucceed, which makes purchases go through ProcessPurchase with a fake receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
		DuplicateTransaction, Unknown
	}

	public interface IExtensionProvider { }
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
			isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly Product[] _products;
		internal ProductCollection(Product[] products) { _products = products; }
		public Product[] all { get { return _products; } }
		public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return _products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule
	{
		static StandardPurchasingModule _instance;
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return _instance ?? (_instance = new StandardPurchasingModule()); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Definitions = new List<ProductDefinition>();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }
		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(Definitions); } }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, id); }
		/// <summary>The store-specific ID is the third argument here (Unity's IDs table is not needed by the game).</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, string storeSpecificId)
		{
			Definitions.RemoveAll(d => d.id == id);
			Definitions.Add(new ProductDefinition(id, storeSpecificId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Set only by tests: purchases succeed (ProcessPurchase) instead of failing.</summary>
		public static bool StandInPurchasesSucceed { get; set; }
		/// <summary>Set only by tests: the reason that failed purchases give.</summary>
		public static PurchaseFailureReason StandInFailureReason { get; set; } = PurchaseFailureReason.PurchasingUnavailable;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] products = builder.Definitions.Select(d => new Product(d, new ProductMetadata("", d.id, "", "JPY", 0m))).ToArray();
			StoreController controller = new StoreController(listener, new ProductCollection(products));
			IAPUtil.Post(() => listener.OnInitialized(controller, controller));
		}

		class StoreController : IStoreController, IExtensionProvider
		{
			readonly IStoreListener _listener;
			readonly ProductCollection _products;
			bool _busy;
			public StoreController(IStoreListener listener, ProductCollection products) { _listener = listener; _products = products; }
			public ProductCollection products { get { return _products; } }
			public void InitiatePurchase(string productId) { InitiatePurchase(_products.WithID(productId), ""); }
			public void InitiatePurchase(Product product, string payload)
			{
				if (product == null) { Debug.LogWarning("Unable to purchase unknown product"); return; }
				if (_busy) { IAPUtil.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
				_busy = true;
				IAPUtil.Post(() =>
				{
					_busy = false;
					if (!StandInPurchasesSucceed) { _listener.OnPurchaseFailed(product, StandInFailureReason); return; }
					product.transactionID = Guid.NewGuid().ToString();
					product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + (payload ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
					_listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
			public void ConfirmPendingPurchase(Product product) { }
		}
	}

	/// <summary>The hidden object whose Update delivers the store's answers one frame after the call.</summary>
	public class IAPUtil : MonoBehaviour
	{
		static readonly Queue<Action> _pending = new Queue<Action>();
		static IAPUtil _instance;
		internal static void Post(Action action)
		{
			_pending.Enqueue(action);
			if (_instance == null)
			{
				GameObject go = new GameObject("IAPUtil");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<IAPUtil>();
			}
		}
		void Update() { for (int n = _pending.Count; n > 0 && _pending.Count > 0; n--) _pending.Dequeue()(); }
	}
}
