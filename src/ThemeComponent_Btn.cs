/*
 * Shows one theme's action panel as coming soon, select, or buy, and is also reused as the buy-all
 * button. The Init methods set the state flags and visible groups. InitBuy and InitBuyAll read
 * sale data from PriceController and prices from IAPController, and switch to a pending state when
 * the store product is missing. Update polls every frame: it re-runs the matching Init when a sale
 * appears, when a pending product may now exist, or when a timed sale ends, and it refreshes the
 * countdown labels.
 */
using UnityEngine;
using Ixnonia;
using System;
using DG.Tweening;

public class ThemeComponent_Btn : MonoBehaviour {
	public static ThemeComponent_Btn Instance { get; private set; }

	public string s_theme;

	[Space(20)]
	public GameObject go_soon;

	[Space(20)]
	public GameObject go_select;
	public GenericMenuViewBtn btn_select;
	public UISprite spr_select;

	[Space(20)]
	public GameObject go_buy;
	public UILabel lbl_iap;
	public UILabel lbl_coin;
	public GenericMenuViewBtn btn_iap;
	public GenericMenuViewBtn btn_coin;
	public UISprite spr_iap;
	public UISprite spr_coin;

	[Space(20)]
	public GameObject go_sale; // shared with allTheme
	public UILabel lbl_sale;
	public UILabel lbl_saleTimeLimit;
	public ThemeDiscountInfo discountInfo;
	public UITable table_sale;

	[Space(20)]
	public GameObject go_sale_coin;
	public UILabel lbl_sale_coin;
	public UILabel lbl_saleTimeLimit_coin;
	public ThemeDiscountInfo discountInfo_coin;
	public UITable table_sale_coin;

	[Space(20)]
	public GameObject ps_bought;

	[Space(20)]
	public GenericMenuViewBtn btn_back;
	public UISprite spr_back;
	public GenericMenuViewBtn btn_prev;
	public GenericMenuViewBtn btn_next;

	[Space(20)]
	public UILabel lbl_theme;
	public UILabel lbl_theme_desc;

	/// <summary>
	/// Stored so that Update can re-run InitBuy or InitBuyAll with the same actions.
	/// </summary>
	private Action a_iap = null; 
	private Action a_coin = null;

	/// <summary>
	/// Update branches on these flags to decide which Init to retry.
	/// </summary>
	private bool b_pendingIAP = false;
	private bool b_pendingIAP_all = false;
	private bool b_owned = false;
	private bool b_soon = false;
	private bool b_buyable = false;
	private bool b_buyable_all = false;

	/// <summary>
	/// b_pendingIAP is left unchanged, so InitBuy can mark a product pending and then show this
	/// state while Update keeps retrying.
	/// </summary>
	public void InitSoon() {
		b_soon = true;
		b_owned = false;
		b_buyable = false;
		b_buyable_all = false;

		go_select.SetActive(false);
		go_buy.SetActive(false);
		go_soon.SetActive(true);
	}

	public void InitSelect(Action _a) {
		b_soon = false;
		b_owned = true;
		b_pendingIAP = false;
		b_pendingIAP_all = false;
		b_buyable = false;
		b_buyable_all = false;

		go_soon.SetActive(false);
		go_select.SetActive(true);
		btn_select.SetCallback(_a);
		go_buy.SetActive(false);
	}

