/*
 * Loads a theme's game scenes additively and wraps each loaded scene's root objects under an SP,
 * MP or shared "Both" container, then shows or hides those containers as single-player and
 * multiplayer modes switch. The b_pending flags carry state between the loading methods and
 * _OnSceneLoaded: whichever flag is set decides which container the next "game_" scene fills, and
 * that flag is cleared as it is used. Awake registers the singleton and, one frame later, loads
 * the saved theme. ChangeThemeAfter and AddMPScene load further scenes after a delay, and each
 * request first stops running coroutines, so a newer request cancels an older one that is still
 * waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThemeController : MonoBehaviour
{
  /* 
   * 2d components 
   */
  public static System.Action OnFinishChangingTheme;
  public GameObject go_title;
  public GameObject go_ss;
  public GameObject go_startBG;

  public bool b_hasMP = false;
  /* 
   * Monos 
   */
  [Space(20)]

  /* 
   * Sub-Objects 
   */
  Transform trans_SP;

  Transform trans_MP;

  /* 
   * Transforms 
   */

  /* 
   * classes 
   */

  /* 
   * lists 
   */

  /* 
   * arrays 
   */
  /* 
   * 3d Vars 
   */

  /* 
   * string vars 
   */
  [Space(20)]
  public string s_theme = "US";

  /* 
   * states vars 
   */

  /* 
   * float vars 
   */

  /* 
   *int vars 
   */

  /* 
   * bool vars 
   */
  bool b_mp;
  public bool b_pendingBothScene;
  public bool b_pendingSPScene;
  public bool b_pendingMPScene;

  /* 
   * props 
   */
  public static ThemeController Instance { get; private set; }

  public void AddMPScene(float _s)
  {
    StopAllCoroutines();
    StartCoroutine(_CO_ChangeToMP(_s));
  }

  /// <summary>
  /// After the delay, flags the next game scene for the MP container and stores a copy of the
  /// current menu stack list in UIController.l_static_stacks. It then waits for the additive load
  /// to finish before showing the MP container.
  /// </summary>
  IEnumerator _CO_ChangeToMP(float _s)
  {
    yield return new WaitForSeconds(_s);

    List<string> l_pendingScenes = new List<string>();

    b_pendingMPScene = true;
    l_pendingScenes.Add("game_US_MP");

    Debug.Log("Displayed, Load MP theme: " + Time.realtimeSinceStartup);

    UIController.l_static_stacks = new List<GenericMenuViewStack>(UIController.Instance.viewController.l_menuStack);

    yield return SceneManager.LoadSceneAsync("game_US_MP", LoadSceneMode.Additive);
    yield return StartCoroutine(_CO_FinishedChangeMP());
  }

  IEnumerator _CO_FinishedChangeMP()
  {
    if (trans_MP != null)
    {
      trans_MP.gameObject.SetActive(true);
    }
    if (trans_SP != null)
    {
      trans_SP.gameObject.SetActive(false);
    }

    yield return null;

    yield return null;

    UIController_Global.Instance.SwitchMP();
  }

  public void ChangeThemeAfter(string _t, float _s, bool _auto_start)
  {
    StopAllCoroutines();
    StartCoroutine(_CO_ChangeThemeAfter(_t, _s, _auto_start));
  }

  /// <summary>
  /// WaitForSeconds counts scaled time, so the change is held back while the time scale is zero.
  /// </summary>
  IEnumerator _CO_ChangeThemeAfter(string _t, float _s, bool _auto_start)
  {
    yield return new WaitForSeconds(_s);

    s_theme = _t;

    List<string> l_pendingScenes = new List<string>();

    if (s_theme == "US")
    {
      b_pendingBothScene = true;
      l_pendingScenes.Add("game_" + s_theme);
    }
    else
    {
      b_pendingSPScene = true;
      b_pendingMPScene = true;
      l_pendingScenes.Add("game_" + s_theme);
      l_pendingScenes.Add("game_US");
    }
    l_pendingScenes.Clear();

    // Only the selected theme's scene is queued, and b_pendingSPScene makes _OnSceneLoaded wrap it
    // as the SP container; b_hasMP is reset because no MP scene is loaded along with it.
    l_pendingScenes.Add("game_" + s_theme);
    b_pendingBothScene = false;
    b_pendingSPScene = true;
    b_pendingMPScene = false;
    b_hasMP = false;

    Debug.Log("Displayed, Load theme: " + Time.realtimeSinceStartup);

    // Unlike _CO_ChangeToMP, this stores the menu stack list itself rather than a copy.
    UIController.l_static_stacks = UIController.Instance.viewController.l_menuStack;
    // The theme being left goes before the new one comes in.
    if (trans_SP != null) Destroy(trans_SP.gameObject);
    // When both fields hold the same "Both" container, it is destroyed only once, by the line
    // above.
    if (trans_MP != null && trans_MP != trans_SP) Destroy(trans_MP.gameObject);

    // The completion callback stops any coroutines started in the meantime before it runs the
    // finishing step.
    SceneLoader.Instance.LoadScenesAdditive(() =>
    {
      StopAllCoroutines();
      StartCoroutine(_CO_FinishedChangeTheme(_auto_start));
    }, l_pendingScenes.ToArray());
  }

  /// <summary>
  /// Shows the SP container and saves the theme to PlayerData, then waits one frame before
  /// GameController.FullReset and the OnFinishChangingTheme event.
  /// </summary>
  IEnumerator _CO_FinishedChangeTheme(bool _auto_start)
  {
    if (trans_MP != null)
    {
      trans_MP.gameObject.SetActive(false);
    }
    if (trans_SP != null)
    {
      trans_SP.gameObject.SetActive(true);
    }

    PlayerData.Instance.s_theme = s_theme;
    PlayerData.Save();

    yield return null;

    GameController.Instance.FullReset();

    if (OnFinishChangingTheme != null)
    {
      OnFinishChangingTheme();
    }

    Debug.Log("Displayed, Finished loading theme: " + Time.realtimeSinceStartup);

    if (_auto_start)
    {//Only point that auto starts into the game
      UIController.Instance.Title_New();
    }
    yield break;
  }

  /// <summary>
  /// The one-frame wait means Start has already subscribed _OnSceneLoaded before the first theme
  /// scene is requested.
  /// </summary>
  IEnumerator StartChangeTheme()
  {
    yield return null;

    ChangeThemeFromStart();
  }

  /// <summary>
  /// Falls back to "US", and writes that into PlayerData, when the saved theme is not listed in
  /// GameSettings.themes.
  /// </summary>
  public void ChangeThemeFromStart()
  {
    s_theme = PlayerData.Instance.s_theme;

    if (!GameSettings.themes.Contains(s_theme))
    {
      s_theme = PlayerData.Instance.s_theme = "US";
    }

    // Clears the flags that Awake set, so that only the SP flag set below is pending for the
    // coming load.
    b_pendingBothScene = false;
    b_pendingMPScene = false;
    b_pendingSPScene = false;

    List<string> l_pendingScenes = new List<string>();

    if (s_theme == "US")
    {
      b_pendingBothScene = true;
      l_pendingScenes.Add("game_" + s_theme);
    }
    else
    {
      b_pendingSPScene = true;
      b_pendingMPScene = true;

      l_pendingScenes.Add("game_" + s_theme);
      l_pendingScenes.Add("game_US");
    }
    l_pendingScenes.Clear();

    l_pendingScenes.Add("game_" + s_theme);
    b_pendingBothScene = false;
    b_pendingSPScene = true;
    b_pendingMPScene = false;

    Debug.Log("Displayed, Load theme: " + Time.realtimeSinceStartup);

    SceneLoader.Instance.LoadScenesImmediateAtStart(() =>
    {
      StopAllCoroutines();
      StartCoroutine(_CO_FinishedChangeThemeFromStart());
    }, l_pendingScenes.ToArray());
  }

  /// <summary>
  /// Unlike _CO_FinishedChangeTheme, this neither saves PlayerData nor resets the game; it also
  /// hides go_ss.
  /// </summary>
  IEnumerator _CO_FinishedChangeThemeFromStart()
  {
    if (trans_MP != null)
    {
      trans_MP.gameObject.SetActive(false);
    }
    if (trans_SP != null)
    {
      trans_SP.gameObject.SetActive(true);
    }
    go_ss.SetActive(false);

    if (OnFinishChangingTheme != null)
    {
      OnFinishChangingTheme();
    }

    Debug.Log("Displayed, Finished loading theme: " + Time.realtimeSinceStartup);

    yield break;
  }

  /// <summary>
  /// Returns false and does nothing when the requested mode is already current; b_mp starts false,
  /// so the first request for single-player is ignored.
  /// </summary>
  public bool SwitchThemeByMode(bool _mp)
  {
    if (b_mp == _mp)
    {
      return false;
    }
    StopAllCoroutines();
    StartCoroutine(_CO_SwitchThemeByMode(_mp));
    return true;
  }

  /**
   * Only change the SP/MP container objects.
   */
  IEnumerator _CO_SwitchThemeByMode(bool _mp)
  {
    b_mp = _mp;
    // b_mp is updated before this exit, so when a single shared container, or none, serves both
    // modes, the mode is still recorded while nothing is toggled.
    if (trans_SP == trans_MP)
    {
      yield break;
    }
    Debug.Log("Switch to " + (_mp ? "MP" : "SP"));

    // The current menu stack list is read before the containers change and is passed back to
    // UpdateStacks afterwards.
    List<GenericMenuViewStack> l_static_stacks = UIController.Instance.viewController.l_menuStack;

    if (trans_SP != null)
    {
      Ixnonia.Utils.SetActive(trans_SP.gameObject, !_mp);
    }
    if (trans_MP != null)
    {
      Ixnonia.Utils.SetActive(trans_MP.gameObject, _mp);
    }

    UIController.Instance.viewController.UpdateStacks(l_static_stacks);

    yield break;
  }

  /* 
   * handlers 
   */
  public void addListeners()
  {
    // Subscribed in Start and removed in OnDestroy, so scene loads are only tracked while this
    // component is alive.
    GameController.OnGameStart_LoadFromProgress += _OnInitFromProgress;
    GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView += _OnUpdatedView;
    GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView += _OnFinishShow;
    SceneManager.sceneLoaded += _OnSceneLoaded;
  }

  public void removeListeners()
  {
    GameController.OnGameStart_LoadFromProgress -= _OnInitFromProgress;
    GenericMenuViewControllerEnum<UIView, UIBtn>.OnUpdatedView -= _OnUpdatedView;
    GenericMenuViewControllerEnum<UIView, UIBtn>.OnFinishedShowView -= _OnFinishShow;
    SceneManager.sceneLoaded -= _OnSceneLoaded;
  }

  /* 
     * private methods 
     */
  void _OnInitFromProgress(Progress _prog)
  {

  }

  void _OnUpdatedView(UIView _view)
  {

  }

  void _OnFinishShow(UIView _view)
  {
    if (_view == UIView.Screen_Main)
    {

    }
  }

  /// <summary>
  /// Scenes whose names do not start with "game_" are ignored. Flags are checked in the order Both,
  /// SP, MP, and at most one is consumed per scene, so with SP and MP both pending the first game
  /// scene becomes SP and the second becomes MP. The root objects are reparented under a new
  /// container that stays inactive until a finish coroutine shows it.
  /// </summary>
  void _OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
  {
    if (!_scene.name.StartsWith("game_"))
    {
      return;
    }

    if (b_pendingBothScene)
    {
      b_pendingBothScene = false;
      Transform trans = new GameObject("Both").transform;
      GameObject[] a_temp = _scene.GetRootGameObjects();
      for (int i = 0; i < a_temp.Length; i++)
      {
        a_temp[i].transform.parent = trans.transform;
      }
      // Both fields point at one transform, which _CO_SwitchThemeByMode and the Destroy step in
      // _CO_ChangeThemeAfter treat as a shared container.
      trans_SP = trans_MP = trans;

      trans.gameObject.SetActive(false);
    }
    else if (b_pendingSPScene)
    {
      b_pendingSPScene = false;
      trans_SP = new GameObject("SP").transform;
      GameObject[] a_temp = _scene.GetRootGameObjects();
      for (int i = 0; i < a_temp.Length; i++)
      {
        a_temp[i].transform.parent = trans_SP.transform;
      }
      trans_SP.gameObject.SetActive(false);
    }
    else if (b_pendingMPScene)
    {
      b_hasMP = true;
      b_pendingMPScene = false;
      trans_MP = new GameObject("MP").transform;
      GameObject[] a_temp = _scene.GetRootGameObjects();
      for (int i = 0; i < a_temp.Length; i++)
      {
        a_temp[i].transform.parent = trans_MP.transform;
      }
      trans_MP.gameObject.SetActive(false);
    }
  }

  /* 
   * editor 
   */

  /* 
   * unity callbacks 
   */

  void Awake()
  {
    // All three flags are set here, but ChangeThemeFromStart resets them one frame later, before
    // it loads anything.
    Instance = this;

    b_pendingSPScene = true;
    b_pendingMPScene = true;
    b_pendingBothScene = true;
    StartCoroutine("StartChangeTheme");
  }

  // Use this for initialization
  void Start()
  {
    addListeners();
  }

  void OnDestroy()
  {
    removeListeners();

    // Instance becomes null on destroy, so later callers of ThemeController.Instance must handle
    // null.
    Instance = null;
  }

  // Update is called once per frame
  void Update()
  {

  }
}
