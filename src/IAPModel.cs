/*
 * Sells diamond packs through Unity IAP and checks each purchase with the game server before
 * crediting it. When the game finishes loading, it registers every IAPItem as a consumable
 * product. The store's OnInitialized callback then wraps each product in an IAPProduct and raises
 * IAPInitializedDelegate, which marks the model ready and retries any saved receipt. A purchase
 * goes from PurchaseIAP to the store and back through ProcessPurchase, and its receipt is saved as
 * a backup before ServerAPI is called; VerifyReceiptHander clears that backup on a successful
 * reply and credits diamonds from the server's running total. Purchase count, USD spending, payer
 * status and the backup receipt persist through the local save dictionary and a nested server
 * copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPModel : Singleton<IAPModel>, IStoreListener, ISavableSystem, IServerSave
{
    // Unity IAP objects 
    private static IStoreController m_StoreController;

    // The store-specific Purchasing subsystems.
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Raised after IAPProductInitializedHandler has set Initialized and tried the backup receipt,
    /// so listeners can rely on both.
    /// </summary>
    public Action iAPLoadedDelegate;
    /// <summary>
    /// Raised by OnInitialized once allIAPProducts is rebuilt; Awake subscribes
    /// IAPProductInitializedHandler, and panel slots subscribe to refresh their prices.
    /// </summary>
    public Action IAPInitializedDelegate;

    /// <summary>
    /// Set when a failed server reply triggers a backup retry and cleared 15 seconds later by
    /// SetAbleToCheckBackUpIAPAgainSoon, so failures inside that window start no further retries.
    /// </summary>
    private bool backUpIAPChecked;

    /// <summary>
    /// Indexed by the IAPItem value cast to int; filled in InitIAPOnGameLoad and
    /// InitializePurchasing.
    /// </summary>
    private string[] allIAPProductIdentifiers = new string[IAPProductCount];

    /// <summary>
    /// Filled only in OnInitialized, so until the store initializes it is empty: prices fall back
    /// to USD defaults and PurchaseIAP starts no purchase.
    /// </summary>
    private Dictionary<IAPItem, IAPProduct> allIAPProducts = new Dictionary<IAPItem, IAPProduct>(GHComparers.IAPItemComparer);

    /// <summary>
    /// A non-empty identifier marks a receipt sent for verification but not yet cleared by a
    /// successful server reply; PurchaseIAP retries it instead of buying again.
    /// </summary>
    private string backupIAPIdentifier = string.Empty;
    private string backupIAPReceipt = string.Empty;

    /// <summary>
    /// Set by PurchaseIAP and passed to analytics when the server confirms a purchase; it is saved,
    /// so a confirmation after a restart still reports it.
    /// </summary>
    private PurchaseType lastIAPConvertType = PurchaseType.Unknown;
    private string lastConvertNote = string.Empty;

    #region Properties

    public static int IAPProductCount
    {
        get
        {
            // The loops below cast 0 up to this count minus one to IAPItem, so they cover every
            // item only when its values run from zero without gaps.
            return Enum.GetNames(typeof(IAPItem)).Length;
        }
    }

    public bool Initialized
    {
        get;
        private set;
    }

    public int iapPurchaseCount
    {
        get;
        private set;
    }

    public float iapSpendingInUSD
    {
        get;
        private set;
    }

    public PayerStatus payerStatus
    {
        get;
        private set;
    }

    #endregion

    #region Delegate Callbacks

    private void Awake()
    {
        Initialized = false;
        // Cheap is the starting tier; SetPayerStatus and RecheckWhaleStatus only raise it.
        payerStatus = PayerStatus.Cheap;

        // Needs GameController's singleton to exist already, as AddDelegates subscribes to its
        // GameLoadedDelegate.
        AddDelegates();
    }

    #endregion

    private void OnDestroy()
    {
        RemoveDelegates();
    }

    // Since we don't want to initialize store when game starts as it is too early to verify backup IAP receipt.
    private void InitIAPOnGameLoad()
    {
        for (int i = 0; i < IAPProductCount; i++)
        {
            allIAPProductIdentifiers[i] = GetIAPIdentifier((IAPItem)i);
        }

        // The store is set up only if no controller exists yet, so a second load event does not
        // initialize it twice.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        // Can promote to Whale from the server diamond total even with no purchase in this
        // session.
        RecheckWhaleStatus();
    }

    #region Save/Load

    public void SaveToSaveDict(SaveDict<ISavableSystem> saveDict)
    {
        // Keys here must match those read in LoadFromSaveDict; a key renamed on one side only
        // makes loading fall back to its default.
        saveDict.Add("iapPurchaseCount", iapPurchaseCount);
        saveDict.Add("iapSpendingInUSD", iapSpendingInUSD);

        saveDict.Add("backupIAPIdentifier", backupIAPIdentifier);
        saveDict.Add("backupIAPReceipt", backupIAPReceipt);

        saveDict.Add("lastIAPConvertType", lastIAPConvertType);
        saveDict.Add("lastConvertNote", lastConvertNote);

        saveDict.Add("payerStatus", payerStatus);
    }

    public void LoadFromSaveDict(SaveDict<ISavableSystem> saveDict)
    {
        // Missing keys load as defaults: zero counts, an empty backup receipt (nothing pending)
        // and Cheap status.
        iapPurchaseCount = saveDict.GetValueOrDefault<int>("iapPurchaseCount", 0);
        iapSpendingInUSD = saveDict.GetValueOrDefault<float>("iapSpendingInUSD", 0.0f);

        backupIAPIdentifier = saveDict.GetValueOrDefault<string>("backupIAPIdentifier", string.Empty);
        backupIAPReceipt = saveDict.GetValueOrDefault<string>("backupIAPReceipt", string.Empty);

        lastIAPConvertType = saveDict.GetValueOrDefault<PurchaseType>("lastIAPConvertType", PurchaseType.Unknown);
        lastConvertNote = saveDict.GetValueOrDefault<string>("lastConvertNote", string.Empty);

        payerStatus = saveDict.GetValueOrDefault<PayerStatus>("payerStatus", PayerStatus.Cheap);
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        // The whole local save set is nested under iapSaveDict, and payerStatus is written at the
        // top level as well.
        SaveDict<ISavableSystem> iapSaveDict = new SaveDict<ISavableSystem>();
        SaveToSaveDict(iapSaveDict);
        saveDict["iapSaveDict"] = iapSaveDict;

        saveDict["payerStatus"] = payerStatus;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        try
        {
            if (saveDict.ContainsKey("iapSaveDict"))
            {
                // The cast throws if the nested value is not a Dictionary<string, object>; the
                // catch below only logs the stack trace, and any fields already set keep their new
                // values.
                SaveDict<ISavableSystem> iapSaveDict = new SaveDict<ISavableSystem>((Dictionary<string, object>)saveDict["iapSaveDict"]);

                LoadFromSaveDict(iapSaveDict);
            }

            // Read after the nested load, so the top-level value overrides the nested payerStatus.
            payerStatus = GHTool.GetValueOrDefault<PayerStatus>("payerStatus", saveDict, PayerStatus.Cheap);
        }
        catch (Exception ex)
        {
            GHDebug.LogError(ex.StackTrace);
        }
    }

    public void SyncToServer(Dictionary<string, object> data)
    {
    }

    #endregion

    public static bool IsSpecialIAPItem(IAPItem iapItem)
    {
        // Special items have their own default prices and reward slots and leave payer status
        // unchanged in SetPayerStatus.
        return iapItem == IAPItem.special1 || iapItem == IAPItem.special2;
    }

    #region IStore Implementations

    public void InitializePurchasing()
    {
        // Returns early once the store is set up, so repeated calls do not register the products
        // again.
        if (IsInitialized())
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < IAPProductCount; i++)
        {
            allIAPProductIdentifiers[i] = GetIAPIdentifier((IAPItem)i);

            // Every product is registered as Consumable, so the same pack can be bought again
            // after each purchase completes.
            builder.AddProduct(allIAPProductIdentifiers[i], ProductType.Consumable);
        }

        // Asynchronous: the store answers through OnInitialized or OnInitializeFailed on this
        // object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private void BuyProduct(IAPProduct iAPProduct)
    {
        if (IsInitialized())
        {
            Product product = iAPProduct.unityIAPProduct;
            // A missing or unavailable product is ignored without a log.
            if (product != null && product.availableToPurchase)
            {
                GHDebug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
            }
        }
        // Otherwise ...
        else
        {
            GHDebug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            GHDebug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            GHDebug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                GHDebug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            GHDebug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        GHDebug.Log("GH: IAP OnInitialized: PASS");

        // Stored statically, after which IsInitialized returns true and BuyProduct and
        // RestorePurchases can proceed.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Rebuilt from scratch on each initialization, so entries from an earlier initialization
        // do not survive.
        allIAPProducts = new Dictionary<IAPItem, IAPProduct>(GHComparers.IAPItemComparer);

        Product[] products = controller.products.all;

        for (int i = 0; i < products.Length; i++)
        {
            IAPProduct iapProduct = new IAPProduct(products[i]);
            // The IAPProduct constructor maps each store-specific id back to an IAPItem;
            // Dictionary.Add throws if two products map to the same item.
            allIAPProducts.Add(iapProduct.iapItem, iapProduct);
        }

        if (IAPInitializedDelegate != null)
        {
            IAPInitializedDelegate();
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logged; the controller stays null, so purchases log a failure until an
        // initialization succeeds.
        GHDebug.Log("GH: IAP OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Saves the receipt as the backup and writes the save before contacting the server, so a lost
    /// reply can be retried from VerifyBackupIAP. The sender object carries the identifier and
    /// receipt back to VerifyReceiptHander, with an empty signature.
    /// </summary>
    private void VerifyIAPReceipt(string productID, string receipt, string userId = "")
    {
        GHDebug.Log("validating " + productID + ", receipt:" + receipt);

        SaveBackupIAP(productID, receipt);
        Singleton<SaveModel>.instance.Save(true);

        // Amazon builds use the Amazon endpoint; every other build goes through the Android
        // endpoint.
        if (GameModel.isAmazonAppStore)
        {
            ServerAPI.VerifyReceiptAmazon(
                receipt,
                productID,
                userId,
                receipt,
                VerifyReceiptHander,
                CreateIAPSenderObject(productID,
                    receipt,
                    string.Empty));
        }
        else
        {
            ServerAPI.VerifyReceiptAndroid(
                receipt,
                productID,
                userId,
                receipt,
                VerifyReceiptHander,
                CreateIAPSenderObject(productID,
                    receipt,
                    string.Empty));
        }
    }

    private bool VerifyIAPReceipt(PurchaseEventArgs args)
    {
        // The store-specific id is sent, and VerifyReceiptHander later maps it back to an IAPItem.
        string productID = args.purchasedProduct.definition.storeSpecificId;
        string userId = string.Empty;
        // Unity IAP wraps the store receipt in JSON with a Payload field; the as cast gives null
        // when the text is not a JSON object.
        Dictionary<string, object> receiptWrapper = Json.Deserialize(args.purchasedProduct.receipt) as Dictionary<string, object>;

        GHDebug.Log("[0]:" + Json.Serialize(receiptWrapper));

        // A receipt that fails to parse or has no Payload is not verified, and false leaves the
        // purchase pending with the store.
        if (receiptWrapper != null)
        {
            GHDebug.Log("[1]: Got Dict");

            if (receiptWrapper.ContainsKey("Payload"))
            {
                string receipt = receiptWrapper["Payload"].ToString();

                // A non-Amazon payload is JSON whose json field holds the purchase data, and that
                // field becomes the receipt; without it the raw payload is sent.
                if (!GameModel.isAmazonAppStore)
                {
                    Dictionary<string, object> payload = Json.Deserialize(receipt) as Dictionary<string, object>;

                    if (payload != null && payload.ContainsKey("json"))
                    {
                        receipt = payload["json"].ToString();
                    }
                }
                else
                {
                    // An Amazon payload must have both receiptId and userId to be unpacked;
                    // otherwise the raw payload is sent with an empty userId.
                    Dictionary<string, object> payload = Json.Deserialize(receipt) as Dictionary<string, object>;

                    if (payload != null && payload.ContainsKey("receiptId") && payload.ContainsKey("userId"))
                    {
                        receipt = payload["receiptId"].ToString();
                        userId = payload["userId"].ToString();
                    }
                }

                GHDebug.Log("[2]:" + receipt);
                GHDebug.Log("[3]:" + userId);

                VerifyIAPReceipt(productID, receipt, userId);
                // True as soon as the request is sent, whatever the server later answers.
                return true;
            }
        }
        return false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A purchase sent for verification is acknowledged at once, before the server replies, and
        // the saved backup receipt is what covers a failed reply.
        return VerifyIAPReceipt(args) ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        GHDebug.Log(string.Format("GH: IAP OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    #endregion

    #region Helpers

    private void AddDelegates()
    {
        // InitIAPOnGameLoad delays store setup until the game has loaded;
        // IAPProductInitializedHandler runs on every store initialization.
        Singleton<GameController>.instance.GameLoadedDelegate += InitIAPOnGameLoad;
        IAPInitializedDelegate += IAPProductInitializedHandler;
    }

    private void RemoveDelegates()
    {
        // Mirrors AddDelegates so the GameController singleton stops calling a destroyed model.
        Singleton<GameController>.instance.GameLoadedDelegate -= InitIAPOnGameLoad;
        IAPInitializedDelegate -= IAPProductInitializedHandler;
    }

    #endregion

    public bool IsPlayerCheap()
    {
        return payerStatus == PayerStatus.Cheap;
    }

    public static string GetGooglePubKey()
    {
        return "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    }

    private void IAPProductInitializedHandler()
    {
        // Initialized is set only here, after the product map exists; VerifyBackupIAP then retries
        // a receipt left from an earlier session.
        Initialized = true;

        VerifyBackupIAP();

        if (iAPLoadedDelegate != null)
        {
            iAPLoadedDelegate();
        }
    }

    public void PurchaseIAP(IAPItem iIAPItem, PurchaseType _purchaseType, string _itemName)
    {
        GHDebug.Log("GH: Purchasing:" + GetIAPIdentifier(iIAPItem));

        // Recorded before the checks, so the next confirmed purchase, a retried backup included,
        // reports this context to analytics even if this call buys nothing.
        lastIAPConvertType = _purchaseType;
        lastConvertNote = _itemName;

        // Test mode skips the registration requirement.
        if (!Singleton<AccountModel>.instance.IsPlayerRegistered && !GameModel.isTestMode)
        {
            GHDebug.LogError("Can't purchase " + iIAPItem + " because player is not registered.");
            return;
        }

        // A pending backup receipt blocks new purchases: it is retried instead, and no new
        // purchase starts on this call.
        if (backupIAPIdentifier != null && backupIAPIdentifier.Length > 0)
        {
            GHDebug.Log("There's still backup receipt to verify. Verifying it instead of making new purchase...");

            VerifyBackupIAP();
        }
        else if (allIAPProducts != null && allIAPProducts.ContainsKey(iIAPItem))
        {
            // An item missing from the map, as before the store initializes, starts no purchase.
            BuyProduct(allIAPProducts[iIAPItem]);
        }

        // Reached after either branch and also when neither runs, but not after the registration
        // check returns early.
        ScreenBlocker.Add(4.0f, true);
    }

    public static string GetIAPIdentifier(IAPItem iIAPItem)
    {
        string identifier = string.Empty;

        // Example: with a bundle identifier of a.b, an item whose enum string is diamonds1 gives
        // a.b.diamonds1.
        identifier = GameModel.bundleIdentifier + "." + iIAPItem.GetEnumString();

        return identifier;
    }

    public static IAPItem GetIAPItemFromProductIdentifier(string iIdentifier)
    {
        string identifier = GameModel.bundleIdentifier;

        int identifierLength = identifier.Length;

        // Skips the bundle identifier and the dot after it without checking them: for
        // a.b.diamonds1 the prefix is 3 characters, so Substring(4) yields diamonds1. An id
        // shorter than the prefix plus the dot throws.
        string itemString = iIdentifier.Substring(identifierLength + 1);

        return GHTool.GetEnum<IAPItem>(itemString);
    }

    //Randomly return next pack amount to the given amount.
    public IAPItem GetValueDiamondPack(int needAmount)
    {
        // Random.value lies between 0 and 1, so diamonds5 is offered about half the time when the
        // need is below its amount; otherwise, or when the need reaches that amount, diamonds6.
        float random = UnityEngine.Random.value;

        if (random < 0.5 && needAmount < GetIAPAmount(IAPItem.diamonds5))
        {
            return IAPItem.diamonds5;
        }
        else
        {
            return IAPItem.diamonds6;
        }
    }

    //return cheapest pack that can satisfy the need.
    public IAPItem GetCheapDiamondPack(int needAmount)
    {
        // Returns the first pack whose amount is strictly above the need, assuming amounts grow
        // from diamonds1 to diamonds6. If diamonds1 gave 100, a need of 100 skips it; a need at or
        // above the diamonds5 amount gets diamonds6 even if that cannot cover it.
        if (needAmount < GetIAPAmount(IAPItem.diamonds1))
        {
            return IAPItem.diamonds1;
        }
        else if (needAmount < GetIAPAmount(IAPItem.diamonds2))
        {
            return IAPItem.diamonds2;
        }
        else if (needAmount < GetIAPAmount(IAPItem.diamonds3))
        {
            return IAPItem.diamonds3;
        }
        else if (needAmount < GetIAPAmount(IAPItem.diamonds4))
        {
            return IAPItem.diamonds4;
        }
        else if (needAmount < GetIAPAmount(IAPItem.diamonds5))
        {
            return IAPItem.diamonds5;
        }
        else
        {
            return IAPItem.diamonds6;
        }
    }

    // 100 Diamonds
    public static string GetDefaultIAPTitle(IAPItem iIAPItem)
    {
        return GetIAPAmount(iIAPItem) + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
    }

    public static string GetDefaultIAPDescription(IAPItem iIAPItem)
    {
        return GetBonusPercentString(iIAPItem);
    }

    public float GetIAPPrice(IAPItem iIAPItem)
    {
        float price = 0.0f;

        // A missing product or an unparsable price leaves 0, and any result of 0.02 or less falls
        // back to the USD default, so a zero store price never shows.
        if (allIAPProducts != null && allIAPProducts.ContainsKey(iIAPItem))
        {
            float.TryParse(allIAPProducts[iIAPItem].price, out price);
        }

        if (price <= 0.02f)
        {
            price = GetDefaultIAPPriceInUSD(iIAPItem);
        }

        return price;
    }
    /// <summary>
    /// return the price with currency symbol, eg. "$0.99"
    /// </summary>
    public string GetFormattedPrice(IAPItem iIAPItem)
    {
        // The fallback uses a dollar sign with the USD default, e.g. "$4.99" for diamonds2.
        if (Singleton<IAPModel>.instance == null || allIAPProducts == null || !allIAPProducts.ContainsKey(iIAPItem))
        {
            return "$" + GetDefaultIAPPriceInUSD(iIAPItem);
        }

        // Joins the symbol mapped from the store's currency code to the numeric price, so a EUR
        // price of 4.49 shows as €4.49.
        return allIAPProducts[iIAPItem].currencySymbol + GetIAPPrice(iIAPItem);
    }

    public static float GetDefaultIAPPriceInUSD(IAPItem iIAPItem)
    {
        // Fixed USD prices used for display fallbacks, the spending total and attribution
        // tracking; an unlisted item returns 0.
        float price = 0;

        switch (iIAPItem)
        {
            case IAPItem.diamonds1:
                price = 1.99f;
                break;
            case IAPItem.diamonds2:
                price = 4.99f;
                break;
            case IAPItem.diamonds3:
                price = 9.99f;
                break;
            case IAPItem.diamonds4:
                price = 24.99f;
                break;
            case IAPItem.diamonds5:
                price = 49.99f;
                break;
            case IAPItem.diamonds6:
                price = 99.99f;
                break;
            case IAPItem.special1:
                price = 4.99f;
                break;
            case IAPItem.special2:
                price = 19.99f;
                break;
          
        }

        return price;
    }

    public static int GetIAPAmount(IAPItem iIAPItem)
    {
        // Diamond counts come from server variables in enum order, index 0 for diamonds1 up to
        // index 7 for special2, so iapRewards needs at least eight entries; an unlisted item
        // returns 0.
        int amount = 0;

        if (iIAPItem == IAPItem.diamonds1)
        {
            amount = ServerVarsModel.iapRewards[0];
        }
        else if (iIAPItem == IAPItem.diamonds2)
        {
            amount = ServerVarsModel.iapRewards[1];
        }
        else if (iIAPItem == IAPItem.diamonds3)
        {
            amount = ServerVarsModel.iapRewards[2];
        }
        else if (iIAPItem == IAPItem.diamonds4)
        {
            amount = ServerVarsModel.iapRewards[3];
        }
        else if (iIAPItem == IAPItem.diamonds5)
        {
            amount = ServerVarsModel.iapRewards[4];
        }
        else if (iIAPItem == IAPItem.diamonds6)
        {
            amount = ServerVarsModel.iapRewards[5];
        }
        else if (iIAPItem == IAPItem.special1)
        {
            amount = ServerVarsModel.iapRewards[6];
        }
        else if (iIAPItem == IAPItem.special2)
        {
            amount = ServerVarsModel.iapRewards[7];
        }

        return amount;
    }

    public static string GetBonusPercentString(IAPItem iIAPItem)
    {
        // Bonus percentages as bare numbers for the PERCENT_MORE_DIAMONDS text; an empty result
        // makes the panel slot show only the ads line.
        string param = string.Empty;

        if (iIAPItem == IAPItem.diamonds1)
        {
            param = string.Empty;
        }
        else if (iIAPItem == IAPItem.diamonds2)
        {
            param = "11";
        }
        else if (iIAPItem == IAPItem.diamonds3)
        {
            param = "33";
        }
        else if (iIAPItem == IAPItem.diamonds4)
        {
            param = "38";
        }
        else if (iIAPItem == IAPItem.diamonds5)
        {
            param = "44";
        }
        else if (iIAPItem == IAPItem.diamonds6)
        {
            param = "56";
        }
        else if (iIAPItem == IAPItem.special1)
        {
            param = string.Empty;
        }
        else if (iIAPItem == IAPItem.special2)
        {
            param = string.Empty;
        }

        return param;
    }

    private void SaveBackupIAP(string iProductIdentifier, string iBase64EncodedTransactionReceipt)
    {
        // Overwrites any earlier backup, so only the latest receipt sent for verification is kept.
        backupIAPIdentifier = iProductIdentifier;
        backupIAPReceipt = iBase64EncodedTransactionReceipt;
    }

    private void ClearBackupIAP()
    {
        backupIAPIdentifier = string.Empty;
        backupIAPReceipt = string.Empty;
    }

    private void VerifyBackupIAP()
    {
        // Needs the account synced to the server and a pending identifier; otherwise nothing
        // happens and the backup stays saved.
        if (Singleton<AccountModel>.instance.IsSyncedToServer() && backupIAPIdentifier.Length > 0)
        {
            VerifyIAPReceipt(backupIAPIdentifier, backupIAPReceipt, string.Empty);
        }
    }

    // To make sure saving correctly after on transaction finish and acknowledging apple
    IEnumerator SaveSoon()
    {
        yield return new WaitForSeconds(0.5f);

        Singleton<SaveModel>.instance.Save(false);
    }

    private void VerifyReceiptHander(ServerResponse result)
    {
        GHDebug.Log("GH: VerifyReceiptHander: success:" + result.IsSuccess);

        if (GameModel.isTestMode)
        {
            Singleton<NotificationModel>.instance.ShowNotification("<sprite=\"textSprites\" index=23> iap success:" + result.IsSuccess, 5.0f);
        }

        if (result.IsSuccess)
        {
            // Any successful reply clears the backup, even when purchase_valid is false, so that
            // receipt is not retried.
            ClearBackupIAP();

            bool isValid = result.GetValueOrDefault<bool>("purchase_valid", false);

            if (isValid)
            {
                // The sender is the dictionary CreateIAPSenderObject built for this request.
                Dictionary<string, object> senderObject = (Dictionary<string, object>)result.Sender;

                string productIdentifier = GHTool.GetStringFromDict("identifier", senderObject);
                string receipt = GHTool.GetStringFromDict("receipt", senderObject);
                string signature = GHTool.GetStringFromDict("signature", senderObject);

                IAPItem iapItem = GetIAPItemFromProductIdentifier(productIdentifier);

                // The server reports a running total of diamonds it has granted, and only the
                // amount above the player's recorded total is credited. Example: a total of 1500
                // against a recorded 1000 adds 500, and a total not above the record adds nothing.
                int diamondReceivedFromServer = result.GetValueOrDefault<int>("diamond_received_server", 0);

                GHDebug.Log("GH: server diamonds:" + diamondReceivedFromServer);

                if (diamondReceivedFromServer > (int)Singleton<PlayerModel>.instance.diamondReceivedServer)
                {
                    string content = string.Format(LocalizationModel.GetLocalizedString("IAP_APPROVED_MSG"), GetIAPAmount(iapItem));
                    Singleton<NotificationModel>.instance.ShowNotification(content, 5.0f);

                    Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(diamondReceivedFromServer - (int)Singleton<PlayerModel>.instance.diamondReceivedServer, DiamondTransactionType.Server);

                    Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamondReceivedFromServer - (int)Singleton<PlayerModel>.instance.diamondReceivedServer, DiamondSourceType.IAP.GetEnumString(), iapItem.GetEnumString());
                }

                // Spending adds the fixed USD price, not the local store price; diamonds3 adds
                // 9.99.
                iapSpendingInUSD += GetDefaultIAPPriceInUSD(iapItem);

                SetPayerStatus(iapItem);

                Singleton<GHTime>.instance.IAPResetMaxDateTime();

                iapPurchaseCount++;
                Singleton<SaveModel>.instance.Save(true);

                Singleton<AnalyticsModel>.instance.LogIAP(iapItem, receipt, signature, lastIAPConvertType, lastConvertNote);
                Singleton<AdjustController>.instance.TrackIAP(GetDefaultIAPPriceInUSD(iapItem));
            }
        }
        else if (!backUpIAPChecked)
        {
            // A failed reply retries the saved backup receipt once, and another failure can retry
            // only after the 15-second wait ends.
            backUpIAPChecked = true;
            VerifyBackupIAP();
            StartCoroutine(SetAbleToCheckBackUpIAPAgainSoon());
        }
    }

    private void RecheckWhaleStatus()
    {
        // Promotes to Whale when the server-granted diamond total reaches one diamonds5 pack's
        // amount, even if it came from several smaller packs.
        if (payerStatus != PayerStatus.Whale && (int)Singleton<PlayerModel>.instance.diamondReceivedServer >= GetIAPAmount(IAPItem.diamonds5))
        {
            payerStatus = PayerStatus.Whale;
        }
    }

    private void SetPayerStatus(IAPItem iAPItem)
    {
        // Packs 1 to 4 lift Cheap to Payer but never lower Payer or Whale; packs 5 and 6 always
        // set Whale; special items change nothing.
        switch (iAPItem)
        {
            case IAPItem.diamonds1:
            case IAPItem.diamonds2:
            case IAPItem.diamonds3:
            case IAPItem.diamonds4:
                if (payerStatus == PayerStatus.Cheap)
                {
                    payerStatus = PayerStatus.Payer;
                }
                break;
            case IAPItem.diamonds5:
            case IAPItem.diamonds6:
                payerStatus = PayerStatus.Whale;
                break;
        }
    }

    private IEnumerator SetAbleToCheckBackUpIAPAgainSoon()
    {
        yield return new WaitForSeconds(15.0f);

        backUpIAPChecked = false;
    }

    private Dictionary<string, object> CreateIAPSenderObject(string iIdentifier, string iReceipt, string iSignature)
    {
        Dictionary<string, object> resultObjct = new Dictionary<string, object>();

        // These keys are read back by VerifyReceiptHander through GHTool.GetStringFromDict.
        resultObjct["identifier"] = iIdentifier;
        resultObjct["receipt"] = iReceipt;
        resultObjct["signature"] = iSignature;

        return resultObjct;
    }
}
