/*
 * Shows the cross-promotion panel full screen while this view is up, and goes back when the panel
 * is hidden or disabled. While showing, Back or Down picks StayApp, Enter picks QuitApp only in
 * the Games category, and Left and Right switch between Feature and Games.
 */
using UnityEngine;

public class CPQuitComponent : GenericMenuViewComponent {

  protected override void OnBeginShow () {
    base.OnBeginShow ();
    UIController_Global.Instance.StartCoroutine (CrossPromotionViewController.GetInstance ().setCPState (CrossPromotionViewState.FullScreenCP, true, false));
    // Each show subscribes again, which is safe only because _OnCPClosed removes both handlers.
    CrossPromotionViewController.OnCPPanelHidden += _OnCPClosed;
    CrossPromotionViewController.OnCPPanelDisabled += _OnCPClosed;
  }

  void LateUpdate () {
    if (!isShowing) return;
    if (UIController.Instance.LateUpdate_BackBtn (UIView.CP_Quit)) {
      CrossPromotionViewController.GetInstance ().clickedViewBtn (CrossPromotionViewBtnType.StayApp);
    }
    if (UIController.Instance.LateUpdate_EnterBtn (UIView.CP_Quit)) {
      // Enter quits only while the Games category is shown.
      if (CrossPromotionViewController.GetInstance().currentCategory == CrossPromotionCategoryType.Games)
        CrossPromotionViewController.GetInstance ().clickedViewBtn (CrossPromotionViewBtnType.QuitApp);
    }

    if (UIController.Instance.currentViewEnum == UIView.CP_Quit && Input.GetKeyDown (KeyCode.DownArrow))
      CrossPromotionViewController.GetInstance ().clickedViewBtn (CrossPromotionViewBtnType.StayApp);
    if (UIController.Instance.currentViewEnum == UIView.CP_Quit && Input.GetKeyDown (KeyCode.LeftArrow))
      CrossPromotionViewController.GetInstance ().clickedCategory (CrossPromotionCategoryType.Feature);
    if (UIController.Instance.currentViewEnum == UIView.CP_Quit && Input.GetKeyDown (KeyCode.RightArrow))
      CrossPromotionViewController.GetInstance ().clickedCategory (CrossPromotionCategoryType.Games);
  }

  void _OnCPClosed () {
    // Both handlers are removed before going back, so a later show does not add duplicate calls.
    CrossPromotionViewController.OnCPPanelHidden -= _OnCPClosed;
    CrossPromotionViewController.OnCPPanelDisabled -= _OnCPClosed;
    UIController.Instance.Back ();
  }

  [ContextMenu ("Debug")]
  void d_debug () {
  }
}
