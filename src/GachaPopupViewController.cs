/*
 * Runs the purchase popup for one gacha pool. Show fills it from the pool, the increase and
 * decrease buttons pick a ticket count that sets the price and the new-item chance, and accept
 * sends the purchase. A reply carrying parts goes straight to the reward screen. A reply carrying
 * a transaction is settled first: through TransactionDAL in the editor, or through the Ixdalor
 * debit calls elsewhere. It then reaches the reward screen in OnCompleteTransaction. The spinner
 * and alertPopup fields act as busy flags that block repeated accept and cancel clicks while a
 * request or an error alert is open.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;

public class GachaPopupViewController : ViewController
{
	/// <summary>
	/// Non-null while a request is in flight; accept and cancel return early while it is set.
	/// </summary>
	public SpinnerPopupViewController spinner = null;
	public GachaRewardViewController GachaReward;
	public GachaViewController backgroundScreen;
	public ViewController tutorialFlowNextScreen;
	
	private AlertPopupViewController alertPopup;
	private GachaPool gachaPool = null;
	
	/// <summary>
	/// Ranges from 1 to the length of gachaPool.newItemChances; Show resets it to 1.
	/// </summary>
	private int numberOfTickets = 1;
	/// <summary>
	/// Set in Show, and true only for part pools whose stepPrice is positive; it decides whether
	/// the ticket buttons appear and is reported with the completed purchase.
	/// </summary>
	private bool chanceIncreasPossible = false;
	/// <summary>
	/// itemChance and price are recomputed by UpdateLabels and reported with the completed
	/// purchase, so they match the ticket count shown when accept was pressed.
	/// </summary>
	private int itemChance;
	private int price;
	
	/// <summary>
	/// Holds the pending transaction between OnPurchaseGacha and the Ixdalor callbacks; it is
	/// cleared once handed to TransactionDAL.HandleTransaction.
	/// </summary>
	private TransactionDTO transactionResult;
	
	void Start()
	{
		cancelElement = FindChildWithName<InteractableElement>("btn_popup_cancel");
	}
	
	public void Show(GachaPool gachaPool)
	{
		this.gachaPool = gachaPool;
		numberOfTickets = 1;
		
		// The object is activated before the fade starts, because Unity cannot start a coroutine
		// on an inactive GameObject. UpdateLabels reads newItemChances[0] here, so the pool needs
		// at least one chance entry.
		gameObject.SetActive(true);
		UpdateLabels();
		
		UIPanel panel = GetComponent<UIPanel>();
		// A fade-out still running is stopped, else it would hide the popup just opened again.
		StopAllCoroutines();
		// Fading from the panel's current alpha lets a half-finished fade-out turn back smoothly
		// instead of jumping.
		StartCoroutine(FadeRoutine(panel.alpha, 1.0f));
		
		UISprite btnIncrease = FindChildWithName<UISprite>("btn_increase");
		UISprite btnDecrease = FindChildWithName<UISprite>("btn_decrease");
		chanceIncreasPossible = gachaPool.category == GachaPool.Category.Part && gachaPool.stepPrice > 0;
		btnIncrease.gameObject.SetActive(chanceIncreasPossible);
		btnDecrease.gameObject.SetActive(chanceIncreasPossible);
	}
	
	public void Hide()
	{
		UIPanel panel = GetComponent<UIPanel>();
		// Once alpha reaches zero, FadeRoutine deactivates the popup, which also ends any
		// coroutine still running on it.
		StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
	}
	
	private IEnumerator FadeRoutine(float from, float to)
	{
		float fadeTime = 0.0f;
		const float duration = 0.3f;
		UIPanel panel = GetComponent<UIPanel>();
		
		panel.alpha = from;
		while(fadeTime < duration)
		{
			fadeTime += Time.deltaTime;
			// Squaring progress eases in. Halfway through the 0.3 s, at 0.15 s, progress 0.5
			// becomes 0.25, so alpha has moved only a quarter of the way.
			float progress = fadeTime / duration;
			progress *= progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}
		// Time.deltaTime can overshoot the duration, so the end value is set exactly after the
		// loop.
		panel.alpha = to;
		
		if (to <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void btn_decrease_OnClick()
	{ 
		AudioController.Play("Btn_Down");
		numberOfTickets--;
		if (numberOfTickets < 1)
			numberOfTickets = 1;
		UpdateLabels();
	}
		
	
	public void btn_increase_OnClick()
	{ 
		AudioController.Play("Btn_Up");
		numberOfTickets++;
		if (numberOfTickets > gachaPool.newItemChances.Length)
			numberOfTickets = gachaPool.newItemChances.Length;
		UpdateLabels();
	
	}
	
	private void UpdateLabels()
	{
		float chances = gachaPool.newItemChances[numberOfTickets - 1];
		// The cast truncates, so a chance of 0.456 displays as 45%.
		itemChance = (int)(chances * 100);
		// Each extra ticket adds stepPrice: with price 100 and stepPrice 50, three tickets cost
		// 100 + 50 * 2 = 200.
		price = gachaPool.price + gachaPool.stepPrice * (numberOfTickets - 1);
		
		UILabel title = FindChildWithName<UILabel>("lbl_popup_gacha_title");
		if (title != null)
		{
			title.text = gachaPool.name;
		}
		
		UILabel type = FindChildWithName<UILabel>("lbl_popup_gacha_type");
		if (type != null)
		{
			type.text = gachaPool.category.ToString();
		}
		
		UILabel itemChanceLabel = FindChildWithName<UILabel>("lbl_popup_new_item_percentage");
		if (itemChanceLabel != null)
		{
			itemChanceLabel.text = itemChance.ToString() + "%";
		}
		
		UILabel rewardChanceLabel = FindChildWithName<UILabel>("lbl_popup_new_part_chance_label");
		bool chanceIsVisible = gachaPool.stepPrice > 0;
		if(itemChanceLabel != null)
		{
			itemChanceLabel.gameObject.SetActive(chanceIsVisible);
		}
		if(rewardChanceLabel != null)
		{
			rewardChanceLabel.gameObject.SetActive(chanceIsVisible);
		}
		
		UILabel priceLabel = FindChildWithName<UILabel>("lbl_popup_price");
		if (priceLabel != null)
		{
			// A total of zero or less shows FREE instead of a number.
			if (price > 0)
				priceLabel.text = price.ToString();
			else
				priceLabel.text = "FREE";
		}
		
		// Only one currency icon is shown; any currency other than Gears shows the
		// img_nuts_and_bolts_small_pink icon.
		bool isGears = gachaPool.currency == GachaPool.Currency.Gears;
		GameObject gearsCurrencyIcon = FindChildWithName("img_gears_small_pink");
		if (gearsCurrencyIcon != null)
		{
			gearsCurrencyIcon.SetActive(isGears);
		}
		
		GameObject partsCurrencyIcon = FindChildWithName("img_nuts_and_bolts_small_pink");
		if (partsCurrencyIcon != null)
		{
			partsCurrencyIcon.SetActive(!isGears);
		}
	}
	
	public void btn_popup_accept_OnClick()
	{
		// An existing spinner means a purchase is already running, so a second click sends no
		// second request.
		if (spinner != null)
			return;
		
		AudioController.Play("Btn_Forward");
		Hide();
		ShowSpinner("BUYING");
		
		string poolIdentifier = gachaPool.poolIdentifier;
		// While the user holds the tutorial tag, the fixed tutorial pool identifier replaces the
		// chosen pool's.
		if(Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available"))
		{
			poolIdentifier = "1-TUTORIAL";
		}
		
		// OnPurchaseGacha receives the reply; by then the popup is fading out and only the spinner
		// remains.
		GachaDAL.PurchaseTicket(OnPurchaseGacha, poolIdentifier, numberOfTickets);
	}
	
	public void btn_popup_cancel_OnClick()
	{
		// Cancel is ignored while an error alert or the spinner is up.
		if (alertPopup != null || spinner != null)
			return;
		
		AudioController.Play("Btn_Back");
		Hide();
	}
	
	private void ShowSpinner(string message)
	{
		if(spinner != null)
			return;
		
		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show(message);
	}
	
	private void HideSpinner()
	{
		if(spinner == null)
			return;
		
		spinner.Hide();
		spinner = null;
	}
	
	private void OnPurchaseGacha(Result result)
	{
		if (result.Success)
		{
			GachaDTO gachaData = result.GetData<GachaDTO>();
			// A reply with receivedParts is finished. Without them it carries a transaction that
			// must be settled before any parts arrive.
			if(gachaData.receivedParts != null)
			{
				// Tutorial or already completed purchase-flow:
				HideSpinner();
				GachaReward.SetReceivedParts(gachaData.receivedParts);
				// The tutorial tag routes the reward screen to the tutorial's next screen and
				// marks the tutorial award, which the reward screen clears when it leaves.
				if(Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available"))
				{
					GachaReward.nextViewController = tutorialFlowNextScreen;
					GachaRewardViewController.isStillTutorialAward = true;
				}else{
					GachaReward.nextViewController = backgroundScreen;
				}
				backgroundScreen.TransitionToViewController(GachaReward, true);
				
				Singleton<FlurryController>.Instance.BuyGachaCompleted(gachaPool, gachaData.receivedParts, price, chanceIncreasPossible, numberOfTickets, itemChance);
				Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
			}else{
				transactionResult = result.GetData<TransactionDTO>();
				
				// In the editor the transaction goes to TransactionDAL directly, skipping the
				// Ixdalor debit calls.
				if(Utilities.IsEditorPlatform)
				{
					TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
					// Just clean-up Ixdalor reference
					transactionResult = null;
					GachaReward.nextViewController = backgroundScreen;
				}else{
					// Starts the chain OnGetTransaction, then OnTransactionContinued; either one
					// ends in TransactionDAL.HandleTransaction with OnCompleteTransaction as the
					// callback.
					Ixdalor.BankDebit.getTransaction(transactionResult.transactionID, OnGetTransaction);
				}
			}
		}else{
			HideSpinner();
			switch(result.ErrorInfo.Message)
			{
			// No alert is raised for this error; with the spinner hidden and the popup fading out,
			// nothing further is shown.
			case "transaction_not_authorized":
				break;
			case "insufficient_currency":
				alertPopup = AlertPopupViewController.CreatePopup();
				alertPopup.ShowWithMessages("ERROR-13", "Info", "Error", "You do not have enough currency to afford this shipment.", AlertPopupButtonCallback);
				break;
			default:
				alertPopup = AlertPopupViewController.CreatePopup();
				alertPopup.ShowWithMessages("ERROR-12", "Info", "Error", "Something went wrong while ordering a shipment.", AlertPopupButtonCallback);
				break;
			}
		}
	}
	
	private void OnGetTransaction(
	    Ixdalor.SimpleAPIStatus status,
	    Ixdalor.Error error,
	    Ixdalor.Transaction transaction)
	{
	    // If the transaction cannot be fetched, it is still passed to the server handler, which
	    // reports the outcome through OnCompleteTransaction.
	    if (error != null)
	    {
		    Debug.Log("OnGetTransaction status: " + status);
		    Debug.LogError("OnGetTransaction: Error: " + error.localizedDescription + "; " + error.code + "; " + error.domain);
			TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
			transactionResult = null;
	    }
	    else
	    {
	    	Ixdalor.BankDebit.continueTransaction(transaction, OnTransactionContinued);
	    }
	}
	
	private void OnTransactionContinued(
	    Ixdalor.CancelableAPIStatus status,
	    Ixdalor.Error error,
	    Ixdalor.Transaction transaction)
	{
	    if (error != null)
	    {
		    Debug.Log("OnTransactionContinued status: " + status);
		    Debug.LogError("OnTransactionContinued: Error: " + error.localizedDescription + "; " +
				error.code + "; " + error.domain);
	    }
		// Runs whether or not continuing reported an error, so the pending transaction is handed
		// to the server handler either way.
		TransactionDAL.HandleTransaction(transactionResult, OnCompleteTransaction);
		transactionResult = null;
	}
	
	private void OnCompleteTransaction(Result result)
	{
		// Every outcome ends the busy state first, so accept and cancel respond again.
		HideSpinner();
		
		if (result.Success)
		{
			TransactionHandledDTO transactionHandledData = result.GetData<TransactionHandledDTO>();
			GachaReward.SetReceivedParts(transactionHandledData.receivedParts);
			GachaReward.nextViewController = backgroundScreen;
			backgroundScreen.TransitionToViewController(GachaReward, true);
			
			Singleton<FlurryController>.Instance.BuyGachaCompleted(gachaPool, transactionHandledData.receivedParts, price, chanceIncreasPossible, numberOfTickets, itemChance);
			Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
			// Unlike the direct path in OnPurchaseGacha, this path also posts the status-bar gears
			// update.
			NotificationCenter.PostNotification ("NotificationStatusBarUpdateGears", null);
		}
		else
		{
			switch(result.ErrorInfo.Message)
			{
			case "transaction_not_authorized":
				break;
			case "insufficient_currency":
				alertPopup = AlertPopupViewController.CreatePopup();
				alertPopup.ShowWithMessages("ERROR-13", "Info", "Error", "You do not have enough currency to afford this shipment.", AlertPopupButtonCallback);
				break;
			default:
				alertPopup = AlertPopupViewController.CreatePopup();
				alertPopup.ShowWithMessages("ERROR-12", "Info", "Error", "Something went wrong while buying a shipment.", AlertPopupButtonCallback);
				break;
			}
		}
	}
	
	private void AlertPopupButtonCallback(AlertPopupViewController alert)
	{
		// Hides the stored popup rather than the argument, and clears the field, which re-enables
		// cancel.
		alertPopup.Hide();
		alertPopup = null;
	}
}
