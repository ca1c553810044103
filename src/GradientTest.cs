/*
 * Exposes a Gradient for editing in the Inspector. Start and OnDestroy call listener hooks that
 * are empty, and the other lifecycle methods and the Debug command do nothing.
 */
using UnityEngine;

public class GradientTest : MonoBehaviour
{
    public Gradient grad;

    #region MonoBehaviour	
    private void Awake()
    {

    }

    void Start()
    {
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void Update()
    {

    }
    #endregion

    #region Private 
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion

    #region Event
    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }
    #endregion
}
