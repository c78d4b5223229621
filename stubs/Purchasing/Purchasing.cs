// Stand-in for the app store: the purchasing module that CompleteProject.Purchaser uses, and the
// device's store behind it. It plays the Google Play store and initializes at once with the
// products the app adds. It answers unpaid: every purchase is refused (OnPurchaseFailed) unless a
// test's own call to UnityPurchasing.PayNextPurchaseForTests() made the next one pay (tests only:
// no start, setting or scene calls it). The store has no price list of its own: a product costs
// 10 cents a unit, the units read from the digits of its id ("X 10" -> "$1.00").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { PaymentDeclined }

	// The app's side of the store: told when the store is ready, a purchase paid or failed.
	public interface IStoreListener {
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IExtensionProvider {
		T GetExtension<T> () where T : IStoreExtension;
	}

	public interface IStoreExtension {
	}

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions (Action<bool> callback);
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule ();

		public static StandardPurchasingModule Instance () {
			return instance;
		}
	}

	public class ConfigurationBuilder {
		internal List<ProductDefinition> products = new List<ProductDefinition> ();

		public static ConfigurationBuilder Instance (IPurchasingModule first, params IPurchasingModule[] rest) {
			return new ConfigurationBuilder ();
		}

		// The product as this store (Google Play) knows it; its general id when no id for it is given.
		public ConfigurationBuilder AddProduct (string id, ProductType type, IDs storeIDs) {
			string storeId = id;
			foreach (KeyValuePair<string, string> p in storeIDs) {
				if (p.Key == GooglePlay.Name) storeId = p.Value;
			}
			products.Add (new ProductDefinition { id = id, storeSpecificId = storeId });
			return this;
		}
	}

	// Store-specific ids of one product: { id, store name }; enumerates store name -> id.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		Dictionary<string, string> ids = new Dictionary<string, string> ();

		public void Add (string id, params string[] stores) {
			foreach (string s in stores) ids[s] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator () {
			return ids.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator () {
			return GetEnumerator ();
		}
	}

	public class GooglePlay {
		public const string Name = "GooglePlay";
	}

	public class AppleAppStore {
		public const string Name = "AppleAppStore";
	}

	public static class UnityPurchasing {
		static bool payNext;

		// Tests only: the next purchase is paid (then the store answers unpaid again).
		public static void PayNextPurchaseForTests () {
			payNext = true;
		}

		// Starts the store; it answers listener.OnInitialized (at once: the store is always reachable here).
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
			var products = new ProductCollection ();
			foreach (ProductDefinition d in builder.products) {
				products.all.Add (new Product { definition = d, availableToPurchase = true,
					metadata = new ProductMetadata { localizedPriceString = PriceOf (d.id) } });
			}
			listener.OnInitialized (new StoreController { products = products, listener = listener }, new Extensions ());
		}

		static string PriceOf (string id) {
			string digits = "";
			foreach (char c in id) if (char.IsDigit (c)) digits += c;
			int units = digits == "" ? 1 : int.Parse (digits);
			return "$" + (units * 0.1m).ToString ("0.00", CultureInfo.InvariantCulture);
		}

		class StoreController : IStoreController {
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			// Refused unless paid; a paid purchase comes back with a receipt, the store's record of it.
			public void InitiatePurchase (Product product) {
				if (!payNext) {
					listener.OnPurchaseFailed (product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				payNext = false;
				product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + Guid.NewGuid ().ToString ("N")
					+ "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
				listener.ProcessPurchase (new PurchaseEventArgs { purchasedProduct = product });
			}
		}

		// No store-specific extension exists here.
		class Extensions : IExtensionProvider {
			public T GetExtension<T> () where T : IStoreExtension {
				return default (T);
			}
		}
	}

	public class ProductCollection {
		internal List<Product> all = new List<Product> ();

		public Product WithID (string id) {
			return all.Find (p => p.definition.id == id || p.definition.storeSpecificId == id);
		}
	}

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase;
		public string receipt;
	}

	public class ProductDefinition {
		public string id;
		public string storeSpecificId;
	}

	public class ProductMetadata {
		public string localizedPriceString;
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}
}
