/*
 * Base component for sky animation textures. Apply receives a progress value and a center point
 * but does nothing here, so any visible effect comes from subclasses that override it. The current
 * field stores a progress value that starts at 0.
 */
using Ixnonia;
using UnityEngine;

public class SkyAnimationTexture : MonoBehaviour
{
    public float current = 0;

    //  Public Methods
    public virtual void Apply(float _current, Vector2 _center)
    {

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
