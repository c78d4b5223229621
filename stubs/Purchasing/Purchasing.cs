// Stand-in for the app store: the purchasing module that CompleteProject.Purchaser uses.
// Compile-only skeleton: only the members that src calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelledPurchase, PaymentDeclined, DuplicateTransaction, Unknown }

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
		public static StandardPurchasingModule Instance () {
			throw new NotImplementedException ();
		}
	}

	public class ConfigurationBuilder {
		public static ConfigurationBuilder Instance (IPurchasingModule first, params IPurchasingModule[] rest) {
			throw new NotImplementedException ();
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type, IDs storeIDs) {
			throw new NotImplementedException ();
		}
	}

	// Store-specific ids of one product: { id, store name }.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		public void Add (string id, params string[] stores) {
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator () {
			throw new NotImplementedException ();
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
		// Starts the store; it answers listener.OnInitialized or OnInitializeFailed.
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
		}
	}

	public class ProductCollection {
		public Product WithID (string id) {
			throw new NotImplementedException ();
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
