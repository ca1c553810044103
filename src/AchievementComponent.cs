/*
 * Shows the achievements as a scrollable grid of item views, one per profile, in the fixed order
 * of AchievementController.l_order, and lets the arrow keys move a highlight across the reward
 * buttons and the back button. On each show it rebuilds the grid if the cached views no longer
 * match the profile keys, and otherwise refreshes them in place. It also records the grid index of
 * the first claimable item so the scroll view can center on it when showing finishes. l_btns,
 * l_mats and l_sprs are parallel lists filled in the same order, with the back button added last,
 * and navigation and highlighting index all three with i_current.
 */
using System.Collections.Generic;
using Ixnonia;
using UnityEngine;

public class AchievementComponent : GenericMenuViewComponent {
  [Space (20)]
  public UIScrollView scroll_item;
  public UIPanel panel_item;
  public UIGrid grid_item;
  public AchievementItemView prefab_item;
  public GenericMenuViewBtn btn_back;

  /// <summary>
  /// Grid index the scroll view centers on, or -1 for none. It is set to the first item whose
  /// progress has reached its requirement, and later to the keyboard selection.
  /// </summary>
  public int i_centerIndex = 0;
  /// <summary>
  /// Item views keyed by profile key, used for the rebuild check and for refreshing one item after
  /// a claim.
  /// </summary>
  Dictionary<string, AchievementItemView> d_items = new Dictionary<string, AchievementItemView> ();
  /// <summary>
  /// Index into l_btns of the highlighted entry, or -1 when nothing is selected.
  /// </summary>
  public int i_current = -1;
  /// <summary>
  /// Reward buttons in grid order with the back button last; l_mats and l_sprs hold the navigation
  /// matrix and sprite for the button at the same index.
  /// </summary>
  public List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn> ();
  List<KeyboardMatrix> l_mats = new List<KeyboardMatrix> ();
  public List<UISprite> l_sprs = new List<UISprite> ();

  protected override void OnBeginShow () {
    base.OnBeginShow ();
    btn_back.SetCallback (UIController.Instance.Back);
    // Clearing both indices lets FullReset or Refresh pick the first claimable item again, and
    // drops any earlier keyboard selection.
    i_centerIndex = -1;
    i_current = -1;
    bool b_full_reset = false;
    // A rebuild is needed if any profile key has no view, or if the counts differ; the count check
    // also catches views whose profile has gone, which the key loop alone would miss.
    foreach (KeyValuePair<string, AchievementProfile> kd in AchievementController.Instance.d_profiles) {
      if (!d_items.ContainsKey (kd.Key))
        b_full_reset = true;
    }
    if (d_items.Count != AchievementController.Instance.d_profiles.Count)
      b_full_reset = true;

    if (b_full_reset)
      FullReset ();
    else
      Refresh ();

    grid_item.Reposition ();
  }

  protected override void OnFinishShow () {
    base.OnFinishShow ();
    // Centering waits until showing has finished, after the grid has been repositioned, and is
    // skipped when no item was claimable.
    if (i_centerIndex != -1)
      Utils.CenterGridItemWithPanel (grid_item, i_centerIndex, scroll_item, false);
  }

  /// <summary>
  /// Re-renders one item with the animated progress tween; unknown keys are ignored.
  /// </summary>
  public void ClaimedAchievement (string _s) {
    if (d_items.ContainsKey (_s))
      d_items[_s].Refresh (d_items[_s].profile, true);
  }

  /// <summary>
  /// Returns the world position of an item's reward button, or Vector3.zero when the key has no
  /// view.
  /// </summary>
  public Vector3 TrailPosition (string _s) {
    if (d_items.ContainsKey (_s))
      return d_items[_s].btn_reward.transform.position;
    return Vector3.zero;
  }

