/*
 * A singleton component, created on first use and kept across scene loads, that records the
 * cross-promotion panel's state and category. setCPState is a coroutine, so a caller must run it
 * through StartCoroutine. It sets currentState one frame later, then raises OnCPPanelHidden for
 * HideCP or OnCPPanelDisabled for Disable; other states raise no event.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Cross promotion of other apps is not rebuilt: this keeps the panel state and category, quits on
/// QuitApp and reports the panel hidden on StayApp or when it is hidden or disabled.
/// </summary>
public class CrossPromotionViewController : MonoBehaviour
{
    public static Action OnCPPanelHidden;
    public static Action OnCPPanelDisabled;

    static CrossPromotionViewController _Instance;

    public CrossPromotionViewState currentState = CrossPromotionViewState.Disable;
    public CrossPromotionCategoryType currentCategory = CrossPromotionCategoryType.Feature;

    public static CrossPromotionViewController GetInstance()
    {
        // The component is built on the first call rather than placed in a scene, and its object
        // survives scene loads, so later calls get the same instance.
        if (_Instance == null)
        {
            GameObject go = new GameObject("CrossPromotionViewController");
            DontDestroyOnLoad(go);
            _Instance = go.AddComponent<CrossPromotionViewController>();
        }
        return _Instance;
    }

    public IEnumerator setCPState(CrossPromotionViewState _state, bool _animate, bool _force)
    {
        // Waiting one frame means currentState keeps its old value, and listeners are not called,
        // until the next frame.
        yield return null;
        currentState = _state;
        Debug.Log("CP - state " + _state);
        if (_state == CrossPromotionViewState.HideCP && OnCPPanelHidden != null)
            OnCPPanelHidden();
        else if (_state == CrossPromotionViewState.Disable && OnCPPanelDisabled != null)
            OnCPPanelDisabled();
    }

    public void clickedViewBtn(CrossPromotionViewBtnType _btn)
    {
        if (_btn == CrossPromotionViewBtnType.QuitApp)
        {
            Application.Quit();
        }
        else if (_btn == CrossPromotionViewBtnType.StayApp)
        {
            // StayApp hides the panel through the coroutine, so OnCPPanelHidden fires one frame
            // after the click.
            StartCoroutine(setCPState(CrossPromotionViewState.HideCP, true, false));
        }
    }

    public void clickedCategory(CrossPromotionCategoryType _category)
    {
        currentCategory = _category;
    }
}
