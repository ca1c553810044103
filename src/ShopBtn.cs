/*
 * Fills one purchase button from a purchase info record and its store product: gem icon, bundle
 * background when a bundle entry exists, amount, localized price, click callback and the offer
 * badge toggled by _offer.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class ShopBtn: MonoBehaviour
{

	public UISprite		spr_bg;
	public	UISprite	spr_gem;
	public UILabel		lbl_gem;
	public UILabel	    lbl_price;
	public GenericMenuViewBtn btn;
	public GameObject go_offer;
	public UILabel lbl_d;

	public void Init(InAppPurchaseInfo _info, Product _prod, Action _callback, bool _offer = false){
		ResourceController.IAPBundleEntry _entry = ResourceController.Instance.GetBundle (_info.ID);


		if (spr_gem != null) {
			spr_gem.spriteName = "icon_gem";
			spr_gem.MakePixelPerfect ();
		}

		if (spr_bg != null && _entry != null) {
			spr_bg.spriteName = _entry.s_bg_sprName;
		}
			
		if (lbl_gem != null) {
			lbl_gem.text = _info.amount.ToString();
		}




		// Unlike the optional widgets above, lbl_price, btn and go_offer are used without null
		// checks, and _prod must be non-null.
		lbl_price.text = _prod.metadata.localizedPriceString;
		btn.SetCallback (_callback);
		go_offer.SetActive (_offer);
		if (lbl_d != null) {
			lbl_d.text = _info.productIdentifier;
		}
	}

	public void 	addListeners(){}
	public void		removeListeners(){}

	void Awake(){}
	void Start () {addListeners();}
	void OnDestroy () {removeListeners();}
	void Update () {}

	[ContextMenu("Debug")]
	void	 d_debug () {
	}
}
