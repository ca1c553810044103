/*
 * Fills a bundle purchase button. With no bundle resource entry for the ID it blanks the
 * description and textures and sends clicks to the bundle routine; otherwise it loads title and
 * per-language description textures from Resources under IAP/, sets background, description, price
 * and purchase callback, and binds an info button that shows the description in a popup.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using Ixnonia;

public class ShopPackageBtn: MonoBehaviour
{

	public UITexture tex_title;
	public UITexture tex_desc;
	public UISprite spr_title;
	public UISprite	spr_bg;
	public UILabel lbl_desc;
	[Space(20f)]
	public UILabel	lbl_price;

	public GenericMenuViewBtn btn;

	public UILabel	lbl_d;

	public GenericMenuViewBtn genMenuBtn;

	/// <summary>
	/// Stored by Init so showinfo can look up the bundle entry later; showinfo needs Init to have
	/// run first.
	/// </summary>
	InAppPurchaseInfo info;
	public void Init(InAppPurchaseInfo _info, Product _prod, Action _callback, bool _offer = false){
		info = _info;
		ResourceController.IAPBundleEntry _entry = ResourceController.Instance.GetBundle (_info.ID);
		if (_entry == null) {
			if (lbl_desc != null) {
				lbl_desc.text= string.Empty;
			}
			if (tex_title != null) {
				tex_title.enabled = false;
			}
			if (tex_desc != null) {
				tex_desc.enabled = false;
			}

			// On this path the passed _callback, the price and _prod are all unused; clicks call
			// Shop_IAP_Bundle_routine with the product identifier.
			btn.SetCallback (delegate {
				UIController.Instance.Shop_IAP_Bundle_routine(_info.productIdentifier);
			});
			return;
			
		}

		if (tex_title != null) {
			tex_title.enabled = true;
		}
		if (tex_desc != null) {
			tex_desc.enabled = true;
		}

		if (tex_title != null) {
			tex_title.mainTexture = Resources.Load ("IAP/" + _entry.s_tex_path, typeof(Texture2D)) as Texture2D;
		}

		if (tex_desc != null) {
			// The path is IAP/ plus the sprite name plus a suffix for the current
			// Localization.language, so each language looks up its own texture.
			tex_desc.mainTexture = Resources.Load ("IAP/" + _entry.s_sprName + Utils.LangToSuffix (Localization.language), typeof(Texture2D)) as Texture2D;
		}

		if (tex_desc != null) {
			tex_desc.MakePixelPerfect ();
		}

		if (spr_bg != null) {
			spr_bg.spriteName = _entry.s_bg_sprName;
		}
		if (spr_bg != null) {
			spr_bg.MakePixelPerfect ();
		}

		if (lbl_desc != null) {
			lbl_desc.text = Localization.Get(_entry.s_desc);
		}


		lbl_price.text = _prod.metadata.localizedPriceString;
		btn.SetCallback (_callback);

		genMenuBtn.SetCallback (delegate {
			UIController.Instance.NewPopup(Localization.Get(_entry.s_desc), NGUIText.Alignment.Left);
		});

		if (lbl_d != null) {
			lbl_d.text = _info.productIdentifier;
		}
	}

	public void showinfo(){
		ResourceController.IAPBundleEntry _entry = ResourceController.Instance.GetBundle (info.ID);
		UIController.Instance.NewPopup(Localization.Get(_entry.s_desc), NGUIText.Alignment.Left);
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
