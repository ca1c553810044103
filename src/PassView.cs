/*
 * Animates one item in flight between two points. Play copies one duration into both the position
 * tween and the scale tween, sets the start and end world positions and scales, and then starts
 * the animation named "Play" that drives them. The listener hooks called from Start and OnDestroy
 * are empty.
 */
using Ixnonia;
using UnityEngine;

public class PassView : MonoBehaviour
{
    //  Inspector Variables

    public TweenPositionVariant tp;
    public TweenScale ts;

    [Space(20)]
    public UITweenerAnimation anim;
    public UI2DSprite spr_b;
    public GameObject go_bar;

    //  Main

    public void Play (float _duration, Vector3 _from, Vector3 _to, Vector3 _from_scale, Vector3 _to_scale)
    {
        // Both tweens get the same duration, so the movement and the scaling finish together.
        tp.duration = _duration;
        tp.worldSpace = true;
        ts.duration = _duration;

        tp.from = _from;
        tp.to = _to;

        ts.from = _from_scale;
        ts.to = _to_scale;
        anim.Play("Play");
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
