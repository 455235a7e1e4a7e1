using System;
using UnityEngine;
using UnityEngine.Purchasing;


namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.

    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static so the store references outlive this component and are shared by every Purchaser;
        /// Start only initializes again while the controller is still null.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        // Product names
        public static string tear1Product = "com.dalnera.app.tear1";
        public static string tear2Product = "com.dalnera.app.tear2";
        public static string tear3Product = "com.dalnera.app.tear3";
        /// <summary>
        /// The three tear products are consumable, but this one is non-consumable, so the store
        /// keeps its receipt and restoration can find it.
        /// </summary>
        public static string noAdsProduct = "com.dalnera.app.noads";

        /// <summary>
        /// Static and never cleared in this class, so once a video pays out, the passive free-gold
        /// button stays shown for every later Purchaser in the session.
        /// </summary>
        public static bool rewardedWatched;

        void Start()
        {
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }

            // The passive button is hidden only when a rewarded video is ready and none was
            // watched yet; otherwise it is shown.
            if (AdSystem.instance.isRewardedVideoReady() && !rewardedWatched)
            {
                transform.FindChild("products/freeGold/buyButtonPassive").gameObject.SetActive(false);
            }
            else
            {
                transform.FindChild("products/freeGold/buyButtonPassive").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// IsInitialized turns true only in OnInitialized, so a second call made before that
        /// callback arrives starts another initialization.
        /// </summary>
        public void InitializePurchasing()
        {
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifiers.
            builder.AddProduct(tear1Product, ProductType.Consumable);
            builder.AddProduct(tear2Product, ProductType.Consumable);
            builder.AddProduct(tear3Product, ProductType.Consumable);
            builder.AddProduct(noAdsProduct, ProductType.NonConsumable);

			// Asynchronous; the answer comes through OnInitialized or OnInitializeFailed, and
			// purchases tried before then only log "Not initialized".
			UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public void buyTear1()
        {
            BuyProductID(tear1Product);
        }
        public void buyTear2()
        {
            BuyProductID(tear2Product);
        }
        public void buyTear3()
        {
            BuyProductID(tear3Product);
        }
        public void buyNoAds()
        {
            BuyProductID(noAdsProduct);
        }
        public void restoreProducts()
        {
            RestorePurchases();
        }
        public void freeGold()
        {
			// The gold is granted in the displayed callback; the close callback does nothing here.
			AdSystem.instance.ShowRewardedVideo (new RewardedCallback (rewardedDisplayed), new RewardedCloseCallback (rewardedClosed));
        }
        public void rewardedVideoNotReady()
        {
			Message.instance.Show (Lang.instance.getKey ("rewarded_limited"), MessageType.Info);
        }
		public void rewardedDisplayed() {
			

			// Grants the fixed free-gold amount, then marks the video as watched so Start keeps
			// the passive button on from now on.
			GoldManager.increment(Settings.settings_freeGold);
			Settings.instance.showGiftPopup(string.Format(Lang.instance.getKey("thank_you_offer_ad"), Settings.settings_freeGold));
			transform.FindChild("products/freeGold/buyButtonPassive").gameObject.SetActive(true);
			Settings.instance.updateGoldText();

			rewardedWatched = true;
		}

		public void rewardedClosed() {
			
		}



        /// <summary>
        /// Failures here are only logged, so the player sees nothing when the store is not ready or
        /// the product is unavailable.
        /// </summary>
        private void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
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

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.

                    if (result == true){
                        // Only the non-consumable is checked after a successful restore;
                        // consumables are not restored.
                        Product noAds = m_StoreController.products.WithID(noAdsProduct);
                        if (noAds != null && noAds.hasReceipt)
                        {
                            // Same key and value as in ProcessPurchase, so restoring a purchase
                            // that is already granted just writes 1 again.
                            PlayerPrefs.SetInt("Game.noAds", 1);
                            Message.instance.Show(Lang.instance.getKey("inapp_noadsinstalled"), MessageType.Info);
                        }
                    }
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            
            
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            m_StoreController = controller;
            // Both references are set together, which is what IsInitialized checks.
            m_StoreExtensionProvider = extensions;
        }


        /// <summary>
        /// The references stay null, so the next Purchaser Start tries initializing again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Product ids are matched exactly and case-sensitively; each branch grants its reward
        /// before the purchase is reported complete.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

            if (string.Equals(args.purchasedProduct.definition.id, tear1Product, StringComparison.Ordinal))
            {
                GoldManager.increment(Settings.settings_tear1Star);
                Settings.instance.updateGoldText();
                Message.instance.Show (Lang.instance.getKey ("inapp_goldinstalled"), MessageType.Info);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, tear2Product, StringComparison.Ordinal))
            {
                GoldManager.increment(Settings.settings_tear2Star);
                Settings.instance.updateGoldText();
                Message.instance.Show (Lang.instance.getKey ("inapp_goldinstalled"), MessageType.Info);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, tear3Product, StringComparison.Ordinal))
            {
                GoldManager.increment(Settings.settings_tear3Star);
                Settings.instance.updateGoldText();
                Message.instance.Show (Lang.instance.getKey ("inapp_goldinstalled"), MessageType.Info);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, noAdsProduct, StringComparison.Ordinal))
            {
                PlayerPrefs.SetInt("Game.noAds", 1);
                Message.instance.Show (Lang.instance.getKey ("inapp_noadsinstalled"), MessageType.Info);
            }
            else
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Complete is returned for every product, including unrecognized ones, so the store
            // finishes the transaction and does not deliver it again; the consumables can then be
            // bought again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Logs the store-specific id, not the generic id used by the other logs.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
}
