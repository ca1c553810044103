/*
 * Offers parameterless methods that each forward to the matching rocket effect on the shared
 * EffectsController, one for each direction (CW or CCW) and variant (A, B or C). Because the
 * methods take no arguments, callers need only a reference to this component to trigger an effect.
 * Its lifecycle methods only call listener hooks that are empty.
 */
using Ixnonia;
using UnityEngine;

public class RocketVFX : MonoBehaviour
{

	//  Outer Methods

    public void PlayRocketCW_A()
    {
        // Nothing is played here; choosing and playing the effect is left entirely to
        // EffectsController.
        EffectsController.Instance.PlayRocketCW_A();
    }

    public void PlayRocketCCW_A()
    {
        EffectsController.Instance.PlayRocketCCW_A();
    }

    public void PlayRocketCW_B()
    {
        EffectsController.Instance.PlayRocketCW_B();
    }

    public void PlayRocketCCW_B()
    {
        EffectsController.Instance.PlayRocketCCW_B();
    }

    public void PlayRocketCW_C()
    {
        EffectsController.Instance.PlayRocketCW_C();
    }

    public void PlayRocketCCW_C()
    {
        EffectsController.Instance.PlayRocketCCW_C();
    }

    //  Events

    #region Event Handlers

    public void addListeners ()
    {
    }

    public void removeListeners ()
    {
    }

    #endregion

    //  Miscellaneous

    private void Awake () {
    }

    private void Start ()
    {
        addListeners();
    }

    private void OnDestroy ()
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