	/// <summary>
	/// When an IAP sale is active, the store lookup uses the _sale product, otherwise the plain
	/// one. If the store lacks it, the panel falls back to soon with b_pendingIAP set and stops
	/// before the coin price is set.
	/// </summary>
	public void InitBuy(Action _a_iap, Action _a_coin) {
		b_buyable = true;
		b_buyable_all = false;
		b_soon = false;
		b_owned = false;
		b_pendingIAP = false;
		b_pendingIAP_all = false;

		go_soon.SetActive(false);

		a_iap = _a_iap;
		a_coin = _a_coin;

		go_select.SetActive(false);
		go_buy.SetActive(true);

		go_sale.SetActive(false);
		if(PriceController.Instance.IsThemeOnSale_IAP(s_theme)) {
			go_sale.SetActive(true);

			if(!IAPController.GetInstance().hasStoreKitProductByID("theme_" + s_theme + "_sale")) {
				// not found product, wait later
				b_pendingIAP = true;
				InitSoon();
				return;
			}

			b_pendingIAP = false;
			lbl_iap.text = IAPController.GetInstance().getStoreKitProductByID("theme_" + s_theme + "_sale").metadata.localizedPriceString;

			discountInfo = PriceController.Instance.GetThemeDiscountInfo_IAP(s_theme);
			// The percentage is truncated to an int, so 33.7 is shown as -33%.
			lbl_sale.text = string.Format("-{0}%", (int)discountInfo.f_priceOff_pc);

			lbl_saleTimeLimit.gameObject.SetActive(!discountInfo.b_forever);

			if(table_sale != null) {
				table_sale.repositionNow = true;
			}
		} else {
			go_sale.SetActive(false);

			if(!IAPController.GetInstance().hasStoreKitProductByID("theme_" + s_theme)) {
				// not found product, wait later
				b_pendingIAP = true;
				InitSoon();
				return;
			}

			b_pendingIAP = false;
			lbl_iap.text = IAPController.GetInstance().getStoreKitProductByID("theme_" + s_theme).metadata.localizedPriceString;
		}

		if(PriceController.Instance.IsThemeOnSale_Coin(s_theme)) {
			go_sale_coin.SetActive(true);

			discountInfo_coin = PriceController.Instance.GetThemeDiscountInfo_Coin(s_theme);
			// Coin price is cost × (1 − percent/100), truncated to an int. For example, a cost of
			// 10000 at 25% off gives 7500, shown with group separators.
			lbl_coin.text = ((int)((1f - discountInfo_coin.f_priceOff_pc * 0.01f) * GameSettings.Instance.i_cost_theme)).ToString("#,#");
			lbl_sale_coin.text = string.Format("-{0}%", (int)discountInfo_coin.f_priceOff_pc);

			lbl_saleTimeLimit_coin.gameObject.SetActive(!discountInfo_coin.b_forever);

			if(table_sale_coin != null) {
				table_sale_coin.repositionNow = true;
			}
		} else {
			go_sale_coin.SetActive(false);
			lbl_coin.text = GameSettings.Instance.i_cost_theme.ToString("#,#");;
		}

		btn_iap.SetCallback(_a_iap);
		btn_coin.SetCallback(_a_coin);
	}

	/// <summary>
	/// If the product is missing, the buy group is hidden and the price reads "-", while the sale
	/// block keeps whatever was set above.
	/// </summary>
	public void InitBuyAll(Action _a_iap) {
		b_soon = false;
		b_owned = false;
		b_pendingIAP = false;
		b_pendingIAP_all = false;
		b_buyable = false;
		b_buyable_all = true;

		if(PriceController.Instance.IsThemeOnSale_IAP("ALL")) {
			go_sale.SetActive(true);

			discountInfo = PriceController.Instance.GetThemeDiscountInfo_IAP("ALL");
			lbl_sale.text = string.Format("-{0}%", (int)discountInfo.f_priceOff_pc);

			lbl_saleTimeLimit.gameObject.SetActive(!discountInfo.b_forever);

			table_sale.repositionNow = true;
		} else {
			go_sale.SetActive(false);
		}

		a_iap = _a_iap;

		if(!IAPController.GetInstance().hasStoreKitProductByID("theme_ALL")) {
			// not found product, wait later
			b_pendingIAP_all = true;

			go_buy.SetActive(false);
			lbl_iap.text = "-";

			return;
		}

		b_pendingIAP_all = false;

		go_buy.SetActive(true);
		lbl_iap.text = IAPController.GetInstance().getStoreKitProductByID("theme_ALL").metadata.localizedPriceString;
		btn_iap.SetCallback(_a_iap);
	}

	/// <summary>
	/// Plays the bought particles after 0.5 seconds, and only when the current state is neither
	/// soon nor owned.
	/// </summary>
	public void Bought() {
		if(!b_soon && !b_owned) {
			// just bought, play some animations
			DOTween.Sequence().AppendInterval(0.5f).AppendCallback(()=>{
				Utils.PlayPS(ps_bought);
			});
		}
	}

