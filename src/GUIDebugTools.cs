/*
 * Draws debug panels for achievements and UFOs, provided by UIController and UfoController, when
 * DebugMode is on. Each panel is drawn only when its controller instance exists. The same 200 by
 * 200 layout options are passed to both.
 */
using UnityEngine;


public class GUIDebugTools : MonoBehaviour
{
    private bool DebugMode = false;
    /// <summary>
    /// ON GUI
    /// </summary>
    private void OnGUI()
    {
        // DebugMode starts false and is private, so in the shown code OnGUI returns here.
        if (!DebugMode)
        {
            return;
        }
        GUILayout.BeginVertical();

        GUILayoutOption[] op = new GUILayoutOption[] { GUILayout.Width(200.0f), GUILayout.Height(200.0f) };
        AchivementDebug(op);
        UfODebug(op);
    }

    private void AchivementDebug(GUILayoutOption[] op)
    {
        // Unity's object bool conversion skips the panel when the controller is absent or
        // destroyed.
        if (UIController.Instance)
        {
            UIController.Instance.AchivementDebug(op);
        }

    }

    private void UfODebug(GUILayoutOption[] op)
    {
        if (UfoController.Instance)
        {
            UfoController.Instance.ShowUfoDebug(op);
        }
    }

    private void SingleUfoRewardDebug(GUILayoutOption[] op)
    {
        if (UfoController.Instance)
        {
            UfoController.Instance.SingleUfoRewardDebug(op);
        }
    }
}
