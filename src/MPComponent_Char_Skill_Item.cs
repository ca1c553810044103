/*
 * Drives one skill row whose details panel can be expanded and collapsed. Init binds the details
 * button to the show callback. ShowDetails rebinds it to hide, and HideDetails binds it back, so
 * the same button toggles. Every button callback is ignored while twn_details is running, so
 * clicks during a transition do nothing. Hide and Show collapse or restore the whole row while
 * another row is expanded.
 */
using DG.Tweening;

public class MPComponent_Char_Skill_Item : UnityEngine.MonoBehaviour
{
    [UnityEngine.SpaceAttribute(20f)]
    public UITweenerAnimation anim;

    public UITweener twn_details;

    [UnityEngine.SpaceAttribute(20f)]
    public GenericMenuViewBtn btn_demo;

    public GenericMenuViewBtn btn_details;
    public GenericMenuViewBtn btn_details_close;

    private System.Action a_show;
    private System.Action a_hide;
    private System.Action a_demo;


    public System.Collections.Generic.List<MPComponent_Char_Skill_Item.LvlHighlight> l_lvl_highlight_lbls = new System.Collections.Generic.List<MPComponent_Char_Skill_Item.LvlHighlight>();

    public void Init(int _level, System.Action _show, System.Action _hide, System.Action _demo)
    {
        // Resets the details tween to its start, so the panel begins collapsed and the enabled
        // check in the callbacks passes.
        Ixnonia.Utils.ResetTween(twn_details, 0f);
        a_show = _show;
        a_hide = _hide;
        a_demo = _demo;
        // The generic click sound is muted because ShowDetails and HideDetails play their own
        // sounds.
        btn_details.b_dontPlayGenericSfx = true;
        btn_details.SetCallback(() =>
        {
            if (!twn_details.enabled)
            {
                a_show();
            }
        });
        btn_details_close.b_dontPlayGenericSfx = true;
        btn_details_close.SetCallback(() =>
        {
            if (!twn_details.enabled)
            {
                a_hide();
            }
        });
        btn_demo.s_sfx = "mp_confirm_btn";
        btn_demo.SetCallback(a_demo);
        anim.Reset("Details", false);
        anim.Reset("Details_Active", false);
        anim.Reset("Close", false);
    }

    public void ShowDetails(int _lvl)
    {
        anim.Play("Details", true, true);
        foreach (UITweener tween in anim.Get("Details_Active").twns)
        {
            tween.gameObject.SetActive(true);
        }
        // Dims every level label to half alpha except the one for the current level. At level 2,
        // only the label with i_lvl 2 stays fully opaque.
        for (int i = 0; i < l_lvl_highlight_lbls.Count; i++)
        {
            if (l_lvl_highlight_lbls[i].i_lvl != _lvl)
            {
                l_lvl_highlight_lbls[i].lbl.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
            }
            else
            {
                l_lvl_highlight_lbls[i].lbl.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
            }
        }
        AudioSet.playSFX("mp_confirm_btn");
        btn_details.SetCallback(() =>
        {
            if (!twn_details.enabled)
            {
                a_hide();
            }
        });
    }

    public void HideDetails(System.Action _a_callback)
    {
        foreach (UITweener tween in anim.Get("Details_Active").twns)
        {
            tween.gameObject.SetActive(false);
        }
        // Kills any earlier "csi" sequence first, so repeated close requests do not stack
        // callbacks. The caller's callback runs only after Details_Close finishes.
        DOTween.Kill("csi", false);
        DOTween.Sequence()
            .SetId("csi")
            .Append(DOTweenUtil.DOPlayTweenAnimation(anim, "Details_Close", true, true, false))
            .AppendCallback(() => Ixnonia.Utils.Callback(_a_callback));
        btn_details.SetCallback(() =>
        {
            if (!twn_details.enabled)
            {
                a_show();
            }
        });
        AudioSet.playSFX("mp_reject_btn");
    }

    public void Hide()
    {
        anim.Play("Close", true, true);
    }

    public void Show()
    {
        // Plays the same Close animation as Hide, with the other direction flag.
        anim.Play("Close", false, true);
    }

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    private void Awake()
    {
    }

    private void Start()
    {
        addListeners();
    }

    private void OnDestroy()
    {
        removeListeners();
    }

    private void Update()
    {
    }

    [UnityEngine.ContextMenu("Debug")]
    private void d_debug()
    {
    }

    /// <summary>
    /// Pairs a skill level with the label that is highlighted when the character is at that level.
    /// </summary>
    [System.Serializable]
    public class LvlHighlight
    {
        public int i_lvl;
        public UILabel lbl;
    }
}
