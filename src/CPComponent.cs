/*
 * Ties the cross-promotion panel to this view: showing starts the HideToShowCP state and hiding
 * starts HideCP, each run as a coroutine on the cross-promotion controller.
 */
using UnityEngine;

public class CPComponent : GenericMenuViewComponent {
  protected override void OnBeginShow () {
    base.OnBeginShow ();
    CrossPromotionViewController.GetInstance ().StartCoroutine (CrossPromotionViewController.GetInstance ().setCPState (CrossPromotionViewState.HideToShowCP, false, false));
  }

  protected override void OnBeginHide () {
    base.OnBeginHide ();
    CrossPromotionViewController.GetInstance ().StartCoroutine (CrossPromotionViewController.GetInstance ().setCPState (CrossPromotionViewState.HideCP, false, false));
  }

  [ContextMenu ("Debug")]
  void d_debug () {
  }
}
