/*
 * Popup showing a "Level X Cleared" title, the score reached, a coin reward and an ad multiplier.
 * Init stores the values and two callbacks and fills the labels, and RefreshUI runs again on every
 * localization change. OK runs the ok callback; the ad button runs the ad callback after a
 * rewarded ad, or at once in the editor. Both paths then remove the Popup_Gem views and start a
 * gem trail from the clicked button.
 */
using Ixnonia;
using UnityEngine;

public class CMAchiScoreComponent : GenericMenuViewComponent {
  System.Action _a_ok;
  System.Action _a_ad;
  [SerializeField]
  GameObject btn_ok;
  [SerializeField]
  GameObject btn_ad;

  [SerializeField]
  UILabel lbl_title;
  [SerializeField]
  UILabel lbl_des;
  [SerializeField]
  UILabel lbl_reward;
  [SerializeField]
  UILabel lbl_adReward;

  /// <summary>
  /// Values cached by Init so RefreshUI can redraw the labels after a language switch.
  /// </summary>
  int _reward;
  int _adRewardMut;
  int _level;
  int _score;

  public override void Awake () {
    base.Awake ();
    if (btn_ok) UIEventListener.Get (btn_ok).onClick += _OnClick_OK;
    if (btn_ad) UIEventListener.Get (btn_ad).onClick += _OnClick_AD;
    // Unsubscribed in OnDestroy so the static event stops calling a destroyed component.
    Localization.onLocalize += RefreshUI;
  }

  public override void OnDestroy () {
    base.OnDestroy ();
    Localization.onLocalize -= RefreshUI;
  }

  void _OnClick_OK (GameObject go) {

    AnalyticsController.LogEvent (string.Format("Level_show_score  level : {0}  score:{1} show AD? : {2}", _level, _score, false));
    Utils.Callback (_a_ok);

    UIController.Instance.RemoveAllViews (UIView.Popup_Gem);
    UIController.Instance.DOGemTrail (go.transform.position);
    // Only the OK path also fires GameController.OnAchiOkClick.
    Utils.Callback (GameController.OnAchiOkClick);
  }

  void _OnClick_AD (GameObject go) {
    System.Action post = () => {
      Utils.Callback (_a_ad);
      UIController.Instance.RemoveAllViews (UIView.Popup_Gem);
      UIController.Instance.DOGemTrail (go.transform.position);
    };

    // In the editor the ad reward is granted at once.
    if (Application.isEditor) {
      post ();
      return;
    }
    
    // When no ad is available the click does nothing.
    if (AdsController.Instance.CanShowIncentivizedAd ()) {
      AnalyticsController.LogEvent (string.Format("Level_show_score  level : {0}  score:{1} show AD? : true", _level+1, _score));
      AdsController.Instance.ShowIncentivizedAd (post);
    }
  }

  public void Init (int level, int score, int rewardNum, int adRewardMut, System.Action _ok, System.Action _ad) {
    _reward = rewardNum;
    _adRewardMut = adRewardMut;
    _level = level;
    _score = score;
    _a_ad = _ad;
    _a_ok = _ok;

    // Runs after every field is set, since RefreshUI reads them all.
    RefreshUI ();
  }

  void RefreshUI () {
    if (lbl_title)
      lbl_title.text = Localization.Get ("Level X Cleared").Replace ("X", _level.ToString ());
    if (lbl_reward)
      lbl_reward.text = $"{_reward}";
    if (lbl_adReward)
      lbl_adReward.text = "Xx".Replace ("X", _adRewardMut.ToString ());
    // A score of 1200 gives "Scored 1200" if the translation keeps the X.
    if (lbl_des)
      lbl_des.text = Localization.Get ("Scored X").Replace ("X", _score.ToString ());

    // Reflects ad availability when RefreshUI runs: btn_0 in white if an ad is available,
    // otherwise btn_2 in gray.
    if (btn_ad) {
      UISprite sprAd = btn_ad.GetComponent<UISprite> ();
      bool can = AdsController.Instance.CanShowIncentivizedAd ();
      sprAd.spriteName = can ? "btn_0" : "btn_2";
      sprAd.color = can ? ColorUtils.WhiteColor () : ColorUtils.GrayColor ();
    }
  }

  [ContextMenu ("ToGray")]
  void ToGray () {
    // Context-menu helper to preview the gray ad button.
    btn_ad.GetComponent<UISprite> ().color = ColorUtils.GrayColor ();
  }

}
