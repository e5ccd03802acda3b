// Billing stand-in for Unity IAP (no store here): every purchase is answered unpaid; only a test's own call can complete one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule only = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() {
			return only;
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The module argument is ignored here, so every builder starts empty; in Unity IAP the
		/// module decides which store the products are configured for.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition {
		public readonly string id;
		public readonly string storeSpecificId;
		public readonly ProductType type;

		public ProductDefinition(string id, ProductType type) {
			this.id = storeSpecificId = id;
			this.type = type;
		}
	}

	// Every product has the same placeholder price: there is no store to ask.
	public class ProductMetadata {
		public readonly string isoCurrencyCode = "USD";
		public readonly decimal localizedPrice = 0.99m;
	}

	public class Product {
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata = new ProductMetadata();
		public readonly bool availableToPurchase;

		internal Product(ProductDefinition definition, bool available) {
			this.definition = definition;
			availableToPurchase = available;
		}
	}

	public class ProductCollection {
		internal readonly List<Product> list = new List<Product>();

		public Product WithID(string id) {
			return list.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public readonly Product purchasedProduct;

		internal PurchaseEventArgs(Product product) {
			purchasedProduct = product;
		}
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider {
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new StoreStandIn(listener);
			foreach (ProductDefinition d in builder.definitions)
				store.products.list.Add(new Product(d, true));
			StoreStandIn.current = store;
			// The listener hears OnInitialized before Initialize returns, with every added product
			// available and OnInitializeFailed never called; in Unity IAP initialization is
			// asynchronous and availability comes from the store.
			listener.OnInitialized(store, store);
		}
	}

	// The store the game talks to. InitiatePurchase always answers "payment declined"; a test that wants a paid
	// purchase calls CompletePurchaseForTest itself, which hands the product to the listener's ProcessPurchase.
	public sealed class StoreStandIn : IStoreController, IExtensionProvider {
		internal static StoreStandIn current;
		public static readonly List<string> attempts = new List<string>();
		readonly IStoreListener listener;
		readonly ProductCollection m_products = new ProductCollection();

		internal StoreStandIn(IStoreListener listener) {
			this.listener = listener;
		}

		public ProductCollection products { get { return m_products; } }

		public void InitiatePurchase(Product product) {
			if (product == null)
				throw new ArgumentNullException("product");
			attempts.Add(product.definition.id);
			bool known = m_products.list.Contains(product) && product.availableToPurchase;
			listener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
		}

		public void InitiatePurchase(string productId) {
			InitiatePurchase(m_products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));
		}

		public static PurchaseProcessingResult CompletePurchaseForTest(string productId) {
			if (current == null)
				throw new InvalidOperationException("UnityPurchasing.Initialize has not been called");
			Product p = current.m_products.WithID(productId);
			if (p == null)
				throw new ArgumentException("no product '" + productId + "' was added to the store");
			return current.listener.ProcessPurchase(new PurchaseEventArgs(p));
		}
	}
}

namespace UnityEngine.Purchasing.Security {
	// Only makes the namespace exist: the game imports it but validates no receipts.
	internal static class Placeholder {
	}
}