	public void addListeners() {

	}
	public void removeListeners() {

	}

	void Awake() {

	}
	void Start() {
		this.addListeners();
	}
	void OnDestroy() {
		this.removeListeners();
	}

	/// <summary>
	/// First this re-inits when a sale exists that isn't shown yet. The pending flags then retry
	/// the Init every frame until the product exists.
	/// </summary>
	void Update() {
		if(b_buyable_all) {
			// fecth sale data
			if(!go_sale.activeInHierarchy && PriceController.Instance.IsThemeOnSale_IAP("ALL")) {
				this.InitBuyAll(a_iap);
			}
		} else if(b_buyable) {
			// fetch sale data
			if(!go_sale.activeInHierarchy && PriceController.Instance.IsThemeOnSale_IAP(s_theme)) {
				this.InitBuy(a_iap, a_coin);
			}

			if(!go_sale_coin.activeInHierarchy && PriceController.Instance.IsThemeOnSale_Coin(s_theme)) {
				this.InitBuy(a_iap, a_coin);
			}
		}

		if(b_pendingIAP_all) {
			this.InitBuyAll(a_iap);
		} else if(b_pendingIAP) {
			this.InitBuy(a_iap, a_coin);
		}

		// Time left is d_to minus d_currentTime in seconds. More than 24 hours shows whole days,
		// otherwise the hours part, otherwise minutes; for example 50 hours shows 2d, 5h40m shows
		// 5hr and 40m shows 40m. Once d_to passes, the matching Init runs again to pick up the
		// current price data.
		if(go_sale.activeInHierarchy) {
			// check discount status
			if(!discountInfo.b_forever) {
				// check time limit
				if(discountInfo.d_to > TimeController.Instance.d_currentTime) {
					// still in sale
					TimeSpan span =	TimeSpan.FromSeconds(discountInfo.d_to - TimeController.Instance.d_currentTime);
					if(span.TotalHours > 24) {
						lbl_saleTimeLimit.Enable(true);
						lbl_saleTimeLimit.text = string.Format("{0}d", (int)span.TotalDays);
					} else if(span.Hours > 0) {
						lbl_saleTimeLimit.Enable(true);
						lbl_saleTimeLimit.text = string.Format("{0}hr", span.Hours);
					} else {
						lbl_saleTimeLimit.Enable(true);
						lbl_saleTimeLimit.text = string.Format("{0}m", span.Minutes);
					}
				} else {
					// over discount time
					if(b_buyable_all) {
						this.InitBuyAll(a_iap);
					} else if(b_buyable) {
						this.InitBuy(a_iap, a_coin);
					}
				}
			}
		}

		// The same countdown runs for the coin sale, using its own discount info and label.
		if(go_sale_coin.activeInHierarchy) {
			// check discount status
			if(!discountInfo_coin.b_forever) {
				// check time limit
				if(discountInfo_coin.d_to > TimeController.Instance.d_currentTime) {
					// still in sale
					TimeSpan span =	TimeSpan.FromSeconds(discountInfo_coin.d_to - TimeController.Instance.d_currentTime);
					if(span.TotalHours > 24) {
						lbl_saleTimeLimit_coin.Enable(true);
						lbl_saleTimeLimit_coin.text = string.Format("{0}d", (int)span.TotalDays);
					} else if(span.Hours > 0) {
						lbl_saleTimeLimit_coin.Enable(true);
						lbl_saleTimeLimit_coin.text = string.Format("{0}hr", span.Hours);
					} else {
						lbl_saleTimeLimit_coin.Enable(true);
						lbl_saleTimeLimit_coin.text = string.Format("{0}m", span.Minutes);
					}
				} else {
					// over discount time
					if(b_buyable_all) {
						this.InitBuyAll(a_iap);
					} else if(b_buyable) {
						this.InitBuy(a_iap, a_coin);
					}
				}
			}
		}
	}

	[ContextMenu("Debug")]
	void d_debug() {

	}
}
