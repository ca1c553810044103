using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the theme scenes ("game_&lt;theme&gt;") on top of the open ones and calls back when all
/// are in.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    static SceneLoader _Instance;
    public static SceneLoader Instance
    {
        get
        {
            if (_Instance == null)
            {
                GameObject go = new GameObject("SceneLoader");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<SceneLoader>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// At start nothing else runs yet, so the scenes are loaded at once; they are in on the next frame.
    /// </summary>
    public void LoadScenesImmediateAtStart(Action _done, params string[] _scenes)
    {
        for (int i = 0; i < _scenes.Length; i++)
        {
            SceneManager.LoadScene(_scenes[i], LoadSceneMode.Additive);
        }
        StartCoroutine(_CO_Done(_done));
    }

    IEnumerator _CO_Done(Action _done)
    {
        yield return null;
        if (_done != null)
            _done();
    }

    /// <summary>
    /// Loads the scenes in the background, one after the other.
    /// </summary>
    public void LoadScenesAdditive(Action _done, params string[] _scenes)
    {
        StartCoroutine(_CO_LoadScenesAdditive(_done, _scenes));
    }

    IEnumerator _CO_LoadScenesAdditive(Action _done, string[] _scenes)
    {
        for (int i = 0; i < _scenes.Length; i++)
        {
            yield return SceneManager.LoadSceneAsync(_scenes[i], LoadSceneMode.Additive);
        }
        if (_done != null)
            _done();
    }
}
