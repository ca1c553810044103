/*
 * Renders one achievement row: its name, icon, progress label and slider, coin and mpCoin reward
 * amounts, and a claim button. Refresh reads the current count from AchievementController and
 * either sets the progress at once or tweens it over half a second. The claim button calls
 * UIController.Instance.Ach_Claim with the row's key once the count reaches i_req, and is disabled
 * otherwise.
 */
using DG.Tweening;
using Ixnonia;
using UnityEngine;

public class AchievementItemView : MonoBehaviour {
  public UISprite spr;
  public UILabel lbl_name;

  [Space (20)]
  public UILabel lbl_progress_current;
  public float f_progress_current = 0f;
  public UISlider sld_progress;

  [Space (20)]
  public UIGrid grid_reward;
  public GameObject go_reward_coin;
  public GameObject go_reward_mpCoin;
  public UILabel lbl_reward_coin;
  public UILabel lbl_reward_mpCoin;
  public UISprite spr_reward_coin;

  [Space (20)]
  public GenericMenuViewBtn btn_reward;

  [Space (50)]
  public string s_key;
  public AchievementProfile profile;
  public int i_current;

  /// <summary>
  /// Keeps the profile and key, because the tween setter and the claim callback read them later.
  /// </summary>
  public void Refresh (AchievementProfile _prof, bool _animate = false) {
    profile = _prof;
    s_key = _prof.s_key;
    i_current = AchievementController.Instance.GetCurrent (_prof.s_key);

    if (_animate) {
      // The tween has a per-key id and any earlier one is killed first, so a repeat claim starts
      // from the value on screen and tweens never stack.
      DOTween.Kill ("ach_item_" + s_key);
      Sequence seq = DOTween.Sequence ().SetId ("ach_item_" + s_key)
        .Append (DOTween.To (() => f_progress_current, (__x) => {
          f_progress_current = __x;
          lbl_progress_current.text = ((int) f_progress_current).ToString () + "/" + profile.i_req.ToString ();
          sld_progress.value = f_progress_current / profile.i_req;
        }, i_current, 0.5f));
    } else {
      f_progress_current = i_current;
      lbl_progress_current.text = ((int) f_progress_current).ToString () + "/" + profile.i_req.ToString ();
      sld_progress.value = f_progress_current / profile.i_req;
    }

    // Each reward entry is shown only if its amount is positive, and the grid is then flagged to
    // lay out again.
    Utils.SetActive (go_reward_coin, profile.i_coin > 0);
    lbl_reward_coin.text = profile.i_coin.ToString ();
    Utils.SetActive (go_reward_mpCoin, profile.i_mpCoin > 0);
    lbl_reward_mpCoin.text = profile.i_mpCoin.ToString ();
    grid_reward.repositionNow = true;

    // Claimable once current >= i_req, which turns on the collider and Normal colors; otherwise
    // the callback is empty, the collider is off and the colors are Disabled.
    if (i_current >= profile.i_req) {
      btn_reward.SetCallback (() => {
        UIController.Instance.Ach_Claim (s_key);
      });
      btn_reward.GetComponent<Collider> ().enabled = true;
      btn_reward.GetComponent<UIButtonColors> ().SetState (UIButtonColors.State.Normal, true);
    } else {
      btn_reward.SetCallback (() => { });
      btn_reward.GetComponent<Collider> ().enabled = false;
      btn_reward.GetComponent<UIButtonColors> ().SetState (UIButtonColors.State.Disabled, true);
    }

    lbl_name.text = Localization.Get (_prof.s_key);
    spr.spriteName = GameUtils.AchSpriteName (_prof.s_key);
    spr_reward_coin.spriteName = "icon_gem";
    spr_reward_coin.MakePixelPerfect ();
  }

  public void addListeners () {
  }

  public void removeListeners () {
  }

  void Awake () {
  }

  // Use this for initialization
  void Start () {
    addListeners ();
  }

  void OnDestroy () {
    removeListeners ();
  }

  void Update () {

  }

  [ContextMenu ("Debug")]
  void d_debug () {

  }
}
