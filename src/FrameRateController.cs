/*
 * Lowers the target frame rate while the game sits idle and saves pending progress once after a
 * stretch of idleness. Each frame, Update checks activity signals: tutorial, view tweens,
 * animations, input buffers and presses, live environment particles, game state and input
 * permission. Any signal picks DebugSettings' active rate; none picks the inactive rate.
 */
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using System;

public class FrameRateController : MonoBehaviour
{
    public UIController uiController;
    public TileViewController viewController;
    public InputController inputController;
    public UfoController ufoController;

    /// <summary>
    /// Seconds of unbroken idleness before the save.
    /// </summary>
    private float idleSaveInterval = 5;
    public float idleSaveTimer;
    /// <summary>
    /// Allows one save per idle stretch; any activity resets it.
    /// </summary>
    bool idleSaved;

    public static bool d_frequentGCroutine;
    /// <summary>
    /// Static, so all instances share one lookup by name.
    /// </summary>
    public static GameObject go_fb;

    #region DATA
    #endregion

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    // Use this for initialization
    void Awake()
    {
    }

    private void Start()
    {
        if (go_fb == null)
        {
            go_fb = GameObject.Find("Firebase Services");
        }
    }

    private void OnEnable()
    {
        addListeners();
    }

    private void OnDisable()
    {
        removeListeners();
    }

    private void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The first 10 seconds after startup always count as active.
        if (!PlayerData.Instance.b_showedTutorial || 
            GameController.Instance.b_tutorial || 
            uiController.viewController.IsTweening || 
            uiController.currentViewEnum != UIView.Game || 
            Time.realtimeSinceStartup < 10 || 
            viewController.l_activeAnimations.Count > 0 ||
            InputController.Instance.l_buffers.Count > 0 || 
            GameController.Instance.m_state != GameState.Playing || ufoController.twn.enabled ||
            Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1) || 
            EnvironmentController_Base.Instance.HasAnyFrameNonCappingActiveParticles() ||
            !GameController.Instance.AllowInput())
        {
            // targetFrameRate is written only when it differs from the wanted value.
            if (Application.targetFrameRate != DebugSettings.Instance.i_fps_active)
            {
                Application.targetFrameRate = DebugSettings.Instance.i_fps_active;
            }
            idleSaveTimer = 0;
            idleSaved = false;
        }
        else
        {
            if (Application.targetFrameRate != DebugSettings.Instance.i_fps_inactive)
            {
                Application.targetFrameRate = DebugSettings.Instance.i_fps_inactive;
            }

            //delayed save
            idleSaveTimer += Time.deltaTime;
            // After 5 seconds of idle frames it saves once; later idle frames do not save again
            // until activity clears idleSaved.
            if (idleSaveTimer >= idleSaveInterval && GameController.Instance.m_state == GameState.Playing && !idleSaved)
            {
                idleSaveTimer = 0;
                GameController.Instance.SaveIfPending();
                idleSaved = true;
            }
        }

        if (d_frequentGCroutine)
        {
            // Forces a collection on every 30th frame while playing.
            if (GameController.Instance.m_state == GameState.Playing && Time.frameCount % 30 == 0)
            {
                System.GC.Collect();
            }
        }
    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
}
