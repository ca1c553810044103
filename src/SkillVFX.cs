/*
 * Holds references to a particle system and its renderer for other code to use. Its lifecycle
 * methods only call listener hooks that are empty.
 */
using Ixnonia;
using UnityEngine;

public class SkillVFX : MonoBehaviour
{
    //  Inspector Variables
    public ParticleSystem ps;
    public ParticleSystemRenderer psr;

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
