/*
 * Popup showing a "Level X Cleared" title, the name and level of an unlocked building, a coin
 * reward, an ad multiplier and a preview of the building. Init stores the values and callbacks,
 * fills the labels and replaces the preview with a new instance of the matching
 * GalleryInfoComponent prefab. OK runs the ok callback. The ad button runs the pre-ad callback,
 * then runs the ad callback after a rewarded ad, or at once in the editor. Both paths remove the
 * Popup_Gem views and start a gem trail from the clicked button, and the labels are rebuilt
 * whenever the localization changes.
 */
using Ixnonia;
using UnityEngine;

public class CMAchiComponent : GenericMenuViewComponent {
  [SerializeField]
  GameObject btn_ok;
  [SerializeField]
  GameObject btn_ad;

  int _level = 0;
  int _buildLevel = 0;
  int _rewardNum = 0;
  int _adRewardMut = 0;
  /// <summary>
  /// _a_preAd runs on every ad click; _a_ad runs only from the post-ad callback.
  /// </summary>
  System.Action _a_ok;
  System.Action _a_ad;
  System.Action _a_preAd;


  [SerializeField]
  UILabel lbl_title;
  [SerializeField]
  UILabel lbl_des;
  [SerializeField]
  UILabel lbl_reward;
  [SerializeField]
  UILabel lbl_adReward;
  [SerializeField]
  Transform tr_buildParent;
  /// <summary>
  /// Preview from the last Init, destroyed on the next one so only one stays under tr_buildParent.
  /// </summary>
  GameObject go_lastTileView;

  public override void Awake () {
    base.Awake ();
    if (btn_ok) {
      UIEventListener.Get (btn_ok).onClick += _OnClickOK;
    }
    if (btn_ad) {
      UIEventListener.Get (btn_ad).onClick += _OnClickAD;
    }
    // Unsubscribed in OnDestroy so the static event stops calling this component once it is
    // destroyed.
    Localization.onLocalize += RefreshUI;
  }

  public override void OnDestroy () {
    base.OnDestroy ();
    Localization.onLocalize -= RefreshUI;
  }

  void _OnClickAD (GameObject go) {
    // Runs before the availability check, so it fires even when no ad can be shown.
    _a_preAd ();
    System.Action post = () => {
      Utils.Callback (_a_ad);

      UIController.Instance.RemoveAllViews (UIView.Popup_Gem);
      UIController.Instance.DOGemTrail (go.transform.position);
    };

    // In the editor the ad reward is granted immediately, without an ad.
    if (Application.isEditor) {
      post ();
      return;
    }
    // With no rewarded ad available, nothing more happens and the popup stays open.
    if (AdsController.Instance.CanShowIncentivizedAd ()) {
      AnalyticsController.LogEvent (string.Format("Level_show_building  level : {0}  buildlevel:{1} show AD? : {2}", _level+1, _buildLevel, true));
      AdsController.Instance.ShowIncentivizedAd (post);
    }
  }

  void _OnClickOK (GameObject go) {
    AnalyticsController.LogEvent (string.Format("Level_show_building  level : {0}  buildlevel:{1} show AD? : {2}", _level+1, _buildLevel, false));
    Utils.Callback (_a_ok);
    
    UIController.Instance.RemoveAllViews (UIView.Popup_Gem);
    UIController.Instance.DOGemTrail (go.transform.position);
    // Only the OK path also calls GameController.OnAchiOkClick.
    Utils.Callback (GameController.OnAchiOkClick);
  }

  /// <summary>
  /// _buildLevel is 1-based: l_prefabs[_buildLevel - 1] is used, so level 1 takes the first prefab.
  /// </summary>
  public void Init (int level, int _buildLevel, int rewardNum, int adRewardMut, System.Action _ok, System.Action _ad, System.Action _preAd) {
    this._level = level;
    this._buildLevel = _buildLevel;
    _rewardNum = rewardNum;
    _adRewardMut = adRewardMut;
    _a_ok = _ok;
    _a_ad = _ad;
    _a_preAd = _preAd;

    RefreshUI ();

    if (go_lastTileView)
      Destroy (go_lastTileView);
    GalleryInfoComponent g = FindObjectOfType<GalleryInfoComponent> ();
    if (g && tr_buildParent) {
      TileView tv = Instantiate (g.l_prefabs[_buildLevel-1]);
      Utils.SetParentAndResetLocalTransform (tr_buildParent, tv.transform, true, true);

      go_lastTileView = tv.gameObject;
      if (tv.sprU2d_building != null) {
        // Short building sprites (height under 270) get scale 1.8 at y -60, and taller ones get
        // 1.5 at y -85; for example, a sprite of height 200 ends up about 360 tall.
        if (tv.sprU2d_building.height < 270) {
          tr_buildParent.localPosition = new Vector3 (0, -60, 0);
          tr_buildParent.localScale = new Vector3 (1.8f, 1.8f, 1.8f);
        } else {
          tr_buildParent.localPosition = new Vector3 (0, -85, 0);
          tr_buildParent.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        }
      }
    }
  }

  void RefreshUI () {
    if (lbl_title)
      lbl_title.text = Localization.Get ("Level X Cleared").Replace ("X", _level.ToString ());
    if (lbl_reward)
      lbl_reward.text = $"{_rewardNum}";
    if (lbl_adReward)
      lbl_adReward.text = "Xx".Replace ("X", _adRewardMut.ToString ());
    // The key combines the build level and the lower-cased theme; level 2 with theme Forest gives
    // building_name_2_forest.
    string t_buildingName = Localization.Get ("building_name_" + _buildLevel.ToString () + "_" + ThemeController.Instance.s_theme.ToLower ());
    string t_title = Localization.Get ("Unlock Building Lv X").Replace ("X", _buildLevel.ToString ()) + "\n" + t_buildingName;
    if (lbl_des)
      lbl_des.text = t_title;

    if (btn_ad) {
      UISprite sprAd = btn_ad.GetComponent<UISprite> ();
      // The ad button looks active (btn_0, white) only if an ad is available when RefreshUI runs,
      // and otherwise shows btn_2 in gray.
      bool can = AdsController.Instance.CanShowIncentivizedAd ();
      sprAd.spriteName = can ? "btn_0" : "btn_2";
      sprAd.color = can ? ColorUtils.WhiteColor () : ColorUtils.GrayColor ();
    }
  }
}
