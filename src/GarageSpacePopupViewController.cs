using UnityEngine;
using System.Collections;
using FENRIREX;

/// <summary>
/// "Garage full" popup: buy more box space, sell parts, or cancel. Like the battery popup it is
/// hidden, not destroyed, so the same instance can be shown again.
/// </summary>
public class GarageSpacePopupViewController : ViewController
{
	public delegate void GarageSpacePopupClick(GarageSpacePopupViewController popup);

	private GarageSpacePopupClick onMorePartsCallback;
	private GarageSpacePopupClick onSellPartsCallback;

	public void Show(GarageSpacePopupClick onMoreParts, GarageSpacePopupClick onSellParts)
	{
		AudioController.Play("Popup");
		onMorePartsCallback = onMoreParts;
		onSellPartsCallback = onSellParts;
		this.gameObject.SetActive(true);

		UIPanel panel = this.GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 1.0f));
	}

	public void Hide()
	{
		var panel = GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 0.0f));
	}

	private void btn_more_parts_OnClick()
	{
		Singleton<FlurryController>.Instance.GarageSpaceAlert(FlurryController.GarageSpaceAlertAction.BuyMore);
		if(onMorePartsCallback != null)
		{
			onMorePartsCallback(this);
		}
		Hide();
	}

	private void btn_sell_parts_OnClick()
	{
		Singleton<FlurryController>.Instance.GarageSpaceAlert(FlurryController.GarageSpaceAlertAction.SellParts);
		if(onSellPartsCallback != null)
		{
			onSellPartsCallback(this);
		}
		Hide();
	}

	private void btn_cancel_OnClick()
	{
		Singleton<FlurryController>.Instance.GarageSpaceAlert(FlurryController.GarageSpaceAlertAction.Cancel);
		Hide();
	}
}
