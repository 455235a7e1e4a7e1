// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises at once with the products added; every purchase answers unpaid (OnPurchaseFailed) unless a test approves the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule {}
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is ignored, and purchases of consumables and non-consumables behave
			// alike here.
			products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		/// <summary>
		/// Always true in this stub; in Unity IAP it depends on what the store reports for the
		/// product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		static bool approveNext;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized(store, store);
		}

		// Test hook: only the next InitiatePurchase is paid (ProcessPurchase); all others fail.
		public static void ApproveNextPurchaseForTest() { approveNext = true; }

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				if (!approveNext) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				approveNext = false;
				product.hasReceipt = true;
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public T GetExtension<T>() { return (T)(object)this; }

			/// <summary>
			/// Always reports failure (false) and restores nothing, whereas Unity IAP reports the
			/// outcome of the store's restore.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(false); }
		}
	}
}
