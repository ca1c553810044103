/*
 * Logs seconds since startup at Awake, at Start and at the first Update, which shows the gaps
 * between this object's startup stages in the scene.
 */
using UnityEngine;

public class EmptySceneLog : MonoBehaviour
{
    bool b_started;

    #region MonoBehaviour	
    private void Awake()
    {
        Debug.Log("Displayed, Awake: " + Time.realtimeSinceStartup);
    }

    void Start()
    {
        addListeners();

        Debug.Log("Displayed, Start: " + Time.realtimeSinceStartup);
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void Update()
    {
        // b_started is false only until the first Update has run, so one frame is logged; for
        // example, logs at 0.80, 0.81 and 0.95 show 0.14 s between Start and the first frame.
        if (!b_started)
        {
            Debug.Log("Displayed, Update: " + Time.realtimeSinceStartup);
            b_started = true;
        }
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
