// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the registered products and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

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
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	/// <summary>Store-specific ids of one product: store name -> id.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
		internal string For(string store) { string id; return byStore.TryGetValue(store, out id) ? id : null; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule
	{
		static StandardPurchasingModule instance;
		public static StandardPurchasingModule Instance() { return instance ?? (instance = new StandardPurchasingModule()); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// This device stands for an Android phone, so the Google Play id is the store-specific one.
			string storeId = (storeIDs != null ? storeIDs.For(GooglePlay.Name) : null) ?? id;
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	/// <summary>No store answers here with prices, so every product carries the placeholder price of a test store.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public ProductMetadata(string priceString, decimal price, string currency) { localizedPriceString = priceString; localizedPrice = price; isoCurrencyCode = currency; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		/// <summary>
		/// Every product gets fixed metadata of $0.01 USD and is always available to purchase,
		/// where Unity fills these from the store's product list.
		/// </summary>
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata("$0.01", 0.01m, "USD"); availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly List<Product> list;
		internal ProductCollection(List<Product> list) { this.list = list; }
		public Product[] all { get { return list.ToArray(); } }
		public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return list.Find(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing
	{
		internal static StoreStandIn store;
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new StoreStandIn(listener, builder.definitions);
			Debug.Log("[IAP] store initialised with " + builder.definitions.Count + " products");
			// OnInitialized is called at once, inside Initialize, and OnInitializeFailed never is;
			// Unity initializes asynchronously and reports either outcome later.
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store behind UnityPurchasing: nobody pays here, so every purchase fails.</summary>
	public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly ProductCollection collection;
		internal StoreStandIn(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			collection = new ProductCollection(definitions.ConvertAll(d => new Product(d)));
		}
		public ProductCollection products { get { return collection; } }
		public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

		public void InitiatePurchase(Product product)
		{
			Debug.Log("[IAP] purchase of " + product.definition.id + " not paid: PaymentDeclined");
			// Every purchase fails at once with PaymentDeclined, so ProcessPurchase is never
			// reached, unlike Unity, which runs the store's payment flow.
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[IAP] restore transactions: nothing to restore");
			// The callback gets true at once with nothing restored, while Unity replays the
			// store's earlier purchases first.
			callback(true);
		}
	}
}