  public void FullReset () {
    d_items.Clear ();
    // Hides the template, destroys every grid child and empties the parallel lists before new
    // views are instantiated from the template.
    prefab_item.gameObject.SetActive (false);
    NGUITools.DestroyChildren (grid_item.transform);

    l_btns.Clear ();
    l_sprs.Clear ();
    l_mats.Clear ();
    // Keys with no profile are skipped and get no button, so grid indices can differ from i.
    for (int i = 0; i < AchievementController.l_order.Length; i++) {
      AchievementProfile prof = AchievementController.Instance.GetProfile (AchievementController.l_order[i]);
      int i_current = AchievementController.Instance.GetCurrent (AchievementController.l_order[i]);
      if (prof == null)
        continue;
      // l_btns.Count before the Add is this item's grid index. For example, if two incomplete
      // items were added first and this one has current 5 with i_req 5, i_centerIndex becomes 2.
      if (i_centerIndex == -1 && i_current >= prof.i_req)
        i_centerIndex = l_btns.Count;
      AchievementItemView v = Utils.InstantiateTo<AchievementItemView> (grid_item.transform, prefab_item, true);
      v.Refresh (prof);
      d_items[prof.s_key] = v;
      l_btns.Add (v.btn_reward);
      l_mats.Add (KeyboardMatrix.Vertical ());
      l_sprs.Add (v.btn_reward.GetComponent<UISprite> ());
    }
    // The back button is always the last index (l_btns.Count - 1); LateUpdate relies on this to
    // skip centering on it.
    l_btns.Add (btn_back);
    l_mats.Add (KeyboardMatrix.Vertical ());
    l_sprs.Add (btn_back.GetComponentInChildren<UISprite> ());

  }
  public void Refresh () {
    for (int i = 0; i < AchievementController.l_order.Length; i++) {
      AchievementProfile prof = AchievementController.Instance.GetProfile (AchievementController.l_order[i]);
      int i_current = AchievementController.Instance.GetCurrent (AchievementController.l_order[i]);
      if (prof == null) continue;
      // Looks up the grid index in l_btns because skipped keys mean i may not match it.
      if (i_centerIndex == -1 && i_current >= prof.i_req) i_centerIndex = l_btns.IndexOf (d_items[prof.s_key].btn_reward);
      AchievementItemView v = d_items[prof.s_key];
      v.Refresh (prof);
    }
  }
  void LateUpdate () {
    // Input is handled only while this view is showing and the current view lists "Achievement"
    // among its showing components.
    if (!isShowing) return;
    if (UIController.Instance == null || !UIController.Instance.viewController.getExistingShowingComponentsOfCurrentView ().Contains ("Achievement")) return;
    if (UIController.Instance.LateUpdate_BackBtn (UIView.Achievement))
      UIController.Instance.Back ();

    // With no valid selection, the first arrow press selects an entry through KeyboardMatrix.Any
    // instead of moving.
    i_current = KeyboardMatrix.Validate (i_current, l_btns, l_mats);
    if (i_current == -1) {
      if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.RightArrow) || Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow))
        i_current = KeyboardMatrix.Any (l_btns, l_mats);
    } else {
      if (Input.GetKeyDown (KeyCode.UpArrow)) {
        i_current = KeyboardMatrix.Up (i_current, l_btns, l_mats);
        i_centerIndex = i_current;
        Utils.CenterGridItemWithPanel (grid_item, i_centerIndex, scroll_item, false);
      }
      if (Input.GetKeyDown (KeyCode.DownArrow)) {
        i_current = KeyboardMatrix.Down (i_current, l_btns, l_mats);
        i_centerIndex = i_current;
        // Moving down onto the back button, which is not a grid item, leaves the scroll position
        // unchanged.
        if (i_current != l_btns.Count - 1)
          Utils.CenterGridItemWithPanel (grid_item, i_centerIndex, scroll_item, false);
      }
      if (Input.GetKeyDown (KeyCode.LeftArrow))
        i_current = KeyboardMatrix.Left (i_current, l_btns, l_mats);
      if (Input.GetKeyDown (KeyCode.RightArrow))
        i_current = KeyboardMatrix.Right (i_current, l_btns, l_mats);
      // Enter calls the selected button's callback directly.
      if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn (UIView.Achievement))
        l_btns[i_current].a_callback ();
    }
    // The selected button's sprite gets gamma 1.1 and every other sprite 1.0.
    for (int i = 0; i < l_sprs.Count; i++)
      l_sprs[i].gammaCorrection = i == i_current ? 1.1f : 1.0f;
  }
  [ContextMenu ("Debug")]
  void d_debug () {
    // Context-menu helper that recenters on the stored index.
    Utils.CenterGridItemWithPanel (grid_item, i_centerIndex, scroll_item, false);
  }
}
