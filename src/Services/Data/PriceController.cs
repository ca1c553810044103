using System.Collections.Generic;

/// <summary>
/// How a thing is paid. IAP is the zero value: a PriceData built without a type is a store
/// purchase.
/// </summary>
public enum PriceType
{
    IAP,
    Coin,
    MPCoin,
    AD,
    Free,
    Complex,
}

public enum SaleType
{
    /// <summary>The price is cut by f_discount_off_percent (or sold as the sale's store product).</summary>
    Discount,
    /// <summary>Sold for i_mpCoin multiplayer coins instead.</summary>
    MPCoin,
}

/// <summary>
/// Prices of characters, their levels and skins, with the sales running now (PlayerData's sale
/// lists, from the server) and the theme discounts.
/// </summary>
public class PriceController
{
    public static PriceController Instance = new PriceController();

    /// <summary>
    /// Theme discounts; ID is the theme or "ALL", b_isCoin marks a cut of the gem price.
    /// </summary>
    public List<ThemeDiscountInfo> l_themeDiscounts = new List<ThemeDiscountInfo>();

    /// <summary>
    /// Multiplayer-coin prices of the characters not sold in the store; the others are free.
    /// </summary>
    Dictionary<string, int> d_charMPCoin = new Dictionary<string, int> {
        { Chars.flash, 1000 }, { Chars.joker, 3000 }, { Chars.dmitri, 2000 }, { Chars.peter, 3000 } };

    PriceData IAP(string _id)
    {
        return new PriceData { type = PriceType.IAP, s_iapID = _id, s_iap = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_id).productIdentifier };
    }

    bool IsStoreChar(string _cID)
    {
        return _cID == Chars.catwoman || _cID == Chars.catherine;
    }

    public PriceData GetCharUnlockPrice(string _cID)
    {
        PriceData p;
        if (IsStoreChar(_cID))
            p = IAP(_cID);
        else if (d_charMPCoin.ContainsKey(_cID))
            p = new PriceData { type = PriceType.MPCoin, i_mpCoin = d_charMPCoin[_cID] };
        else
            p = new PriceData { type = PriceType.Free };
        return WithSale(p, _cID + "_buy");
    }

    /// <summary>
    /// Price of the level after _lvl.
    /// </summary>
    public PriceData GetCharLvlUpPrice(string _cID, int _lvl)
    {
        PriceData p = IsStoreChar(_cID) ? IAP(_cID + "_lv" + (_lvl + 1)) : new PriceData { type = PriceType.MPCoin, i_mpCoin = 500 * _lvl };
        return WithSale(p, _cID + "_lv");
    }

    /// <summary>
    /// The default skin is free, the store sells some, the others are earned by watching ads.
    /// </summary>
    public PriceData GetCharSkinPrice(string _cID, string _sID)
    {
        PriceData p;
        if (_sID == GameUtils.DefaultSkin(_cID))
            p = new PriceData { type = PriceType.Free };
        else if (PlatformSettings.currentPlatform.getInAppPurchaseInfoByID(_sID) != null)
            p = IAP(_sID);
        else
            p = new PriceData { type = PriceType.AD, i_adCount = 5, s_adKey = _sID };
        return WithSale(p, _sID);
    }

    PriceData WithSale(PriceData _p, string _saleID)
    {
        if (!IsOnSale(_saleID))
            return _p;
        SaleData s = GetSaleData(_saleID);
        _p.b_discount = true;
        _p.s_saleID = s.ID;
        _p.f_discount_off_percent = s.f_discount_off_percent;
        if (s.type == SaleType.MPCoin)
        {
            _p.type = PriceType.MPCoin;
            _p.i_mpCoin = s.i_mpCoin;
        }
        else if (_p.type == PriceType.IAP)
        {
            if (!string.IsNullOrEmpty(s.s_IAP))
                _p.s_iap = s.s_IAP;
        }
        else
        {
            _p.i_coin = (int)(_p.i_coin * (1f - s.f_discount_off_percent * 0.01f));
            _p.i_mpCoin = (int)(_p.i_mpCoin * (1f - s.f_discount_off_percent * 0.01f));
        }
        return _p;
    }

    #region Sales
    public SaleData GetSaleData(string _ID)
    {
        SaleData s = PlayerData.Instance.l_sales.Find(__s => __s.ID == _ID);
        return s ?? PlayerData.Instance.l_globalSales.Find(__s => __s.ID == _ID);
    }

    public bool IsOnSale(string _ID)
    {
        SaleData s = GetSaleData(_ID);
        double now = TimeController.Instance.d_currentTime;
        return s != null && s.d_startTime <= now && now < s.d_endTime;
    }

    public bool IsSkinOnSale(string _sID)
    {
        return IsOnSale(_sID);
    }

    public SaleData GetSkinSaleData(string _sID)
    {
        return GetSaleData(_sID);
    }
    #endregion

    #region Themes
    ThemeDiscountInfo GetThemeDiscountInfo(string _theme, bool _coin)
    {
        double now = TimeController.Instance.d_currentTime;
        return l_themeDiscounts.Find(__d => __d.ID == _theme && __d.b_isCoin == _coin && (__d.b_forever || (__d.d_from <= now && now < __d.d_to)));
    }

    public ThemeDiscountInfo GetThemeDiscountInfo_IAP(string _theme)
    {
        return GetThemeDiscountInfo(_theme, false);
    }

    public ThemeDiscountInfo GetThemeDiscountInfo_Coin(string _theme)
    {
        return GetThemeDiscountInfo(_theme, true);
    }

    public bool IsThemeOnSale_IAP(string _theme)
    {
        return GetThemeDiscountInfo_IAP(_theme) != null;
    }

    public bool IsThemeOnSale_Coin(string _theme)
    {
        return GetThemeDiscountInfo_Coin(_theme) != null;
    }
    #endregion
}
