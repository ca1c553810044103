/*
 * One cell of the building shop. It shows a building level, its price or an ad badge, a background
 * that shows whether it can be bought, and a preview from the GalleryInfoComponent prefab list.
 * Each Init keeps the existing preview unless the level or theme changed; otherwise it builds a
 * new one, waiting briefly through MainThreadCall when the gallery cannot be found yet. A click
 * plays a sound and passes the ad-availability flag recorded at Init to the data's OnBuy callback.
 */
using Ixnonia;
using UnityEngine;

public class CMBuyBuildingCell : MonoBehaviour {
  private System.Action<bool> _a_c;
  [SerializeField]
  string str_canBuy;
  [SerializeField]
  string str_canNotBuy;
  [SerializeField]
  UISprite spr_bg;
  [SerializeField]
  Transform tr_buildParent;
  [SerializeField]
  UILabel lbl_buildlevel;
  [SerializeField]
  UILabel lbl_buycost;
  [SerializeField]
  GameObject go_buy;
  [SerializeField]
  GameObject go_ad;
  [SerializeField]
  GameObject btn_Click;

  TileView tv_building;
  /// <summary>
  /// Theme and level the current preview was built for; a mismatch on Init replaces it.
  /// </summary>
  string lastTheme;
  int lastLevel;
  bool _canBuy;
  bool _canShowAD;

  GalleryInfoComponent galleryInfo;

  // Use this for initialization
  void Awake () {
    if (btn_Click)
      UIEventListener.Get (btn_Click).onClick += OnClickCell;
  }

  void OnClickCell (GameObject go) {
    if (_canBuy) {
      AudioSet.playGenericSFX ();
    } else {
      AudioSet.playSFX ("move_blocked");
    }
    // Passes whether an ad was available at Init time, not at click time.
    Utils.Callback (_a_c, _canShowAD);
  }

  internal void Init (BuildShopCellData data) {
    if (lbl_buildlevel)
      lbl_buildlevel.text = $"Lv.{data.level}";

    _canBuy = data.CanBuy ();
    _canShowAD = AdsController.Instance.CanShowIncentivizedAd ();

    // The ad badge needs an ad item that is buyable with an ad available, and the buy badge needs
    // a buyable item with no ad or no ad available, so the two never show together.
    if (go_ad) go_ad.SetActive (data.isAd && _canBuy && _canShowAD);

    if (go_buy) go_buy.SetActive ((!data.isAd || !_canShowAD) && _canBuy);

    // The price text is written only for items that are not ad items.
    if (!data.isAd && lbl_buycost)
      lbl_buycost.text = $"x{data.CurPrice()}";

    if (spr_bg)
      spr_bg.spriteName = _canBuy ? str_canBuy : str_canNotBuy;

    _a_c = data.OnBuy;

    if (tv_building != null) {
      if (lastLevel != data.level || lastTheme != ThemeController.Instance.s_theme) {
        Destroy (tv_building.gameObject);
        tv_building = null;
      }
    }

    if (!tv_building) {

      galleryInfo = FindObjectOfType<GalleryInfoComponent>();
      System.Action post = () => {
        try {
          // The prefab list is indexed by level - 1; a failure is logged with the list size and
          // index instead of being thrown.
          TileView tv = Instantiate(galleryInfo.l_prefabs[data.level - 1]);
          Utils.SetParentAndResetLocalTransform(tr_buildParent, tv.transform, true, true);
          tv_building = tv;
          UI2DSprite[] uis = tv_building.GetComponentsInChildren<UI2DSprite>();
          // Raising each building sprite's depth by 10 draws it above the cell's own widgets.
          foreach (UI2DSprite ui in uis)
            ui.depth += 10;
          lastTheme = ThemeController.Instance.s_theme;
          lastLevel = data.level;
        }
        catch (System.Exception e){
          Debug.LogError(e);
          Debug.LogErrorFormat("prefab count:{0},dataindex:{1}", galleryInfo.l_prefabs.Count, data.level - 1);
        }
      };
      if (!tr_buildParent) {
        Debug.LogError("no tr_buildParent");
      } else if (!galleryInfo) {
        // Searches again after 0.1 s and tries the build at 0.15 s; tv_building stays null for the
        // rest of this call, so the level-based layout below applies.
        MainThreadCall.SafeWaitCallback(() => { galleryInfo = FindObjectOfType<GalleryInfoComponent>(); }, 0.1f);
        MainThreadCall.SafeWaitCallback(post, 0.15f);
      } else {
        post();
      }
    }
    if (tv_building) {
      int height = tv_building.sprU2d_building.height;
      // Scales the building to a height of 166.4, capped at 0.65. Height 320 gives 0.52 at y -55;
      // height 200 gives 0.832, capped to 0.65, at y -55 + 16.64 = -38.36.
      float scale = 166.4f / height;
      if (scale <= 0.65f) {
        tr_buildParent.localScale = new Vector3(scale, scale, scale);
        tr_buildParent.localPosition = new Vector3(0, -55, 0);
      } else {
        tr_buildParent.localScale = new Vector3(0.65f, 0.65f, 0.65f); //max is 0.65f
        tr_buildParent.localPosition = new Vector3(0, -55 + 20f * scale, 0);
      }
    }else{
      // With no preview, the layout comes from level bands: below 8, 8 to 10, and 11 and up.
      if(data.level < 8){
        tr_buildParent.localPosition = new Vector3(0, -40, 0);
        tr_buildParent.localScale = new Vector3(0.65f, 0.65f, 0.65f);
      }else if(data.level < 11){
        tr_buildParent.localPosition = new Vector3(0, -55, 0);
        tr_buildParent.localScale = new Vector3(0.65f, 0.65f, 0.65f);
      }else{
        tr_buildParent.localPosition = new Vector3(0, -55, 0);
        tr_buildParent.localScale = new Vector3(0.6f, 0.6f, 0.6f);
      }
    }

    // The preview looks normal when buyable and is shown as not selectable otherwise.
    if (tv_building) {
      if (_canBuy) tv_building.ShowAsNormal ();
      else tv_building.ShowAsCannotSelect ();
    }
  }
}
