/*
 * Runs in-app purchases through Google Play billing (IABAndroid) or Amazon IAP, chosen by
 * MasterObject.build.amazonIAP, and tracks progress in a state field. Start waits for MasterObject
 * initialization, loads the dialog strings, subscribes to store events and starts either billing
 * init or an Amazon item data request. The replies set the static billing-support flags.
 * PurchaseItem checks the state and billing support, enters PurchasingItem, sends the store
 * request and opens a status dialog that Update animates with dots. Store callbacks then lead to
 * success, failure or cancel handling, whose dialog buttons bring the state back to Idle and raise
 * the static events. In the editor a purchase succeeds at once, without the store.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between steps of the animated dots on the status dialog.
    /// </summary>
    private const float statusUpdateTime = .8f;

    private static bool debug = true;
    /// <summary>
    /// Moves from Idle to PurchasingItem, then to Success, Failure or Canceled. It returns to Idle
    /// only through BackToIdleCallback, when a result dialog's button is pressed.
    /// </summary>
    internal PurchaseState state;
    /// <summary>
    /// The entry being bought. Success, retry and restore all grant or re-request this field, not
    /// the product id the store reports.
    /// </summary>
    internal RealCurrencyPurchaseEntry item;

    /// <summary>
    /// Cycles 0 to 3 and sets how many dots follow the status text.
    /// </summary>
    private int statusUpdateStep;
    private float timer;

    /// <summary>
    /// Id of the one dialog this class will close; -1 means it owns none.
    /// </summary>
    private int activeDialogId = -1;

    /// <summary>
    /// purchaseDone fires on every return to Idle, including after a cancel or failure.
    /// purchaseSuceeded fires when the success dialog opens, before the player dismisses it.
    /// </summary>
    public static event Action purchaseDone;
    public static event Action purchaseSuceeded;
    public static event Action purchaseFailed;
    public static event Action purchaseCanceled;

    internal bool restoreMode;
    /// <summary>
    /// Loaded in Start once MasterObject is initialized. All dialog texts in this class come from
    /// it.
    /// </summary>
    internal PurchaseStringData purchasestringdata;
    
    internal static PurchaseManager instance
    {
        get
        {
            return Singleton<PurchaseManager>.instance;
        }
    }

    private System.Collections.IEnumerator Start()
    {
        // The state is set before waiting, so it is Idle while initialization is pending.
        this.state = PurchaseState.Idle;
        while (!MasterObject.initialized)
        {
            yield return 0;
        }
        this.purchasestringdata = (PurchaseStringData)JsonManager.GetJsonData(typeof(PurchaseStringData));
        if (!MasterObject.build.amazonIAP)
        {
            IABAndroidManager.purchaseSucceededEvent += PurchaseSuccessfulAndroid;
            IABAndroidManager.purchaseFailedEvent += PurchaseFailedAndroid;
            IABAndroidManager.purchaseCancelledEvent += PurchaseCanceledAndroid;
            IABAndroidManager.purchaseRefundedEvent += PurchaseRefundedAndroid;
            IABAndroidManager.transactionsRestoredEvent += TransactionsRestored;
            IABAndroidManager.transactionRestoreFailedEvent += TransactionRestoreFailed;
            IABAndroidManager.purchaseSignatureVerifiedEvent += PurchaseSignatureVerifiedEventAndroid;
            IABAndroidManager.billingSupportedEvent += BillingSupportedEvent;
            

            // Whether billing is available arrives later through billingSupportedEvent.
            IABAndroid.init(MasterObject.build.AndroidPublicKey);
        }
        else
        {
            AmazonIAPManager.itemDataRequestFailedEvent += AmazonItemDataRequestFailedEvent;
            AmazonIAPManager.itemDataRequestFinishedEvent += AmazonItemDataRequestFinishedEvent;
            AmazonIAPManager.purchaseFailedEvent += PurchaseFailed;
            AmazonIAPManager.purchaseSuccessfulEvent += this.purchaseSuccessfulAmazon;
            List<string> productIds = new List<string>();
            // Only entries with a non-empty ProductIdentifier are requested. The reply is used
            // only to set the billing-support flags.
            foreach (ManagedEntry e in JsonManager.ManagedEntriesDictionary[typeof(RealCurrencyPurchaseEntry)].Values)
            {
                RealCurrencyPurchaseEntry rcpe = (RealCurrencyPurchaseEntry)e;
                if (!string.IsNullOrEmpty(rcpe.ProductIdentifier))
                {
                    productIds.Add(rcpe.ProductIdentifier);
                }
            }
            AmazonIAP.initiateItemDataRequest(productIds.ToArray());
        }
    }

    /// <summary>
    /// lastState exists only so that each state change is logged once.
    /// </summary>
    private PurchaseState lastState;

    public void Update()
    {
        if (lastState != state)
        {
            GeneratedPlugin.DebugLog("Purchase Transition: " + lastState + " => " + state);
            lastState = state;
        }

        if (state == PurchaseState.GettingProductInfo || state == PurchaseState.PurchasingItem)
        {
            timer -= Time.deltaTime;
            if (timer <= 0.0f)
            {
                // The step goes 1, 2, 3, 0, and so on. The first tick, 0.8 s after a purchase
                // starts, shows the text plus ". ", and the fourth tick shows no dots.
                statusUpdateStep++;
                if (statusUpdateStep > 3)
                {
                    statusUpdateStep = 0;
                }

                string step = string.Empty;
                for (int i = 0; i < statusUpdateStep; i++)
                {
                    step += ". ";
                }

                if (state == PurchaseState.PurchasingItem)
                {
					DialogManager.instance.UpdateDialogData(activeDialogId, "message", Util.GetLocalizedString(this.purchasestringdata.purchasingItemText) + step);
				}
                else
                {
					DialogManager.instance.UpdateDialogData(activeDialogId, "message", Util.GetLocalizedString(this.purchasestringdata.gettingInfoText) + step);
				}

                timer = statusUpdateTime;
            }
        }

        // Because these flags are static and reportedBillingFailure is never cleared here, the
        // billing warning appears at most once per run.
        if (checkedBillingSupport && !succeededBillingSupport && !reportedBillingFailure)
        {
            DialogManager.instance.DoOneButtonDialog(Util.GetLocalizedString(this.purchasestringdata.pleaseEnableBilling), Util.GetLocalizedString(this.purchasestringdata.purchasingNotAvailable));
            reportedBillingFailure = true;
        }
    }

    /// <summary>
    /// Clears the id after closing, so a second call does nothing.
    /// </summary>
    private void CloseDialog()
    {
        if (activeDialogId != -1)
        {
            DialogManager.instance.CloseDialog(activeDialogId);
            activeDialogId = -1;
        }
    }

    /// <summary>
    /// Picks one of two configured receipt verifier URLs based on the build type. Returns null when
    /// the chosen setting is empty.
    /// </summary>
    private string verifyReceiptServer
    {
        get
        {
            if (GeneratedBuildData.instance.type == BuildMode.debug)
            {
                if (string.IsNullOrEmpty(MasterObject.build.ReceiptVerifierProd)) return null;
                return MasterObject.build.ReceiptVerifierProd;
            }
            else 
            {
                if (string.IsNullOrEmpty(MasterObject.build.ReceiptVerifierDev)) return null;
                return MasterObject.build.ReceiptVerifierDev;
            }
        }
    }

    private string CreatePayload()
    {
        // A fixed string, sent as the developer payload to IABAndroid.purchaseProduct.
        return "Awesome Payload String";
    }

    /// <summary>
    /// The static entry points do nothing when there is no singleton instance.
    /// </summary>
    public static void Purchase(int id)
    {
        if (instance != null)
        {
            instance.PurchaseItem(id);
        }
    }

    public static void Purchase(RealCurrencyPurchaseEntry entry)
    {
        if (instance != null)
        {
            instance.PurchaseItem(entry);
        }
    }

    /// <summary>
    /// Uses the first entry whose id matches. If none matches, it only logs a warning.
    /// </summary>
    private void PurchaseItem(int id)
    {
        RealCurrencyPurchaseData purchaseData = (RealCurrencyPurchaseData)JsonManager.GetJsonData(typeof(RealCurrencyPurchaseData));

        if (purchaseData == null)
        {
            GeneratedPlugin.DebugLogError("unable to get RealCurrencyPurchaseData");
            return;
        }

        for (int i = 0; i < purchaseData.entries.Length; i++)
        {
            if (purchaseData.entries[i].id == id)
            {
                PurchaseItem(purchaseData.entries[i]);
                return;
            }
        }

        GeneratedPlugin.DebugLogWarning("Failed to find item to purchase with id " + id);
    }

    private void PurchaseItem(RealCurrencyPurchaseEntry entry)
    {
        if (entry == null)
        {
            GeneratedPlugin.DebugLogError("PurchaseManager: Attempt to purchase item with null entry.");
            return;
        }

        item = entry;

        // The editor path skips the state check and the billing check. Every call grants the item
        // at once through PurchaseSuccessful.
        if (Application.isEditor)
        {
            state = PurchaseState.PurchasingItem;
            PurchaseSuccessful(item.ProductIdentifier);
        }
        else
        {
            if (debug)
            {
                GeneratedPlugin.DebugLog("PurchaseItem(): " + item.ProductIdentifier);
            }

            // Blocks a new purchase while one is in progress, or while a success or cancel dialog
            // is still open. Failure is allowed so that RetryPurchaseCallback can send the request
            // again.
            if (state != PurchaseState.Idle && state != PurchaseState.Failure)
            {
                GeneratedPlugin.DebugLogWarning("Unable to purchase item with Product Identifier: " + item.ProductIdentifier + " since we are already trying to purchase an item!");
                return;
            }

            if (succeededBillingSupport)
            {
                this.timer = statusUpdateTime;
                this.statusUpdateStep = 0;
                string msg = string.Empty;
                 

                // The state is set before the store request because PurchaseFailed and
                // PurchaseCanceled act only while the state is PurchasingItem.
                state = PurchaseState.PurchasingItem;
                if (MasterObject.build.amazonIAP)
                {
                    AmazonIAP.initiatePurchaseRequest(item.ProductIdentifier);
                }
                else
                {
                    IABAndroid.purchaseProduct(item.ProductIdentifier, CreatePayload());
                }

                msg = Util.GetLocalizedString(this.purchasestringdata.purchasingItemText);

                // The status dialog is opened after the request. Its id lets CloseDialog or a
                // result handler replace it later.
                activeDialogId = DialogManager.instance.DoStatusDialog(msg);
            }
            else
            {
                CloseDialog();
                // This text is not localized, unlike the other dialogs here.
                activeDialogId = DialogManager.instance.DoOneButtonDialog("Please make sure that you are signed into the store and that in-app-purchases are enabled.", "Purchases Unavailable");
            }
        }
    }

    public static bool CanPurchase()
    {
        return true;
    }

    #region Event Handlers

    private void purchaseSuccessfulAmazon(AmazonReceipt receipt)
    {
        GeneratedPlugin.DebugLog("purchaseSuccessfulEvent: " + receipt);
        PurchaseSuccessful(receipt.sku);
    }

    private void PurchaseSuccessfulAndroid(string productId, string developerPayload)
    {
        PurchaseSuccessful(productId);
    }

    /// <summary>
    /// Posts {"receipt-data": payload} as ASCII JSON to url. status stays 200 unless the request
    /// has an error and the STATUS header contains 403 or 500.
    /// </summary>
    IEnumerator VerifyReceiptRequest(string url, string productId, string developerPayload)
    {
        Hashtable json = new Hashtable();
        json["receipt-data"] = developerPayload;

        ASCIIEncoding encoding = new ASCIIEncoding();
        byte[] postData = encoding.GetBytes(MiniJSON.jsonEncode(json));

        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");

        WWW request = new WWW(url, postData, headers);

        yield return request;

        int status = 200;
        if (request.error != null)
        {
            if (request.responseHeaders.ContainsKey("STATUS"))
            {
                if (request.responseHeaders["STATUS"].Contains("403"))
                {
                    status = 403;
                }
                else if (request.responseHeaders["STATUS"].Contains("500"))
                {
                    status = 500;
                }
            }
        }
    }

    /// <summary>
    /// Grants from the item field, not from productIdentifier. Order: close the status dialog, set
    /// Success, grant items and then currency, send analytics, save, show the result dialog. The
    /// state stays Success until that dialog's button calls BackToIdleCallback.
    /// </summary>
    private void PurchaseSuccessful(string productIdentifier)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("purchased product: " + productIdentifier);
        }

        CloseDialog();
        AnalyticsManager.IncrementKey("RealCurrenyPurchase");
        state = PurchaseState.Success;

        if (InventoryManager.instance != null)
        {
            GeneratedPlugin.DebugLog("InventoryManager.instance != null, item is " + item.id);
            if (item.items != null)
            {
                GeneratedPlugin.DebugLog("item.items != null 1");
                InventoryManager.instance.AttemptPurchase(0, 0, item.items);
                GeneratedPlugin.DebugLog("item.items != null 2");
            }
            InventoryManager.instance.baseCurrency += item.baseCurrencyAmount;
            InventoryManager.instance.premiumCurrency += item.premiumCurrencyAmount;
        }
        string displayName = item.displayName;
        AnalyticsManager.SessionStart();
        AnalyticsManager.GlobalEvent("IAP", displayName);
        AnalyticsManager.SessionEvent("IAP", displayName);
        AnalyticsManager.ReportSession();
        
        GeneratedPlugin.DebugLog("before SaveDataInterface.Save()");
        // The save comes after the grants and before the dialog, so the new inventory is saved
        // before the player sees the result.
        SaveDataInterface.Save();

        GeneratedPlugin.DebugLog("before dialog");
        DialogManager.instance.DoOneButtonDialog(Util.GetLocalizedString(this.purchasestringdata.successfulPurchase) + " " + Util.GetLocalizedString(item.headingEntry) + "!", Util.GetLocalizedString(this.purchasestringdata.itemPurchased), BackToIdleCallback);
        GeneratedPlugin.DebugLog("before purchaseSuceeded != null");
        if (purchaseSuceeded != null)
        {
            GeneratedPlugin.DebugLog("purchaseSuceeded != null");
            purchaseSuceeded();
        }
    }

    /// <summary>
    /// Grants the item field's items and currency and saves. Unlike PurchaseSuccessful, it leaves
    /// the state alone, shows no dialog and raises no event.
    /// </summary>
    internal void RestorePurchase(string productIdentifier)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("purchased product: " + productIdentifier);
        }

        GeneratedPlugin.DebugLog("1");
        if (InventoryManager.instance != null)
        {
            GeneratedPlugin.DebugLog("InventoryManager.instance != null");
            if (item.items != null)
            {
                GeneratedPlugin.DebugLog("1a");
                InventoryManager.instance.AttemptPurchase(0, 0, item.items);
                GeneratedPlugin.DebugLog("1b");
            }
            InventoryManager.instance.baseCurrency += item.baseCurrencyAmount;
            InventoryManager.instance.premiumCurrency += item.premiumCurrencyAmount;
        }

        GeneratedPlugin.DebugLog("2");
        SaveDataInterface.Save();
        GeneratedPlugin.DebugLog("3");
    }

    public void RestorePurchases()
    {
    }

    /// <summary>
    /// Returns to Idle, which raises purchaseDone, and then raises purchaseCanceled.
    /// </summary>
    private void CanceledCallback(MUIElement element)
    {
        BackToIdleCallback(element);

        if (purchaseCanceled != null)
        {
            purchaseCanceled();
        }
    }

    private void BackToIdleCallback(MUIElement element)
    {
        state = PurchaseState.Idle;
        if (purchaseDone != null)
        {
            purchaseDone();
        }
    }

    private void FailedCallback(MUIElement element)
    {
        BackToIdleCallback(element);
        if (purchaseFailed != null)
        {
            purchaseFailed();
        }
    }

    /// <summary>
    /// The failure dialog is the one being answered, so its id is dropped before PurchaseItem runs
    /// again with the same item. The Failure state lets that call through.
    /// </summary>
    private void RetryPurchaseCallback(MUIElement element)
    {
        activeDialogId = -1;
        PurchaseItem(item);
    }

    private void PurchaseFailedAndroid(string productId, string developerPayload)
    {
        PurchaseFailed(productId);
    }

    /// <summary>
    /// Also receives Amazon failures directly. Android failures pass the product id in as the error
    /// text. Outside PurchasingItem the call is ignored, so a second failure report opens no second
    /// dialog.
    /// </summary>
    private void PurchaseFailed(string error)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("purchase failed with error: " + error);
        }

        if (state == PurchaseState.PurchasingItem)
        {
            state = PurchaseState.Failure;
            int id = DialogManager.instance.DoTwoButtonDialog(Util.GetLocalizedString(this.purchasestringdata.failedToPurchaseMessage), Util.GetLocalizedString(this.purchasestringdata.failedToPurchaseTitle), RetryPurchaseCallback, Util.GetLocalizedString("<size=35>Retry</size>"), FailedCallback, Util.GetLocalizedString("<size=35>Cancel</size>"));
            // The new dialog is opened first and CloseDialog runs afterwards, so the status dialog
            // is the one closed. Only then is the new id stored.
            CloseDialog();
            activeDialogId = id;
            Analytics.Event("CashPurchase:FailedToPurchaseItem", error);
        }
    }

    private void PurchaseCanceledAndroid(string productId, string developerPayload)
    {
        PurchaseCanceled(productId);
    }

    private void PurchaseCanceled(string error)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("purchase canceled with error: " + error);
        }

        if (state == PurchaseState.PurchasingItem)
        {
            state = PurchaseState.Canceled;
            Analytics.Event("CashPurchase:Canceled", error);
            int id = DialogManager.instance.DoOneButtonDialog(Util.GetLocalizedString(this.purchasestringdata.purchaseCancelledMessage), Util.GetLocalizedString(this.purchasestringdata.purchaseCancelledTitle), CanceledCallback);
            // Same order as in PurchaseFailed: the status dialog is closed before the cancel
            // dialog's id takes its place.
            CloseDialog();
            activeDialogId = id;
        }
    }

    public void PurchaseRefundedAndroid(string productId, string developerPayload)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("purchaseRefunded: " + productId);
        }
    }

    public void TransactionsRestored()
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("transactionsRestored: ");
        }
    }

    public void TransactionRestoreFailed(string error)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("transactionsRestored: " + error);
        }
    }

    private void restoreTransactionsFailed(string error)
    {
        GeneratedPlugin.DebugLog("restoreTransactionsFailed: " + error);
    }

    private void restoreTransactionsFinished()
    {
        GeneratedPlugin.DebugLog("restoreTransactionsFinished");
    }

    private void PurchaseSignatureVerifiedEventAndroid(Hashtable payload)
    {
        // Reads both values only to log them. Nothing here acts on the signature.
        string signedData = payload["signedData"].ToString();
        string signature = payload["signature"].ToString();

        if (debug)
        {
            GeneratedPlugin.DebugLog("purchaseSignatureVerifiedEvent. signedData: " + signedData + ", signature: " + signature);
        }
    }

    /// <summary>
    /// checkedBillingSupport becomes true once either store replies, and succeededBillingSupport
    /// holds the answer. PurchaseItem and Update read these flags.
    /// </summary>
    public static bool succeededBillingSupport = false;
    public static bool checkedBillingSupport = false;
    public static bool reportedBillingFailure = false;
    public void BillingSupportedEvent(bool isSupported)
    {
        if (debug)
        {
            GeneratedPlugin.DebugLog("billingSupportedEvent: " + isSupported);
        }
        checkedBillingSupport = true;
        succeededBillingSupport = isSupported;
    }

    /// <summary>
    /// Any finished Amazon item request counts as billing support, even if some SKUs are
    /// unavailable.
    /// </summary>
    private void AmazonItemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        checkedBillingSupport = true;
        succeededBillingSupport = true;
    }

    private void AmazonItemDataRequestFailedEvent()
    {
        checkedBillingSupport = true;
        succeededBillingSupport = false;
    }

    #endregion Event Handlers
}
