// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that initializes with the configured products and declines every purchase, unless a test has made the next one paid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, PaymentDeclined }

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
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		readonly Product[] list;

		internal ProductCollection(Product[] list) { this.list = list; }

		public Product[] all { get { return list; } }

		public Product WithID(string id) { return Array.Find(list, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	/// <summary>Store ids per store name, filled by a collection initializer: { id, "GooglePlay" }.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) byStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// The IDs argument is ignored and the store-specific id is always the product id,
			// whereas Unity IAP takes the id given for the current store.
			products.Add(new ProductDefinition(id, id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		internal static bool nextPurchasePaid;

		/// <summary>Test-only: the next InitiatePurchase is paid and reaches ProcessPurchase with a fresh transaction id.</summary>
		public static void SetNextPurchasePaidForTest() { nextPurchasePaid = true; }

		/// <summary>Answers listener.OnInitialized on the next frame with the builder's products, priced $0.99, $4.99, $9.99, $19.99 in order.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Debug.Log("UnityIAP: Initialize, " + builder.products.Count + " products");
			LocalStore store = new LocalStore(listener, builder.products);
			PluginRunner.NextFrame(() =>
			{
				if (builder.products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}
	}

	class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static readonly decimal[] prices = { 0.99m, 4.99m, 9.99m, 19.99m };
		readonly IStoreListener listener;
		readonly ProductCollection collection;
		bool purchasing;

		public LocalStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			Product[] list = new Product[definitions.Count];
			for (int i = 0; i < list.Length; i++)
			{
				// Prices come from the fixed table by position, in USD, instead of from the store,
				// so the fifth and later products all cost 19.99, the last entry.
				decimal price = prices[Math.Min(i, prices.Length - 1)];
				list[i] = new Product(definitions[i], new ProductMetadata
				{
					localizedPrice = price,
					localizedPriceString = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture),
					isoCurrencyCode = "USD"
				});
			}
			collection = new ProductCollection(list);
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(string productId) { InitiatePurchase(collection.WithID(productId)); }

		public void InitiatePurchase(Product product)
		{
			if (product == null) return;
			if (purchasing)
			{
				PluginRunner.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}
			purchasing = true;
			bool paid = UnityPurchasing.nextPurchasePaid;
			UnityPurchasing.nextPurchasePaid = false;
			Debug.Log("UnityIAP: InitiatePurchase " + product.definition.id + (paid ? " (paid)" : " (unpaid)"));
			PluginRunner.NextFrame(() =>
			{
				purchasing = false;
				if (!paid)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString();
				product.receipt = "{\"Store\":\"LocalStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
				PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
				// A Pending result is only logged; Unity IAP keeps such a transaction and delivers
				// it to ProcessPurchase again on a later start until ConfirmPendingPurchase is
				// called.
				Debug.Log("UnityIAP: ProcessPurchase " + product.definition.id + " -> " + result);
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			// Only logs in this stub, while Unity IAP finishes the pending transaction with the
			// store.
			Debug.Log("UnityIAP: ConfirmPendingPurchase " + (product != null ? product.definition.id : "null"));
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("UnityIAP: RestoreTransactions, nothing to restore");
			PluginRunner.NextFrame(() => { if (callback != null) callback(false); });
		}
	}
}
