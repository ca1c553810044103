/*
 * Measures startup timing. It records realtimeSinceStartup at Awake and when the scene named Game
 * loads, and each frame it writes the current time and the stored stage times to labels. The
 * Start, config and finish fields are public and are not set here; they are reachable through the
 * static Instance, which is set in Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartupTest : MonoBehaviour
{
    /// <summary>
    /// Refers to the most recently awoken copy; it is null before any Awake and after OnDestroy.
    /// </summary>
    public static StartupTest Instance { get; private set; }

    public UILabel lbl_time_awake;
    public UILabel lbl_time_start;
    public UILabel lbl_time_GetAppConfig;
    public UILabel lbl_time_FinishGetAppConfig;
    public UILabel lbl_time_current;

    public float f_time_atStartup;
    public float f_time_atStartup_Start;
    public float f_time_atStartup_GetAppConfig;
    public float f_time_atStartup_FinishGetAppConfig;
    public float f_time_atGame;
    public List<float> f_time_atStartup_Custom = new List<float>();

    public void addListeners()
    {
        // Subscribes on each Awake, so every scene load calls _SceneLoaded on this object.
        SceneManager.sceneLoaded += _SceneLoaded;
    }

    public void removeListeners()
    {

    }

    void _SceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        // Only a scene named exactly "Game" counts, and loading it again overwrites the earlier
        // time.
        if (_scene.name == "Game")
            f_time_atGame = Time.realtimeSinceStartup;
    }

    #region MonoBehaviour	
    private void Awake()
    {
        Instance = this;

        f_time_atStartup = Time.realtimeSinceStartup;
        // Neither label is null-checked here, so both must be assigned or Awake throws before
        // addListeners runs. At 1.25 s, for example, this label reads "Awake: 1.25".
        lbl_time_awake.text = "Awake: " + Time.realtimeSinceStartup.ToString();
        lbl_time_current.text = Time.realtimeSinceStartup.ToString();

        addListeners();
    }

    void Start()
    {
        if (lbl_time_current != null) lbl_time_current.text = Time.realtimeSinceStartup.ToString();
    }

    void OnDestroy()
    {
        removeListeners();

        Instance = null;
    }

    void Update()
    {
        if (lbl_time_current != null) lbl_time_current.text = Time.realtimeSinceStartup.ToString();
        if (lbl_time_start != null) lbl_time_start.text = "Start: " + f_time_atStartup_Start.ToString();
        if (lbl_time_GetAppConfig != null) lbl_time_GetAppConfig.text = "Get Config: " + f_time_atStartup_GetAppConfig.ToString();
        // The finish-config time is shown under the "Load Scene:" caption; any field that was
        // never set stays 0 and shows as 0.
        if (lbl_time_FinishGetAppConfig != null) lbl_time_FinishGetAppConfig.text = "Load Scene: " + f_time_atStartup_FinishGetAppConfig.ToString();
    }
    #endregion

    #region Private 
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
