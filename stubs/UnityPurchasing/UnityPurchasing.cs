// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid. A purchase is refused
// (OnPurchaseFailed, PaymentDeclined) unless a test has called UnityPurchasing.SetPaid for that product.
// The store's catalog (product id -> price, as the store console holds it) is filled by the host; ids not in it are not sold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}
	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}
	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	/// <summary>What the store tells of a product: its title and its price from the store's catalog.</summary>
	public class ProductMetadata
	{
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
		public string localizedPriceString { get; private set; }
		/// <summary>
		/// This stub gives every product a fixed JPY currency and a yen price string, with an empty
		/// description and the product id as its title. A real store fills these from its console
		/// in the player's own locale and currency.
		/// </summary>
		public ProductMetadata(string title, decimal price) { localizedTitle = title; localizedDescription = ""; isoCurrencyCode = "JPY"; localizedPrice = price; localizedPriceString = "¥" + price.ToString("#,0"); }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		/// <summary>Set when a paid purchase goes through; null before.</summary>
		public string receipt { get; internal set; }
		internal Product(ProductDefinition d)
		{
			decimal price;
			definition = d;
			availableToPurchase = UnityPurchasing.catalog.TryGetValue(d.storeSpecificId, out price);
			metadata = new ProductMetadata(d.id, price);
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }
		internal ProductCollection(Product[] all) { this.all = all; }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
	}

	public class IDs
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
	}

	public class StandardPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string sid;
			// Only the GooglePlay id is ever looked up, whatever platform runs, and the product's
			// own id is the fallback. Unity IAP picks the id for the store that is actually
			// active.
			if (storeIDs == null || !storeIDs.byStore.TryGetValue(GooglePlay.Name, out sid)) sid = id;
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, sid, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> paid = new HashSet<string>();

		/// <summary>The store's catalog: product id -> price (yen). Set by the host (the Player, a test).</summary>
		public static readonly Dictionary<string, decimal> catalog = new Dictionary<string, decimal>();
		static int transactions;

		/// <summary>For tests only: the next purchase of this product id is paid (once).</summary>
		public static void SetPaid(string productId) { paid.Add(productId); }

		/// <summary>
		/// The listener is called before Initialize returns. In Unity IAP, initialization finishes
		/// later, after the store has answered, and the listener is called then.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			var store = new Store(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			readonly HashSet<Product> pending = new HashSet<Product>();
			public ProductCollection products { get; private set; }
			public Store(IStoreListener l, Product[] all) { listener = l; products = new ProductCollection(all); }
			public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
			/// <summary>
			/// This stub never calls the callback. Unity IAP calls it when an Apple purchase is
			/// deferred, for example one waiting for Ask to Buy approval.
			/// </summary>
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

			public void InitiatePurchase(Product product)
			{
				if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
				if (pending.Contains(product)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending); return; }
				if (!paid.Remove(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
				product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"T" + (++transactions) + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
				if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
			}

			public void ConfirmPendingPurchase(Product product) { pending.Remove(product); }
		}
	}
}
