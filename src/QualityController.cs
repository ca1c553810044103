/*
 * Chooses where the UI is drawn from the player's quality flag. With quality on, the game camera
 * stops drawing the UI layer, the listed UI roots move under the UI camera, and that camera is
 * switched on. With quality off, the game camera draws the UI itself and the UI camera is switched
 * off. The setting is applied at Start and again on each quality-change event while the component
 * is enabled.
 */
using Ixnonia;
using UnityEngine;
using System.Collections.Generic;

public class QualityController : MonoBehaviour
{
    //  Inspector Variables

    public Camera cam_UI;
    public Camera cam_game;
    public List<GameObject> l_UIs;

    //  Public Methods

    public void ApplySettings()
    {
        if (PlayerData.Instance.b_quality)
        {
            // Clears only the UI layer bit and leaves the other layers in the mask as they were.
            cam_game.cullingMask = cam_game.cullingMask & (~(1 << LayerMask.NameToLayer("UI")));
            for (int a = 0; a < l_UIs.Count; a++)
            {
                // Reparenting with a reset local transform puts each UI root at its new camera's
                // origin.
                Utils.SetParentAndResetLocalTransform(cam_UI.transform, l_UIs[a].transform);
            }
            cam_UI.gameObject.SetActive(true);
        }
        else
        {
            // Sets the UI bit so the game camera draws the UI once the UI camera is off.
            cam_game.cullingMask = cam_game.cullingMask | (1 << LayerMask.NameToLayer("UI"));
            for (int a = 0; a < l_UIs.Count; a++)
            {
                Utils.SetParentAndResetLocalTransform(cam_game.transform, l_UIs[a].transform);
            }
            cam_UI.gameObject.SetActive(false);
        }
    }

    //  Events

    #region Event Handlers

    public void addListeners ()
    {
        PlayerDataController.OnQualityChanged += _OnQualityChanged;
    }

    public void removeListeners ()
    {
        PlayerDataController.OnQualityChanged -= _OnQualityChanged;
    }

    public void _OnQualityChanged (bool _b)
    {
        // The event's value is ignored, because ApplySettings reads the flag from PlayerData
        // again.
        ApplySettings();
    }

    #endregion

    //  Miscellaneous

    private void Awake () {
    }

    private void Start ()
    {
        ApplySettings();
    }

    private void OnEnable ()
    {
        addListeners();
    }

    private void OnDisable ()
    {
        removeListeners();
    }

    private void Update () {
    }

    [ContextMenu("Debug")]
    private void d_debug ()
    {
    }
}
