/*
 * Sends store purchases through ExecuteAuthedCall with the current login token. The purchase
 * method and runtime platform are translated into the strings the server expects in the body.
 */
using System.Collections;
using UnityEngine;

public class StoreDAL
{
	public enum PurchaseMethod
	{
		NutsAndBolts,
		Gears,
		Trophies
	}

    public static void PurchaseItem(ServerCall.CompleteCallback callback, string shopItemId, PurchaseMethod purchaseMethod)
    {
        var urlMethodCall = "Store/Buy";
        
        var callData = new Hashtable();
        callData.Add("shopItemId", shopItemId);

        // Gears purchases are tagged by store platform: gears_iOS on iPhone, gears_Android on
        // Android, and gears_editor on anything else, including standalone builds.
        switch (purchaseMethod)
        {
            case PurchaseMethod.NutsAndBolts:
                callData.Add("purchaseMethod", "nutsandbolts");
                break;
            case PurchaseMethod.Gears:
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        callData.Add("purchaseMethod", "gears_iOS");
                        break;
                    case RuntimePlatform.Android:
                        callData.Add("purchaseMethod", "gears_Android");
                        break;
                    default:
                        callData.Add("purchaseMethod", "gears_editor");
                        break;
                }

                break;
            case PurchaseMethod.Trophies:
                callData.Add("purchaseMethod", "trophies");
                break;
        }

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }

	internal static void BuyConfigurationSlot(ServerCall.CompleteCallback callback)
	{
		var urlMethodCall = "Store/BuyConfigurationSlot";
		
		var callData = new Hashtable();
		// Uses different platform strings than PurchaseItem and ServerCall's URL tag: iOS,
		// Android, or editor for any other platform. This value goes in the body, in addition to
		// the platform parameter ServerCall puts in the URL.
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				callData.Add("platform", "iOS");
				break;
			case RuntimePlatform.Android:
				callData.Add("platform", "Android");
				break;
			default:
				callData.Add("platform", "editor");
				break;
		}
		
		ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
	}
}
