/*
 * Shows a confirmation popup for one shop item and runs its purchase, fading the popup in and out
 * through the UIPanel alpha. Show stores the item, flags and callbacks, then refreshes the labels.
 * Each buy button hides the popup, raises a spinner and calls StoreDAL. A soft-currency purchase
 * ends in OnSoftPurchaseCallback. A gears purchase goes through OnPurchaseCallback, then on
 * non-editor builds through BankDebit.getTransaction and continueTransaction, and then
 * TransactionDAL.HandleTransaction, whose result OnCompleteTransaction shows. The spinner and
 * openPopups fields stop a cancel while a request or an alert is still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StorePopupViewController : FENRIREX.ViewController
{
    /// <summary>
    /// Raised after a purchase succeeds, once its success alert has been created.
    /// </summary>
    public delegate void TransactionCompleteCallback();
    /// <summary>
    /// Raised from Hide and from a failed gears transaction. Because both buy handlers call Hide,
    /// it also runs when a purchase starts.
    /// </summary>
    public delegate void TransactionCancelledCallback();
    
    
    private UILabel titleLabel;
    private UILabel typeLabel;
    private UILabel softCostLabel;
    private UILabel gearsCostLabel;
    private UITexture itemIcon;
    /// <summary>
    /// The item, mode and callbacks below are replaced on every call to Show.
    /// </summary>
    private ShopItemInfoDTO shopItemInfo;
    private bool isRobotConfiguration;
    private TransactionCompleteCallback completeCallback;
    private TransactionCancelledCallback cancelledCallback;
    /// <summary>
    /// Holds alerts this popup opened that are not yet dismissed. OnAlertCallback removes them, and
    /// while any remain, cancel clicks are ignored.
    /// </summary>
    private List<FENRIREX.ViewController> openPopups = new List<FENRIREX.ViewController>();
    /// <summary>
    /// Non-null while a store request is in flight. Buy and cancel clicks are ignored until
    /// HideSpinner clears it.
    /// </summary>
    private SpinnerPopupViewController spinner;
    
    /// <summary>
    /// Carries the server's TransactionDTO from OnPurchaseCallback through the bank callbacks. It
    /// is set to null once it is handed to TransactionDAL.
    /// </summary>
    private TransactionDTO transactionResult;
    
    private void Start()
    {
        // If Show runs before Start, these labels are still null and UpdateLabels skips them. The
        // UpdateLabels call at the end of Start then fills them in.
        titleLabel = this.FindChildWithName<UILabel>("lbl_popup_store_title");
        typeLabel = this.FindChildWithName<UILabel>("lbl_popup_store_type");
        softCostLabel = this.FindChildWithName<UILabel>("lbl_price_cpu");
        gearsCostLabel = this.FindChildWithName<UILabel>("lbl_price_gears");
        itemIcon = this.FindChildWithName<UITexture>("tex_item_icon");
        
        cancelElement = this.FindChildWithName<FENRIREX.InteractableElement>("btn_cancel");

        UpdateLabels();
    }

    /// <summary>
    /// Maps the two joined category keys to spaced display text, for example "NUTSANDBOLTS" becomes
    /// "NUTS AND BOLTS". Any other category is returned unchanged.
    /// </summary>
    private string GetCategoryName(string category)
    {
        // Translate some categories for display
        if (category == "CIRCUITBOARDS")
            return "CIRCUIT BOARD";
        else if (category == "NUTSANDBOLTS")
            return "NUTS AND BOLTS";
        
        return category;
    }

    /// <summary>
    /// Writes the item's name, display category, both prices and icon into whichever labels were
    /// found. A null item shows "NO ITEM" with dashes for the prices.
    /// </summary>
    private void UpdateLabels()
    {
        if (shopItemInfo != null)
        {
            if (titleLabel != null) titleLabel.text = shopItemInfo.Name;
            if (typeLabel != null) typeLabel.text = GetCategoryName(shopItemInfo.Category);
            if (softCostLabel != null) softCostLabel.text = shopItemInfo.SoftCost.ToString();
            if (gearsCostLabel != null) gearsCostLabel.text = shopItemInfo.PremiumCost.ToString();
            
            // The icon loads asynchronously, so the callback may run after the popup has been
            // reused for another item; the texture is then left to that item.
            if (shopItemInfo.IconAssetIdentifier != null && itemIcon != null) {
                // Captures the item requested now, so the callback can tell whether Show has since
                // switched the popup to another item.
                ShopItemInfoDTO iconItem = shopItemInfo;
                Singleton<AssetBundles>.Instance.LoadAsset(shopItemInfo.IconAssetIdentifier, "Icons/", true, delegate(UnityEngine.Object asset) {
                    UnityEngine.Texture texture = asset as UnityEngine.Texture;
                    
                    if (shopItemInfo == iconItem)
                        itemIcon.mainTexture = texture;
                });
            }
            else if (itemIcon != null)
                itemIcon.mainTexture = null;
            
            // The soft-currency buy button is shown only when SoftCost is above zero. The
            // null-item branch leaves the button as it was.
            GameObject softBuyButton = FindChildWithName("button_buy_cpu");
            if (softBuyButton != null)
                softBuyButton.gameObject.SetActive(shopItemInfo.SoftCost > 0);
        }
        else
        {
            if (titleLabel != null) titleLabel.text = "NO ITEM";
            if (typeLabel != null) typeLabel.text = string.Empty;
            if (softCostLabel != null) softCostLabel.text = "-";
            if (gearsCostLabel != null) gearsCostLabel.text = "-";
            if (itemIcon != null) itemIcon.mainTexture = null;
        }
    }

    public void SetBackgroundDimmingEnabled(bool enabled)
    {
        // Only a direct child named "Texture" is toggled. Without one, the call does nothing.
        var background = this.transform.FindChild("Texture");
        if (background == null)
            return;
        
        background.gameObject.SetActive(enabled);
    }
    
    public void Show(ShopItemInfoDTO shopItemInfo, bool isRobotConfiguration = false, TransactionCompleteCallback completeCallback = null, TransactionCancelledCallback cancelCallback = null)
    {
        this.shopItemInfo = shopItemInfo;
        this.isRobotConfiguration = isRobotConfiguration;
        this.completeCallback = completeCallback;
        this.cancelledCallback = cancelCallback;

        UpdateLabels();

        // Play a sound
        AudioController.Play("Popup");

        // Update the visiblity; a fade-out still running is stopped, else it would hide the popup
        // again.
        this.gameObject.SetActive(true);
        StopAllCoroutines();
        // Fades from fully transparent to opaque, starting from alpha 0 whatever the current alpha
        // is.
        StartCoroutine(FadeRoutine(0.0f, 1.0f));
    }

    /// <summary>
    /// Runs the cancel callback before fading out from the current alpha. The object is activated
    /// first because a coroutine cannot start on an inactive GameObject.
    /// </summary>
    public void Hide()
    {
        if (this.cancelledCallback != null)
            this.cancelledCallback();

        this.gameObject.SetActive(true);
        UIPanel panel = this.GetComponent<UIPanel>();
        StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
    }

    /// <summary>
    /// Eases alpha over 0.3 seconds with progress squared. For example, a fade-in 0.15 seconds
    /// along has progress 0.5, which becomes 0.25 and gives alpha 0.25. The last assignment lands
    /// exactly on the target, and a fade that ends at or below zero deactivates the popup.
    /// </summary>
    private IEnumerator FadeRoutine(float from, float to)
    {
        float fadeTime = 0.0f;
        float duration = 0.3f;
                
        UIPanel panel = this.GetComponent<UIPanel>();
        panel.alpha = from;
        
        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime;
            float progress = fadeTime / duration;
            
            progress *= progress; // Quadratic ease in
            
            panel.alpha = Mathf.Lerp(from, to, progress);
            // Waits one frame before the next step.
            yield return 0;
        }
        
        panel.alpha = to;
        
        if (to <= 0.0f)
        {
            this.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Cancel does nothing while an alert or the spinner is up, so the popup cannot close under an
    /// open request.
    /// </summary>
    public void btn_cancel_OnClick()
    {
        if (openPopups.Count > 0 || spinner != null)
            return;
        
        AudioController.Play("Btn_Back");
        this.Hide();
    }

    private void ShowSpinner(string message)
    {
        if (spinner != null)
            return;
        
        spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show(message);
    }

    private void HideSpinner()
    {
        if (spinner == null)
            return;
        
        spinner.Hide();
        spinner = null;
    }
    
    /// <summary>
    /// Hides the popup first, then shows the spinner, and buys with the item's own SoftMethod. The
    /// result arrives in OnSoftPurchaseCallback.
    /// </summary>
    public void btn_buy_cpu_OnClick()
    {
        if (spinner != null)
            return;
        
        AudioController.Play("Btn_Forward");
        this.Hide();
        
        ShowSpinner("BUYING");
        
        StoreDAL.PurchaseItem(OnSoftPurchaseCallback, shopItemInfo.ID, shopItemInfo.SoftMethod);
    }

    /// <summary>
    /// Clears the spinner either way. On success it reports the purchase, opens a success alert
    /// with the display category and name, and raises the complete callback. On failure it opens an
    /// error alert carrying the server message.
    /// </summary>
    private void OnSoftPurchaseCallback(Result result)
    {
        HideSpinner();

        if (result.Success)
        {
            Singleton<FlurryController>.Instance.BuyItemCompleted(shopItemInfo, FlurryController.ShopCurrencyType.NutsBolts);
            
            AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
            openPopups.Add(popup);
            
            popup.ShowWithMessages("MESSE-10", "PURCHASE COMPLETE", "SUCCESS", "Enjoy your {0} {1}", OnAlertCallback, this.GetCategoryName(shopItemInfo.Category), shopItemInfo.Name);

            if (this.completeCallback != null)
                this.completeCallback();
        }
        else
        {
            // Show a failure dialog
            AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
            openPopups.Add(popup);
            
            popup.ShowWithMessages("ERROR-24", "PURCHASE FAILED", "ERROR", "Insufficient nuts and bolts!\n" + result.ErrorInfo.Message, OnAlertCallback);
        }
    }
    
    public void btn_buy_gears_OnClick()
    {
        if (spinner != null)
            return;
        
        AudioController.Play("Btn_Forward");
        this.Hide();

        ShowSpinner("BUYING");
        
        // The configuration-slot path does not send shopItemInfo.ID, yet the completion handlers
        // still read shopItemInfo.
        if (!this.isRobotConfiguration)
            StoreDAL.PurchaseItem(OnPurchaseCallback, shopItemInfo.ID, StoreDAL.PurchaseMethod.Gears);
        else
            StoreDAL.BuyConfigurationSlot(OnPurchaseCallback);
    }
    
    /// <summary>
    /// On success the spinner stays up: the editor hands the transaction straight to
    /// TransactionDAL, and other platforms fetch it from BankDebit first. Only a failed request
    /// clears the spinner here.
    /// </summary>
    void OnPurchaseCallback(Result result)
    {
        if (result.Success) {
            transactionResult = result.GetData<TransactionDTO>();
            
            if (Utilities.IsEditorPlatform) {
                TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
                transactionResult = null;
            }
            else {
                Ixdalor.BankDebit.getTransaction(
                    transactionResult.transactionID,
                    OnGetTransaction);
            }
        }
        else
        {
            HideSpinner();

            // Show a failure dialog
            AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
            openPopups.Add(popup);
            
            popup.ShowWithMessages("ERROR-32", "PURCHASE FAILED", "ERROR", "Could not purchase item!\n"
                                   + result.ErrorInfo.Message, OnAlertCallback);
        }
    }
    
    /// <summary>
    /// A failed fetch is logged, and the transaction still goes to TransactionDAL, so the flow
    /// always ends in OnCompleteTransaction.
    /// </summary>
    void OnGetTransaction(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error, Ixdalor.Transaction transaction) {
        if (error != null) {
            Debug.Log("OnGetTransaction status: " + status);
            Debug.LogError("OnGetTransaction: "
                           + "Error: "
                           + error.localizedDescription + "; "
                           + error.code + "; "
                           + error.domain);
            TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
            transactionResult = null;
            return;
        }
        
        // On success the fetched transaction is continued, and the result arrives in
        // OnTransactionContinued.
        Ixdalor.BankDebit.continueTransaction(transaction,
                                             OnTransactionContinued);
    }
    
    /// <summary>
    /// Errors are only logged. The saved transaction is handed to TransactionDAL in both cases, and
    /// the field is cleared afterwards.
    /// </summary>
    void OnTransactionContinued(Ixdalor.CancelableAPIStatus status, Ixdalor.Error error,
                                Ixdalor.Transaction transaction) {
        if (error != null) {
            Debug.Log("OnTransactionContinued status: " + status);
            Debug.LogError("OnTransactionContinued: "
                           + "Error: "
                           + error.localizedDescription + "; "
                           + error.code + "; "
                           + error.domain);
        }
        TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
        transactionResult = null;
    }

    /// <summary>
    /// Ends every gears purchase: it hides the spinner and, on success, refreshes user data,
    /// reports the purchase, asks the status bar to update gears, shows an alert and raises the
    /// complete callback.
    /// </summary>
    void OnCompleteTransaction(Result result) {
        HideSpinner();
        
        if (result.Success) {
            Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
            
            Singleton<FlurryController>.Instance.BuyItemCompleted(shopItemInfo, FlurryController.ShopCurrencyType.Gears);

            NotificationCenter.PostNotification("NotificationStatusBarUpdateGears", null);
            
            // Show an alert dialog
            AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
            openPopups.Add(popup);
            
            // For a robot configuration, the raw category is passed instead of the display name,
            // and the placeholders are reversed so the name comes first.
            if (!this.isRobotConfiguration)
                popup.ShowWithMessages("MESSE-10", "PURCHASE COMPLETE", "SUCCESS", "Enjoy your {0} {1}", OnAlertCallback, this.GetCategoryName(shopItemInfo.Category), shopItemInfo.Name);
            else
                popup.ShowWithMessages("MESSE-10", "PURCHASE COMPLETE", "SUCCESS", "Enjoy your {1} {0}", OnAlertCallback, shopItemInfo.Category, shopItemInfo.Name);

            if (this.completeCallback != null)
                this.completeCallback();
        }
        else
        {
            // A "transaction_not_authorized" failure opens no alert. The cancel callback still
            // runs for every failure.
            if (result.ErrorInfo.Message != "transaction_not_authorized")
            {
                // Show a failure dialog
                AlertPopupViewController popup = AlertPopupViewController.CreatePopup();
                openPopups.Add(popup);
            
                popup.ShowWithMessages("ERROR-32", "PURCHASE FAILED", "ERROR", "Could not purchase item!\n" + result.ErrorInfo.Message, OnAlertCallback);
            }

            
            if (this.cancelledCallback != null)
                this.cancelledCallback();
        }
    }
    
    /// <summary>
    /// Hides the dismissed alert and stops tracking it, which lets cancel work again once no alerts
    /// remain.
    /// </summary>
    void OnAlertCallback(AlertPopupViewController alert)
    {
        alert.Hide();

        if (openPopups.Contains(alert))
            openPopups.Remove(alert);
    }
}
