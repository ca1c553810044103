/*
 * Runs a shop that sells buildings of levels 5 to 13, with prices that rise exponentially by level
 * and by how many of that cell have been bought. CMShopBuildingController builds one
 * BuildShopCellData per level into player data when a new game starts, or the first time the shop
 * opens, and picks a random share of the unlocked levels to be paid by ad instead of coins. Remote
 * config can replace the price parameters, which only affects cells built after that. OnBuy
 * records the cell in curSelected, passes an ad or coin check, then asks GameComponent to place
 * the building. Set charges the price, counts the purchase and adds the tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class BuildShopCellData
{

    public int startPrice;
    public float countModify;
    public float levelModify;
    public int startLevel;

    public int _level;

    public bool _isAd;

    public int _buyCount;



    public int level => _level;
    public bool isAd => _isAd;

    public int buyCount => _buyCount;

    /// <summary>
    /// Truncates to int, e.g. startPrice 20, levelModify 2, countModify 1.17, level 7, startLevel
    /// 5, buyCount 1 gives 20 * 4 * 1.17 = 93.6, returned as 93.
    /// </summary>
    public int CurPrice()
    {


        return (int)(startPrice *
        Mathf.Pow(levelModify, level - startLevel) *
            Mathf.Pow(countModify, buyCount));

    }

    /// <summary>
    /// Purchasable once the highest level reached in the current theme is at least this cell's
    /// level.
    /// </summary>
    public bool CanBuy()
    {
        if (PlayerDataController.Instance.data.GetCurrentHighestLevel
            (ThemeController.Instance.s_theme) >= level)
        {
            return true;
        }
        return false;
    }

    public void OnBuy(bool canShowAD)
    {
        if (!CanBuy())
        {
            return;
        }

        var ins = CMShopBuildingController.Instance;
        if (ins)
        {
            ins.curSelected = this;
        }

        // In the editor the ad and coin checks are skipped and placement starts at once.
        if (Application.isEditor)
        {
            ShowSelect();
        }
        else
        {
            // Ad cells only go on to placement from the ad callback; if no rewarded ad is
            // available, nothing happens.
            if (isAd && canShowAD)
            {
                if (AdsController.Instance.CanShowIncentivizedAd())
                {
                    if (AdsController.Instance.CanShowIncentivizedAd())
                    {
                        AdsController.Instance.ShowIncentivizedAd(() =>
                        {
                            ShowSelect();
                        });
                        AnalyticsController.LogEvent($"Shop_buy_lv{(_level + 1)}_gems");
                    }
                }
            }
            else
            {
                // Coins are only checked here; the deduction happens later in Set.
                if (PlayerDataController.Instance.data.i_coins >= CurPrice())
                {
                    ShowSelect();
                }
                else
                {
                    // Passes the shortfall, e.g. price 93 with 50 coins shows 43.
                    UIController.Instance.NewNotEnoughGemPopup(CurPrice() - PlayerDataController.Instance.data.i_coins);
                }
            }
        }

    }

    void ShowSelect()
    {
        // Does nothing when no GameComponent is in the scene, so the shop view then stays open.
        var gs = GameObject.FindObjectOfType<GameComponent>();
        if (gs)
        {
            gs.PutBuild();
            UIController.Instance.RemoveAllViews(UIView.CM_BuyBuilding);
        }
    }

    public void Set(int posX, int posY)
    {
        
        // Ad cells cost no coins.
        if (isAd == false)
        {
            PlayerDataController.Instance.data.i_coins -= CurPrice();
        }
        // Logged with the count from before the increment, so only the first five purchases of
        // each cell are recorded.
        if (_buyCount <= 4)
        {
            AnalyticsController.LogEvent($"Shop_buy_lv{level}_{_buyCount}" +
            $"  get from {(isAd ? "ad" : "coins")}");
        }
        // Raising the count makes the next CurPrice larger by a factor of countModify.
        _buyCount++;

        var gc = GameController.Instance;
        var tileMap = gc.gc_tileMap.self_tileMap;

        List<CreateEventInfo> tileMapRefrenceChanges = new List<CreateEventInfo>();
        // AddTile records its created tiles in the list, which is sent with the CreateEvent below.
        gc.gc_tileMap.AddTile(tileMap, gc.gc_tileMap.d_self_tileInstances, posX, posY, level, tileMapRefrenceChanges);
        CreateEvent createEvent = new CreateEvent
        {
            l_creates = tileMapRefrenceChanges,
        };

        Ixnonia.Utils.Callback(GameController.OnCreate, createEvent);
    }

    internal void Init(int startBuildLevel,
        int startPrice,
        float buyPrice_count,
        float buyPrice_level,
        bool isAd,
        int level)
    {
        this.startPrice = startPrice;
        this.startLevel = startBuildLevel;
        this.countModify = buyPrice_count;
        this.levelModify = buyPrice_level;
        this._level = level;
        this._isAd = isAd;

        // A fresh cell starts at zero purchases, so its first price is startPrice *
        // levelModify^(level - startLevel).
        _buyCount = 0;
    }
}

public class CMShopBuildingController : MonoBehaviour
{
    public static CMShopBuildingController Instance { get; private set; }


    BuildShopCellData[] cellDatas
    {
        // Kept in player data, so the cells and their purchase counts are saved with it.
        get { return PlayerDataController.Instance.data.cellDatas_BuildShop; }
        set { PlayerDataController.Instance.data.cellDatas_BuildShop = value; }
    }
    internal BuildShopCellData curSelected;


    // 靠近高级建筑
    private int startBuildLevel = 5;
    // 可以卖北那种高级建筑
    private int endBuildLevel = 13;


    // 第一个金币建筑,20个金币
    private int buyPrice = 20;

    // 建筑等级越高,越贵,有一个量级差
    private float buyPriceModify_level = 2f;
    // 买的越多,指数增长
    private float buyPriceModify_count = 1.17f;
    /// <summary>
    /// Share of the unlocked shop levels that are offered through an ad.
    /// </summary>
    private float buyPrice_ADrate = 0.2f;

    private void Awake()
    {
        GameController.OnGameStart_New += OnNewGame;
        RemoteServiceController.OnGetRemoteAppConfigCompleted += OnRemoteAppConfigComplete;
        Instance = this;

    }

    private void OnRemoteAppConfigComplete()
    {
        var st = RemoteConfigController.GetInstance().getConfig("Construction_buy");
        if (!string.IsNullOrEmpty(st))
        {
            var valueStrs = st.Split(',');
            // Expects four comma-separated values: base price, level modifier, count modifier, ad
            // rate. TryParse writes 0 into the field it fails on, and fields before it keep their
            // new values.
            if (valueStrs.Length != 4 || !int.TryParse(valueStrs[0], out buyPrice) || !float.TryParse(valueStrs[1], out buyPriceModify_level) || !float.TryParse(valueStrs[2], out buyPriceModify_count) || !float.TryParse(valueStrs[3], out buyPrice_ADrate))
            {
                Debug.LogErrorFormat("wrong info:{0}", st);
            }
        }
    }


    private void OnDestroy()
    {
        GameController.OnGameStart_New -= OnNewGame;
        RemoteServiceController.OnGetRemoteAppConfigCompleted -= OnRemoteAppConfigComplete;
        ;
    }



    /// <summary>
    /// Returns a shuffled copy and leaves the input list unchanged. Each pass moves one random
    /// remaining item to the output list. The seed is the current millisecond.
    /// </summary>
    public static List<T> GetRandomList<T>(List<T> inputList)
    {
        T[] outlist = new T[inputList.Count];
        inputList.CopyTo(outlist);
        List<T> randomList = new List<T>();
        randomList.AddRange(outlist);
        //每次将随机抽中的数字移除List
        List<T> temp = new List<T>();
        var ran = new System.Random(System.DateTime.Now.Millisecond);
        while (randomList.Count > 0)
        {
            int randomIndex = ran.Next(0, randomList.Count);
            T msg = randomList[randomIndex];
            randomList.Remove(msg);

            temp.Add(msg);
        }

        return temp;
    }
    [ContextMenu("test cal cell datas")]
    void CalCellDatas()
    {
        int[] adIndexs = null;

        var tc = ThemeController.Instance;
        if (tc)
        {
            int highest = PlayerData.Instance.GetCurrentHighestLevel(ThemeController.Instance.s_theme);
            // E.g. highest 9 and rate 0.2 gives (9 - 5 + 1) * 0.2 = 1, so one of the levels 5 to 9
            // becomes an ad cell. If highest is below 5, the list stays empty and Take returns
            // nothing.
            float count = (highest - startBuildLevel + 1) * buyPrice_ADrate;

            int count_int = Mathf.RoundToInt(count);
            List<int> randomList = new List<int>();
            for (int i = startBuildLevel; i < highest + 1; i++)
            {
                randomList.Add(i);
            }
            randomList = GetRandomList(randomList);

            adIndexs = randomList.Take(count_int).ToArray();

        }

        // Always 13 - 5 + 1 = 9 cells, with index i holding level i + 5. Locked levels are created
        // too and are gated later by CanBuy.
        cellDatas = new BuildShopCellData[endBuildLevel - startBuildLevel + 1];

        for (int i = 0; i < cellDatas.Length; i++)
        {
            int level = i + startBuildLevel;
            cellDatas[i] = new BuildShopCellData();
            var isAD = false;
            for (int j = 0; j < adIndexs.Length; j++)
            {
                if (adIndexs[j] == level)
                {
                    isAD = true;
                    break;
                }
            }
            cellDatas[i].Init(startBuildLevel, buyPrice, buyPriceModify_count, buyPriceModify_level,
               isAd: isAD, level);
        }
    }
    [ContextMenu("test show build buy UI")]
    public void ShowBuyBuildingUI()
    {

        // Covers a save that has no shop data yet.
        if (cellDatas == null)
        {
            CalCellDatas();
        }

        UIController.Instance.AddViewOnTop(UIView.CM_BuyBuilding);
        GenericMenuViewComponent smallAlertComp = UIController.Instance.GetViewComponent(
                    UIView.CM_BuyBuilding.ToString());

        if (smallAlertComp)
        {
            var alertData = smallAlertComp as CMBuyBuildingComponent;
            alertData.Init(cellDatas);
        }
    }
    /// <summary>
    /// Each new game reshuffles the ad levels and resets every purchase count.
    /// </summary>
    public void OnNewGame()
    {
        CalCellDatas();
    }
}
