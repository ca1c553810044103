/// <summary>
/// Password entry popup for joining a multiplayer room. Init wires confirm to submit the label text
/// and cancel to go back, then builds the arrow-key navigation state. Each LateUpdate while showing
/// handles the back and enter keys, tracks whether the password field has lost focus, and then runs
/// UpdateKeyboard. The keyboard state is held in three parallel lists indexed like l_btns;
/// i_current is the highlighted button, and -1 means none.
/// </summary>
public class MPComponent_Join : GenericMenuViewComponent
{
    public UILabel lbl_pw;
    public UIInput input_pw;

    public GenericMenuViewBtn btn_confirm;
    public GenericMenuViewBtn btn_cancel;

    private bool b_pwFocused;

    private int i_current;

    private System.Collections.Generic.List<GenericMenuViewBtn> l_btns = new System.Collections.Generic.List<GenericMenuViewBtn>();
    private System.Collections.Generic.List<KeyboardMatrix> l_mats = new System.Collections.Generic.List<KeyboardMatrix>();
    private System.Collections.Generic.List<System.Collections.Generic.List<UISprite>> l_sprs = new System.Collections.Generic.List<System.Collections.Generic.List<UISprite>>();

    /// <summary>
    /// Registers only the confirm button with one horizontal matrix, so arrow keys can reach
    /// confirm but not cancel.
    /// </summary>
    public void InitKeyboard()
    {
        i_current = -1;
        l_btns.Clear();
        l_mats.Clear();
        l_sprs.Clear();
        l_btns.Add(btn_confirm);
        l_mats.Add(KeyboardMatrix.Horizontal());
        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(new System.Collections.Generic.List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void UpdateKeyboard()
    {
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                // The highlight is painted before this frame's navigation, so a key press shows on
                // the next frame.
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1f;
            }
        }
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
            // While nothing is selected, any arrow key picks a starting button through Any.
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.LeftArrow) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.RightArrow) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.UpArrow) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Any(l_btns, l_mats);
            }
        }
        else
        {
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.UpArrow))
            {
                i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
            }
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.DownArrow))
            {
                i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
            }
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.LeftArrow))
            {
                i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
            }
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.RightArrow))
            {
                i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
            }
            // This enter check uses the Popup view, while LateUpdate checks MP_Join, so the two
            // can fire separately.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Popup))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    public void Init()
    {
        btn_confirm.s_sfx = "mp_confirm_btn";
        // Submits the label's text, which is what the input field writes into.
        btn_confirm.SetCallback(() => UIController_MP.Instance.Join_Confirm(lbl_pw.text));
        btn_cancel.s_sfx = "mp_reject_btn";
        btn_cancel.SetCallback(() => UIController.Instance.Back());
        InitKeyboard();
    }

    protected override void OnFinishShow()
    {
        base.OnFinishShow();
        // Focuses the password field only once the show animation has finished.
        input_pw.isSelected = true;
    }

    private void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Join))
        {
            btn_cancel.a_callback();
        }
        if (UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Join))
        {
            btn_confirm.a_callback();
        }
        // Edge detection: ApplicationChrome.Apply runs once, on the frame the field goes from
        // focused to unfocused.
        if (!b_pwFocused)
        {
            if (input_pw.isSelected)
            {
                b_pwFocused = true;
            }
        }
        else if (!input_pw.isSelected)
        {
            b_pwFocused = false;
            ApplicationChrome.Apply();
        }
        UpdateKeyboard();
    }

    [UnityEngine.ContextMenu("Debug")]
    private void d_debug()
    {
    }
}
