using System;
using System.Collections.Generic;

/// <summary>
/// One build of the game: its bundle ID, version, store app ID and store products
/// (PlatformSettings.platformInfo holds one per build).
/// </summary>
[Serializable]
public class PlatformInfo
{
    public string bundleID;
    public string version;
    /// <summary>
    /// The app's ID in its store.
    /// </summary>
    public string platformID;
    public InAppPurchaseInfo[] inAppPurchaseInfo;

    /// <summary>
    /// The product with this game ID, or null.
    /// </summary>
    public InAppPurchaseInfo getInAppPurchaseInfoByID(string _id)
    {
        return Array.Find(inAppPurchaseInfo, __i => __i.ID == _id);
    }

    public InAppPurchaseInfo getInAppPurchaseInfo(string _id)
    {
        return getInAppPurchaseInfoByID(_id);
    }

    /// <summary>
    /// The first scene's settings: the Android build and the products the game names.
    /// </summary>
    public static PlatformInfo[] Defaults()
    {
        const string bundle = "com.example.tilemerge";
        List<InAppPurchaseInfo> l = new List<InAppPurchaseInfo>();
        Action<string, int, float> add = (_id, _amount, _off) => l.Add(new InAppPurchaseInfo {
            ID = _id, productIdentifier = bundle + "." + _id.ToLower(), amount = _amount, f_percent_off = _off });

        // Gem packs; a flyer may offer the first two for less.
        add("coinPack1", 1000, 0);
        add("coinPack2", 3500, 0);
        add("coinPack3", 8000, 0);
        add("coinPack4", 20000, 0);
        add("ufoPack1", 1000, 30);
        add("ufoPack2", 3500, 30);
        // Bundles and single offers (ClientServerController.ProcessIAP unlocks them).
        add("bundle1", 0, 50);
        add("bundle2", 0, 60);
        add("bundle3", 0, 70);
        add("headstartBuilding", 0, 0);
        add("doubleGem", 0, 0);
        add("freeItemTwoTimes", 0, 0);
        add("freeItemTwoTimesSale", 0, 50);
        add("freeItemFiveTimes", 0, 0);
        add("freeItemTwoTimesUpgrade", 0, 0);
        add("freeItemTwoTimesUpgradeSale", 0, 50);
        add("remove_ads", 0, 0);
        foreach (string t in GameSettings.themes)
        {
            add("theme_" + t, 0, 0);
            add("theme_" + t + "_sale", 0, 50);
        }
        add("theme_ALL", 0, 0);
        // Multiplayer characters, their levels and skins sold in the store.
        foreach (string c in new[] { Chars.catwoman, Chars.catherine })
        {
            add(c, 0, 0);
            add(c + "_sale", 0, 50);
            for (int lv = 2; lv <= GameSettings.Instance.GetCharMaxLvl(c); lv++)
                add(c + "_lv" + lv, 0, 0);
        }
        foreach (string s in new[] { "s1_3", "s2_2", "s3_2", "s4_2", "s6_2", "s7_2", "s8_2" })
            add(s, 0, 0);

        return new[] {
            new PlatformInfo { bundleID = bundle, version = "1.0.0", platformID = bundle, inAppPurchaseInfo = l.ToArray() }
        };
    }
}

/// <summary>
/// A store product: the game's ID for it, the store's product ID, the gems it grants (0 for an
/// unlock) and the percent off shown with it.
/// </summary>
[Serializable]
public class InAppPurchaseInfo
{
    public string ID;
    public string productIdentifier;
    public int amount;
    public float f_percent_off;
}
