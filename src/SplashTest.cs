/*
 * Starts Unity's splash screen in Start and draws it again every frame, so the splash stays on
 * screen while this coroutine runs. The other lifecycle methods, the Debug command and the
 * listener hooks are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
public class SplashTest : MonoBehaviour
{
    #region MonoBehaviour	
    private void Awake()
    {

    }

    IEnumerator Start()
    {
        SplashScreen.Begin();
        // The loop never exits. It ends only when the coroutine is stopped, for example by
        // deactivating or destroying this GameObject.
        while (true)
        {
            SplashScreen.Draw();
            yield return null;
        }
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
