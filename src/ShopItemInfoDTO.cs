/*
 * Serializable shop item with regular and sale prices in three currencies, date windows, rewards
 * and target platforms. IsSale checks the local clock against the sale window, and SoftCost and
 * PremiumCost use it to choose between sale and regular prices. IsAvailableForCurrentPlatform
 * filters the item by its platform list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// DO NOT change fields. ONLY add. This is serialized in Game Clients too.
/// </summary>
[Serializable]
public class ShopItemInfoDTO {
    public string ID;

    public string Name;
    public string Description;

    public string IconAssetIdentifier;

    public DateTime StartDate;
    public DateTime EndDate;

    public int Duration;

    public int CostGears;
    public int CostNutsAndBolts;
    public int CostTrophies;

    public string Category;

    public string SalesName;
    public string SalesDescription;

    public DateTime SalesStartDate;
    public DateTime SalesEndDate;

    public int SalesDuration;

    public int SalesCostGears;
    public int SalesCostNutsAndBolts;
    public int SalesCostTrophies;

    public List<string> Rewards = new List<string>();

    public List<string> Platforms = new List<string>();



    public bool IsAvailableForCurrentPlatform {
        get {
            // An empty list, or "ANY" as the first entry, allows every platform. Otherwise the
            // uppercased Unity platform name must be listed, so Android must appear as "ANDROID"
            // and iPhone builds as "IPHONEPLAYER".
            return Platforms.Count == 0 || ( Platforms[ 0 ] == "ANY" ||
                                             Platforms.Contains(
                                                 Application.platform
                                                            .ToString()
                                                            .ToUpper()
                                               )
                                           );
        }
    }



    public bool IsSale {
        // Both ends of the window are inclusive and use local DateTime.Now. Sale dates left at
        // DateTime.MinValue give a window that has already ended, so IsSale is false.
        get { return SalesStartDate <= DateTime.Now && DateTime.Now <= SalesEndDate; }
    }

    public int SoftCost {
        get { return IsSale ? SalesCostNutsAndBolts : CostNutsAndBolts; }
    }

    public int PremiumCost {
        get { return IsSale ? SalesCostGears : CostGears; }
    }

    public StoreDAL.PurchaseMethod SoftMethod {
        get { return IsSale ? StoreDAL.PurchaseMethod.NutsAndBolts : StoreDAL.PurchaseMethod.NutsAndBolts; }
    }
}
