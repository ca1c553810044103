/*
 * Shows one skin of a character as a selectable button in the skin list, with an optional purchase
 * panel and a sale badge. MPComponent_Skin calls Init once per skin with its callbacks, then calls
 * Refresh whenever the selection or unlock state changes. Refresh reads price and sale data for
 * the stored IDs and decides which sub-objects are visible, and Update keeps the sale countdown
 * and badge current while a sale is tracked.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class MPComponent_Skin_Btn : MonoBehaviour
{
    public UITexture tex_char;

    [Space(20)]
    public GameObject go_buy;

    [Space(5)]
    public GameObject go_buy_IAP;
    public UILabel lbl_buy_IAP;

    [Space(5)]
    public GameObject go_buy_mpCoin;
    public UILabel lbl_buy_mpCoin;

    [Space(5)]
    public GameObject go_watch_AD;
    public UILabel lbl_AD_remaining;

    [Space(5)]
    public GameObject go_sale;
    public GameObject go_sale_discount;
    public UILabel lbl_sale;
    public GameObject go_sale_mpcoin;
    public UILabel lbl_sale_time;

    [Space(20)]
    public GameObject go_selected;

    [Space(20)]
    public GenericMenuViewBtn btn_select;
    public GenericMenuViewBtn btn_buy;
    public GenericMenuViewBtn btn_buy_coin;
    public GenericMenuViewBtn btn_ad;
    
    /// <summary>
    /// Set by Init; the parent finds buttons by s_sID and checks lock state with both IDs.
    /// </summary>
    [Space(20)]
    public string s_cID;
    public string s_sID;

    /// <summary>
    /// The sale shown on the badge, or null when there is none; Update uses null to hide the
    /// countdown.
    /// </summary>
    SaleData sale_update;

    #region init

    public void Init(string _cID, string _sID, bool b_selected, Action _selected, Action _buy, Action _ad)
    {
        s_cID = _cID;
        s_sID = _sID;

        tex_char.mainTexture = ResourceController.Instance.GetCharIcon(s_cID, s_sID);
        tex_char.MakePixelPerfect();
        btn_select.s_sfx = "mp_change_btn";
        btn_select.SetCallback(_selected);

        btn_buy.s_sfx = "mp_confirm_btn";
        btn_buy.SetCallback(_buy);

        // Both buy buttons run the same _buy callback.
        btn_buy_coin.s_sfx = "mp_confirm_btn";
        btn_buy_coin.SetCallback(_buy);

        btn_ad.s_sfx = "mp_confirm_btn";
        btn_ad.SetCallback(_ad);

        Refresh(b_selected);
    }

    public void Refresh(bool _selected)
    {
        // show buy
        go_buy.SetActive(false);
        PriceData _price = PriceController.Instance.GetCharSkinPrice(s_cID, s_sID);

        // The buy panel appears only on the selected button and only while the skin is locked; one
        // price row shows, for IAP, AD or MPCoin prices.
        if(_selected && PlayerData.Instance.IsCharSkinLocked(s_cID, s_sID))
        {
            go_buy.SetActive(true);

            go_buy_IAP.SetActive(false);
            go_watch_AD.SetActive(false);
            go_buy_mpCoin.SetActive(false);

            if(_price.type == PriceType.IAP)
            {
                go_buy_IAP.SetActive(true);
                lbl_buy_IAP.text = IAPController.GetInstance().getStoreKitProduct(_price.s_iap).metadata.localizedPriceString;
            }
            else if(_price.type == PriceType.AD)
            {
                go_watch_AD.SetActive(true);
                // Ads still needed: with 5 required and 2 watched, the label reads 3.
                int _remaining = _price.i_adCount - PlayerData.Instance.GetCurrentAdCount(_price.s_adKey);
                lbl_AD_remaining.text = _remaining.ToString();
            }
            else if(_price.type == PriceType.MPCoin)
            {
                go_buy_mpCoin.SetActive(true);
                lbl_buy_mpCoin.text = _price.i_mpCoin.ToString();
            }
        }

        // show sale
        go_sale.SetActive(false);
        sale_update = null;

        // The sale badge does not depend on selection: any locked skin that is on sale shows it.
        if(PlayerData.Instance.IsCharSkinLocked(s_cID, s_sID) && PriceController.Instance.IsSkinOnSale(s_sID))
        {
            sale_update = PriceController.Instance.GetSkinSaleData(s_sID);

            go_sale.SetActive(true);

            go_sale_discount.SetActive(false);
            go_sale_mpcoin.SetActive(false);

            // A discount sale shows its percentage, such as "-25%"; an MPCoin sale shows only its
            // own marker.
            if(sale_update.type == SaleType.Discount)
            {
                go_sale_discount.SetActive(true);

                lbl_sale.text = string.Format("-{0}%", sale_update.f_discount_off_percent);
            }
            else if(sale_update.type == SaleType.MPCoin)
            {
                go_sale_mpcoin.SetActive(true);
            }
        }

        Utils.SetActive(go_selected, _selected);
    }

    public void UnlockedSkin()
    {
        // Called after a purchase, so the button is redrawn as the selected one.
        Refresh(true);
    }

    #endregion

    #region listeners

    public void addListeners()
	{
		
    }

    public void removeListeners()
	{
		
    }

    #endregion

    #region unity

    void Awake()
	{
		
    }

	// Use this for initialization
	void Start () 
	{
        addListeners();
	}

    void OnDestroy()
    {
        removeListeners();
    }

	// Update is called once per frame
	void Update () 
    {
        if(sale_update == null)
        {
            Utils.Enable(lbl_sale_time, false);
        }
        else
        {
            // Uses the same units as the parent's unlock-sale timer: over 24 hours shows whole
            // days, otherwise hours, and below one hour minutes.
            TimeSpan t = TimeSpan.FromSeconds(sale_update.d_endTime - TimeController.Instance.d_currentTime);
            if(t.TotalHours > 24)
            {
                Utils.Enable(lbl_sale_time, true);
                lbl_sale_time.text = string.Format("{0}d", (int)t.TotalDays);
            }
            else if(t.Hours > 0)
            {
                Utils.Enable(lbl_sale_time, true);
                lbl_sale_time.text = string.Format("{0}hr", t.Hours);
            }
            else
            {
                Utils.Enable(lbl_sale_time, true);
                lbl_sale_time.text = string.Format("{0}m", t.Minutes);
            }

            // Hides the badge once the skin is no longer on sale.
            Utils.SetActive(go_sale, PriceController.Instance.IsSkinOnSale(s_sID));
        }
	}
    #endregion

    #region debug

    [ContextMenu("Debug")]
    void d_debug()
    {
        tex_char.MakePixelPerfect();
    }

    #endregion
}
