/*
 * Builds and drives the shop screen, either as one older table or, when useNewVerison is set, as
 * separate bundle, ad and coin-pack grids. RefreshList destroys the previous buttons, reads
 * product ID lists from remote config with built-in defaults, instantiates a button per shown
 * product plus ad and close buttons, and records each in four parallel lists. LateUpdate uses
 * those lists for arrow-key selection, highlight, scrolling and Enter while the IAP view is
 * showing. OnBeginShow hides the template buttons and rebuilds on every show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using Ixnonia;

public class ShopComponent : GenericMenuViewComponent
{
	/// <summary>
	/// Index of the keyboard-selected button, -1 for none. The entries at one index in l_btns,
	/// l_mats, l_sprs and l_trans describe the same button, so every add must go to all four in the
	/// same order.
	/// </summary>
	int i_current = -1;
	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix> ();
	List<UISprite> l_sprs = new List<UISprite> ();
	List<Transform> l_trans = new List<Transform> ();

	[Space(20f)]
	public UIScrollView	scroll;
	public UITable		table;

	[Space(20f)]
	public ShopPackageBtn btn_bundle;
	public ShopBtn		  btn_IAP;

	[Space(20f)]
	public GameObject	btn_AD;
	public UISprite		spr_gem;

	#region NEW SHOP

	[Space(20f)]
	public GenericMenuViewBtn btn_close;
	static System.Action dcs;
	static System.Action dct;



	public bool useNewVerison;
	public bool useOfferWall;

	public UIScrollView scroll_new;
	public UITable table_new;

	public GameObject 	go_bundle;
	public ShopPackageBtn btn_bundle_new;
	public UIGrid grid_bundle;

	public GameObject 	go_iap;
	public ShopBtn		  btn_IAP_new;
	public UIGrid grid_IAP;

	public GameObject 	go_ads;
	public GameObject btn_AD_new;
	public GameObject btn_OfferWall;
	public UIGrid grid_ads;
	public UISprite		spr_gem_new;

	public GenericMenuViewBtn btn_close_new;
	#endregion


	/// <summary>
	/// Rebuilds every shop button from scratch; Refresh and OnBeginShow reset the scroll panel
	/// after calling it.
	/// </summary>
	void RefreshList(){

		if (!useNewVerison) {
			NGUITools.DestroyChildren (table.transform);
		} else {
			NGUITools.DestroyChildren (grid_bundle.transform);
			NGUITools.DestroyChildren (grid_IAP.transform);
			NGUITools.DestroyChildren (grid_ads.transform);
		}



		l_btns.Clear ();
		l_mats.Clear ();
		l_sprs.Clear ();
		l_trans.Clear ();
		// Selection is reset with the lists, since old indices would point at destroyed buttons.
		i_current = -1;


		List<string>	l_bundles_default = new List<string>{
			"bundle1",
			"bundle2",
			"bundle3",
			"headstartBuilding",
			"doubleGem",
			"freeItemTwoTimes",
			"freeItemTwoTimesUpgrade",
			"freeItemFiveTimes"
		};

		List<string> l_bundles = l_bundles_default;
		// A non-null remote string under shopIAP_bundle replaces the defaults entirely and is
		// parsed as a JSON array of IDs, e.g. ["bundle2","doubleGem"] offers only those two, in
		// that order, still subject to CanShowBundle.
		string s_cloudData = AppConfigController.GetInstance ().getCustomData<string> ("shopIAP_bundle");
		if (s_cloudData != null) {
			l_bundles = JsonConvert.DeserializeObject<List<string>> (s_cloudData);
		}

		if (!useNewVerison) {

			for (int i = 0; i < l_bundles.Count; i++) {

				// The store product is not null-checked here; ShopPackageBtn.Init reads its price
				// only when a bundle resource entry exists.
				if (GameUtils.CanShowBundle (l_bundles [i])) {
					ShopPackageBtn go_IAP = Utils.InstantiateTo<ShopPackageBtn> (table.transform, btn_bundle, true);

					InAppPurchaseInfo _info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (l_bundles [i]);
					Product prod = IAPController.GetInstance ().getStoreKitProductByID (_info.ID);

					go_IAP.Init (_info, prod, delegate {
						UIController.Instance.Shop_IAP_Bundle (_info.productIdentifier);
					}, _info.f_percent_off > 0);

					l_btns.Add (go_IAP.btn);
					l_mats.Add (KeyboardMatrix.Vertical ());
					l_sprs.Add (go_IAP.btn.GetComponent<UISprite> ());
					// For bundles the scroll target is the description texture rather than the
					// button sprite.
					l_trans.Add (go_IAP.tex_desc.transform);
				}


			}


			// In the editor the ad button is always added; on devices only when an incentivized ad
			// is available.
			if (Application.isEditor || AdsController.Instance.CanShowIncentivizedAd ()) {
				Transform go_AD = Utils.InstantiateTo<Transform> (table.transform, btn_AD.transform, true);
				go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).SetCallback (UIController.Instance.Shop_WatchAD);

				l_btns.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true));
				l_mats.Add (KeyboardMatrix.Vertical ());
				l_sprs.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).GetComponent<UISprite> ());
				l_trans.Add (l_sprs [l_sprs.Count - 1].transform);

			}

			l_bundles_default = new List<string>{
			
				"coinPack1",
				"coinPack2",
				"coinPack3",
				"coinPack4"
			};

			l_bundles = l_bundles_default;
			s_cloudData = AppConfigController.GetInstance ().getCustomData<string> ("shopIAP_gem");
			if (s_cloudData != null) {
				l_bundles = JsonConvert.DeserializeObject<List<string>> (s_cloudData);
			}

			// Coin packs use their own remote key shopIAP_gem; IDs with no store product are
			// skipped, so fewer buttons than configured IDs can appear.
			for (int i = 0; i < l_bundles.Count; i++) {
				InAppPurchaseInfo _info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (l_bundles [i]);
				Product prod = IAPController.GetInstance ().getStoreKitProductByID (_info.ID);


				if (prod == null) {
					continue;
				}

				ShopBtn _shopBtn = Utils.InstantiateTo<ShopBtn> (table.transform, btn_IAP, true);

				_shopBtn.Init (_info, prod, delegate {
					UIController.Instance.Shop_IAP (_info.productIdentifier);
				}, _info.f_percent_off > 0);



				l_btns.Add (_shopBtn.btn);
				l_mats.Add (KeyboardMatrix.Vertical ());
				l_sprs.Add (_shopBtn.btn.GetComponent<UISprite> ());
				l_trans.Add (l_sprs [l_sprs.Count - 1].transform);
			}

			// The close button is appended last, so its index is always l_btns.Count - 1; the
			// Down-arrow check in LateUpdate relies on that.
			l_btns.Add (btn_close);
			l_mats.Add (KeyboardMatrix.Vertical ());
			l_sprs.Add (btn_close.GetComponentInChildren<UISprite> ());
			l_trans.Add (l_sprs [l_sprs.Count - 1].transform);

			table.repositionNow = true;
		} else {
			List<string> bundleAdded = new List<string> ();
			for (int i = 0; i < l_bundles.Count; i++) {

				if (GameUtils.CanShowBundle (l_bundles [i])) {
					if (!bundleAdded.Contains (l_bundles [i])) {
						bundleAdded.Add (l_bundles [i]);
					}
					ShopPackageBtn go_IAP = Utils.InstantiateTo<ShopPackageBtn> (grid_bundle.transform, btn_bundle_new, true);

					InAppPurchaseInfo _info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (l_bundles [i]);
					Product prod = IAPController.GetInstance ().getStoreKitProductByID (_info.ID);

					go_IAP.Init (_info, prod, delegate {
						UIController.Instance.Shop_IAP_Bundle (_info.productIdentifier);
					}, _info.f_percent_off > 0);

					l_btns.Add (go_IAP.btn);
					l_mats.Add (KeyboardMatrix.Vertical ());
					l_sprs.Add (go_IAP.spr_bg);
					l_trans.Add (go_IAP.spr_bg.transform);
				}
			}

			go_bundle.SetActive (bundleAdded.Count > 0);

			if (Application.isEditor || AdsController.Instance.CanShowIncentivizedAd ()) {
				Transform go_AD = Utils.InstantiateTo<Transform> (grid_ads.transform, btn_AD_new.transform, true);
				go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).SetCallback (UIController.Instance.Shop_WatchAD);

				l_btns.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true));
				l_mats.Add (KeyboardMatrix.Vertical ());
				l_sprs.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).GetComponentInChildren<UISprite> ());
				l_trans.Add (l_sprs [l_sprs.Count - 1].transform);

			}
			if (useOfferWall) {

				if (Application.isEditor || AdsController.Instance.CanShowIncentivizedAd ()) {
					Transform go_AD = Utils.InstantiateTo<Transform> (grid_ads.transform, btn_OfferWall.transform, true);
					// The offer-wall button gets the same Shop_WatchAD callback as the ad button.
					go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).SetCallback (UIController.Instance.Shop_WatchAD);

					l_btns.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true));
					l_mats.Add (KeyboardMatrix.Vertical ());
					l_sprs.Add (go_AD.GetComponentInChildren<GenericMenuViewBtn> (true).GetComponentInChildren<UISprite> ());
					l_trans.Add (l_sprs [l_sprs.Count - 1].transform);

				}
			}
			// Unlike the button checks above, section visibility ignores the editor case, so in
			// the editor ad buttons can be created inside a hidden section.
			go_ads.SetActive (AdsController.Instance.CanShowIncentivizedAd ());


			l_bundles_default = new List<string>{

				"coinPack1",
				"coinPack2",
				"coinPack3",
				"coinPack4"
			};

			l_bundles = l_bundles_default;
			s_cloudData = AppConfigController.GetInstance ().getCustomData<string> ("shopIAP_gem");
			if (s_cloudData != null) {
				l_bundles = JsonConvert.DeserializeObject<List<string>> (s_cloudData);
			}


			for (int i = 0; i < l_bundles.Count; i++) {
				InAppPurchaseInfo _info = PlatformSettings.currentPlatform.getInAppPurchaseInfoByID (l_bundles [i]);
				Product prod = IAPController.GetInstance ().getStoreKitProductByID (_info.ID);


				if (prod == null) {
					continue;
				}

				ShopBtn _shopBtn = Utils.InstantiateTo<ShopBtn> (grid_IAP.transform, btn_IAP_new, true);

				_shopBtn.Init (_info, prod, delegate {
					UIController.Instance.Shop_IAP (_info.productIdentifier);
				}, _info.f_percent_off > 0);


				l_btns.Add (_shopBtn.btn);
				l_mats.Add (KeyboardMatrix.Vertical ());
				l_sprs.Add (_shopBtn.btn.GetComponentInChildren<UISprite> ());
				l_trans.Add (l_sprs [l_sprs.Count - 1].transform);
			}
			// Visibility depends on the configured coin-pack count, not on how many buttons were
			// created after the null-product skip.
			go_iap.SetActive (l_bundles.Count > 0);

			l_btns.Add (btn_close_new);
			l_mats.Add (KeyboardMatrix.Vertical ());
			l_sprs.Add (btn_close_new.GetComponentInChildren<UISprite> ());
			l_trans.Add (l_sprs [l_sprs.Count - 1].transform);

			// Each grid lays out its children on its next update; the outer table and scroll view
			// are reset 0.3 s later by repositionTable, once the grids have laid out.
			grid_ads.repositionNow = true;
			grid_IAP.repositionNow = true;
			grid_bundle.repositionNow = true;

			Invoke ("repositionTable", 0.3f);

		}
	}

	/// <summary>
	/// Invoked by name from RefreshList, so renaming it silently breaks that delayed call.
	/// </summary>
	public void repositionTable(){
		Debug.Log ("reposition");
		table_new.Reposition ();
		scroll_new.ResetPosition ();
	}

	/// <summary>
	/// Rebuilds the buttons, then resets the scroll panel that parents the active layout's table.
	/// </summary>
	public void Refresh(){
		RefreshList ();

		if (!useNewVerison) {
			Utils.ResetScroll (table.transform.parent.GetComponent<UIPanel> ());
		} else {
			Utils.ResetScroll (table_new.transform.parent.GetComponent<UIPanel> ());
		}
	}

	/// <summary>
	/// Template buttons stay in the scene as sources for InstantiateTo and are hidden first; then
	/// the list is rebuilt and close is bound to UIController.Back.
	/// </summary>
	protected override void OnBeginShow () {
		base.OnBeginShow ();

		if (!useNewVerison) {

			spr_gem.spriteName = "icon_gem";
			spr_gem.MakePixelPerfect ();


			btn_AD.gameObject.SetActive (false);

			btn_IAP.gameObject.SetActive (false);
			btn_bundle.gameObject.SetActive (false);

			RefreshList ();
			Utils.ResetScroll (table.transform.parent.GetComponent<UIPanel> ());

			btn_close.SetCallback (delegate {
				UIController.Instance.Back ();
			});

		} else {
			#region NEWVERSION

			btn_AD_new.gameObject.SetActive (false);
			btn_OfferWall.gameObject.SetActive (false);
			btn_IAP_new.gameObject.SetActive (false);
			btn_bundle_new.gameObject.SetActive (false);

			RefreshList ();
			Utils.ResetScroll (table_new.transform.parent.GetComponent<UIPanel> ());

			btn_close_new.SetCallback (delegate {
				UIController.Instance.Back ();
			});

			#endregion
		}
		
	}

	

	/// <summary>
	/// Keyboard handling runs only while this component shows and the current view lists IAP among
	/// its showing components.
	/// </summary>
	public void LateUpdate(){

		if (!isShowing)
			return;

		if (UIController.Instance == null)
			return;
		
		if (!UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView ().Contains ("IAP")) {
			return;
		}

		//back
		if(UIController.Instance.LateUpdate_BackBtn(UIView.IAP)){
			UIController.Instance.Back();
		}

		// Highlight uses last frame's selection, before Validate and this frame's arrows change
		// it: the selected sprite gets gamma 1.1, the rest 1.
		for (int i = 0; i < l_sprs.Count; i++) {
			l_sprs [i].gammaCorrection = i == i_current ? 1.1f : 1f;
		}
		i_current = KeyboardMatrix.Validate (i_current, l_btns, l_mats);
		// With no selection, the first arrow press only picks a button via KeyboardMatrix.Any and
		// does not also move.
		if (i_current == -1) {
			if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.RightArrow) || Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow)) {
				i_current = KeyboardMatrix.Any (l_btns, l_mats);
			}
		} else {
			//navigation
			UIScrollView _scroll = useNewVerison ? scroll_new : scroll;
			UITable _table = useNewVerison ? table_new : table;
			if(Input.GetKeyDown(KeyCode.UpArrow)){
				i_current = KeyboardMatrix.Up (i_current, l_btns, l_mats);

				// Maps the table position into scroll-view local space, adds the panel clip
				// offset, maps back to world space through the panel, and passes that point with
				// the selected item's position to CenterWithinPanel.
				Vector3 targ = _scroll.panel.transform.TransformPoint(_scroll.transform.InverseTransformPoint (_table.transform.position) + new Vector3 (_scroll.panel.clipOffset.x, _scroll.panel.clipOffset.y, 0));
				Utils.CenterWithinPanel (l_trans [i_current].transform.position, targ, _scroll, false);
			}
			if (Input.GetKeyDown(KeyCode.DownArrow)){
				i_current = KeyboardMatrix.Down (i_current, l_btns, l_mats);

				Vector3 targ = _scroll.panel.transform.TransformPoint(_scroll.transform.InverseTransformPoint (_table.transform.position) + new Vector3 (_scroll.panel.clipOffset.x, _scroll.panel.clipOffset.y, 0));
				// Moving down onto the close button, always last, skips the scroll.
				if (i_current != l_btns.Count - 1) {
					Utils.CenterWithinPanel (l_trans [i_current].transform.position, targ, _scroll, false);
				}
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow)){
				i_current = KeyboardMatrix.Left (i_current, l_btns, l_mats);
			}
			if(Input.GetKeyDown(KeyCode.RightArrow)){
				i_current = KeyboardMatrix.Right (i_current, l_btns, l_mats);
			}

			if (i_current >= 0) {
				if (UIController.Instance.LateUpdate_EnterBtn (UIView.IAP)) {
					l_btns [i_current].a_callback.Invoke ();
				}
			}
		}
	}

	[ContextMenu("Debug")]
	void	 d_debug () {
	}
}
