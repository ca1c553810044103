/*
 * Scene component that registers the PlatformInfo entries set in the Inspector into a static map
 * keyed by bundle ID. It then picks the entry for currentBundleID as the current platform. Awake
 * keeps only one instance and runs init before checkDebug. Static getters read this shared state,
 * so before that Awake they return null or throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformSettings : MonoBehaviour
{

    public bool isDebug = false;
    public static Dictionary<string, PlatformInfo> PlatformDatas = new Dictionary<string, PlatformInfo>();
    public static PlatformInfo currentPlatform;
    public static PlatformSettings _Instance;

    public string currentBundleID;
    public string lbFacebookLink;
    public PlatformInfo[] platformInfo;

    private void Awake()
    {
        // When another PlatformSettings exists, this GameObject is destroyed, and neither init nor
        // checkDebug runs for it.
        if (FindObjectsOfType(typeof(PlatformSettings)).Length > 1)
        {
            Debug.Log("More than 1 Platform Setting is not allowed");
            DestroyImmediate(this.gameObject);
            return;
        }
        _Instance = this;
        init();
        checkDebug();
    }

    public void init()
    {
        for(int i = 0; i < platformInfo.Length; i++)
        {
            // For a repeated bundle ID, the first entry is kept and later ones are only logged.
            if(!PlatformDatas.ContainsKey(platformInfo[i].bundleID))
            {
                PlatformDatas.Add(platformInfo[i].bundleID, platformInfo[i]);
            }
            else
            {
                Debug.LogError("Same bundle ID: " + platformInfo[i].bundleID);
            }
        }
        // Throws KeyNotFoundException if currentBundleID matches no registered entry.
        currentPlatform = PlatformDatas[currentBundleID];
    }

    public void checkDebug()
    {
        // Turning on debug mode in a non-development build stops the app.
        if(isDebug && !Debug.isDebugBuild)
        {
            Debug.LogError("! Cannot use debug mode at formal build");
            Application.Quit();
            // RemoveAt(1) on an empty list throws ArgumentOutOfRangeException, which ends Awake
            // here because Quit does not stop the current method.
            new List<int>().RemoveAt(1);
        }
    }

    public static PlatformInfo GetCurrentPlatformInfo()
    {
        return currentPlatform;
    }

    public static PlatformInfo GetPlatformInfo(string bundleID)
    {
        return PlatformDatas[bundleID];
    }

    public static PlatformSettings GetInstance()
    {
        return _Instance;
    }

    public static InAppPurchaseInfo GetInAppPurchaseInfo(string id)
    {
        return currentPlatform.getInAppPurchaseInfo(id);
    }

    /// <summary>
    /// Inspector context-menu action that rotates entries 4 to 7 of the second platform's purchase
    /// list right by one, so [A,B,C,D] becomes [D,A,B,C].
    /// </summary>
    [ContextMenu("Debug")]
    public void d()
    {
        InAppPurchaseInfo temp1 = platformInfo[1].inAppPurchaseInfo[7];
        InAppPurchaseInfo temp2 = platformInfo[1].inAppPurchaseInfo[4];
        InAppPurchaseInfo temp3 = platformInfo[1].inAppPurchaseInfo[5];
        InAppPurchaseInfo temp4 = platformInfo[1].inAppPurchaseInfo[6];

        platformInfo[1].inAppPurchaseInfo[4] = temp1;
        platformInfo[1].inAppPurchaseInfo[5] = temp2;
        platformInfo[1].inAppPurchaseInfo[6] = temp3;
        platformInfo[1].inAppPurchaseInfo[7] = temp4;
    }
}
