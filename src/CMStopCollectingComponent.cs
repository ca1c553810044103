/*
 * Shows a confirmation dialog for stopping data collection, with confirm and cancel buttons. In
 * the shown code both buttons, any key press and any touch do the same thing: play the click sound
 * (buttons only) and remove the dialog. Input is ignored for 0.3 seconds plus one frame after
 * Start, until isUIControllerLoaded is set.
 */
using UnityEngine;
using System.Collections;

public class CMStopCollectingComponent : GenericMenuViewComponent
{
    public GenericMenuViewBtn btn_confirm;
    public GenericMenuViewBtn btn_cancel;

    public bool b_touch_flag = false;
    public bool isUIControllerLoaded = false;

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        // Set on each show; nothing in this class reads it.
        b_touch_flag = true;

        btn_confirm.SetCallback(() =>
        {
            AudioSet.playGenericSFX();
            UIController.Instance.RemoveAllViews(UIView.CM_StopCollectingDialog);
        });

        btn_cancel.SetCallback(() =>
        {
            AudioSet.playGenericSFX();
            UIController.Instance.RemoveAllViews(UIView.CM_StopCollectingDialog);
        });
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine("WaitForUIController");
    }

    IEnumerator WaitForUIController()
    {
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForEndOfFrame();
        isUIControllerLoaded = true;
    }

    void LateUpdate()
    {
        if (!isUIControllerLoaded)
            return;

        // Any key press, or at least one touch on screen, closes the dialog while isShowing is
        // true, so a tap anywhere dismisses it.
        if (Input.anyKeyDown && isShowing)
        {
            UIController.Instance.RemoveAllViews(UIView.CM_StopCollectingDialog);
        }
        else if (Input.touchCount >= 1 && isShowing)
        {
            UIController.Instance.RemoveAllViews(UIView.CM_StopCollectingDialog);
        }
    }
}
