using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace CompleteProject
{
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static, so the store connection outlives scene reloads. A new Purchaser then only
        /// refills its price labels instead of initializing again.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// These general IDs are what the rest of the code uses. AddProduct maps each of them to
        /// the store-specific ID for Google Play and the Apple App Store.
        /// </summary>
        public static string X10 = "X 10";
        public static string X50 = "X 50";
        public static string X100 = "X 100";
        public static string X300 = "X 300";

        //  Google
        private static string productGoogleX10 = "x_10";
        private static string productGoogleX50 = "x_50";
        private static string productGoogleX100 = "x_100";
        private static string productGoogleX300 = "x_300";

        //  Apple
        private static string productAppleX10 = "jp.dalratix.SkateSpace.x_10";
        private static string productAppleX50 = "jp.dalratix.SkateSpace.x_50";
        private static string productAppleX100 = "jp.dalratix.SkateSpace.x_100";
        private static string productAppleX300 = "jp.dalratix.SkateSpace.x_300";

        [SerializeField] private Text txPrice10;
        [SerializeField] private Text txPrice50;
        [SerializeField] private Text txPrice100;
        [SerializeField] private Text txPrice300;

        public Action<string> ActSuccess;
        public Action ActFailed;

        static Action<bool> jc;

        // The store keeps calling back the instance that initialized it; it hands each answer on
        // to the Purchaser of the scene now loaded, whose handlers the dialog set.
        static Purchaser current;

        void Start()
        {
            current = this;
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();

            } else {
                // Already initialized in an earlier scene, so only the labels on this instance
                // need prices.
                SetPrice();
            }

        }

        public void InitializePurchasing()
        {

            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here。
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifiers.
            builder.AddProduct(X10, ProductType.Consumable, new IDs()
            {
                { productGoogleX10, GooglePlay.Name },
                { productAppleX10, AppleAppStore.Name },
            }) ;
            builder.AddProduct(X50, ProductType.Consumable, new IDs()
            {
                { productGoogleX50, GooglePlay.Name },
                { productAppleX50, AppleAppStore.Name },
            });
            builder.AddProduct(X100, ProductType.Consumable, new IDs()
            {
                { productGoogleX100, GooglePlay.Name },
                { productAppleX100, AppleAppStore.Name },
            });
            builder.AddProduct(X300, ProductType.Consumable, new IDs()
            {
                { productGoogleX300, GooglePlay.Name },
                { productAppleX300, AppleAppStore.Name },
            });

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);

        }


        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        // 引数 num: 購入数 (10 / 50 / 100 / 300)
        public void BuyProductID(int num)
        {
            // Any num other than 50, 100 or 300, including 0 or negative values, falls through to
            // the 10-pack.
            string productId = X10;

            if (num == 50) {
                productId = X50;
            } else if (num == 100) {
                productId = X100;
            } else if (num == 300) {
                productId = X300;
            }

            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialiization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        // --- IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // Prices can only be read after initialization, because metadata comes from the store.
            SetPrice();

        }

        public void SetPrice() {

            // Treats a filled 10-pack label as "all prices set" and skips the rest. The labels
            // must start empty for prices to appear.
            if (txPrice10.text != string.Empty) {
                return;
            }

            txPrice10.text = m_StoreController.products.WithID(X10).metadata.localizedPriceString;
            txPrice50.text = m_StoreController.products.WithID(X50).metadata.localizedPriceString;
            txPrice100.text = m_StoreController.products.WithID(X100).metadata.localizedPriceString;
            txPrice300.text = m_StoreController.products.WithID(X300).metadata.localizedPriceString;

        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            if (current != this)
            {
                return current.ProcessPurchase(args);
            }
            // A consumable product has been purchased by this user.

            if (String.Equals(args.purchasedProduct.definition.id, X10, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // The receipt string is handed to ActSuccess, which must be assigned before any
                // purchase can complete.
                ActSuccess(args.purchasedProduct.receipt);

            }
            else if (String.Equals(args.purchasedProduct.definition.id, X50, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ActSuccess(args.purchasedProduct.receipt);

            } else if (String.Equals(args.purchasedProduct.definition.id, X100, StringComparison.Ordinal)) {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ActSuccess(args.purchasedProduct.receipt);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, X300, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ActSuccess(args.purchasedProduct.receipt);
            }
            else
            {

                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            if (current != this)
            {
                current.OnPurchaseFailed(product, failureReason);
                return;
            }
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            // ActFailed must be assigned, since it is invoked unconditionally on every failure.
            ActFailed ();
        }



    }
}
