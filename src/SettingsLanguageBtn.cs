/*
 * Represents one row of the language list. Init stores the language key, label text and click
 * action, and UpdateElements marks the row for the current language with a different sprite and
 * turns off its collider.
 */
using UnityEngine;

public class SettingsLanguageBtn : MonoBehaviour
{
    public UISprite spr;
    public UILabel lbl;

    public GenericMenuViewBtn btn;

    public string lang;

    public System.Action a_callback;


    public void Init(string _lang, string _lbl, System.Action _a_callback)
    {
        lbl.text = _lbl;
        lang = _lang;

        a_callback = _a_callback;
        btn.SetCallback(_a_callback);
    }

    public void UpdateElements(bool _b_active)
    {
        if (_b_active)
        {
            spr.spriteName = "btn_gen_3_1_enable";
            // Turning off the collider only blocks pointer clicks; SettingsLanguageComponent can
            // still call the button's callback on keyboard Enter.
            btn.GetComponent<Collider>().enabled = false;
        }
        else
        {
            spr.spriteName = "btn_gen_3_2_enable";
            btn.GetComponent<Collider>().enabled = true;
        }
    }

    #region ADD/REMOVE LISTENER

    public void addListeners()
    {
        
    }

    public void removeListeners()
    {
        
    }
    #endregion

    #region SYSTEM

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }
    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    #region DEBUG
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
