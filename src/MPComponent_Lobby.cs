/// <summary>
/// Multiplayer lobby screen with four player slots, a room number, and a button row that differs
/// for host and joiner. Init records whether this client hosts or joins, resets the slots, wires
/// the buttons and builds arrow-key navigation over three buttons. Refresh rebuilds the slots and
/// button states from the multiplayer controller. It runs from Init and again whenever metadata
/// syncs while the screen is showing. Update shows a loading indicator until four players are
/// present. LateUpdate handles the back key and keyboard selection, but pauses selection while any
/// view animation is playing.
/// </summary>
public class MPComponent_Lobby : GenericMenuViewComponent
{
    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_room_no;

    public UILabel lbl_room_no;

    [UnityEngine.SpaceAttribute(20f)]
    public System.Collections.Generic.List<UnityEngine.GameObject> l_go_player_empty;

    public System.Collections.Generic.List<MPComponent_Lobby_PlayerDisplay> l_display;

    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_loading;

    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_start;

    public GenericMenuViewBtn btn_start;
    public GenericMenuViewBtn btn_cancel;

    [UnityEngine.SpaceAttribute(20f)]
    public UnityEngine.GameObject go_join;

    public UnityEngine.GameObject go_forceStart;

    public GenericMenuViewBtn btn_join_cancel;
    public GenericMenuViewBtn btn_join_forceStart;


    private float f_loading_timer;
    private MPType m_type;

    private int i_current;

    private System.Collections.Generic.List<GenericMenuViewBtn> l_btns = new System.Collections.Generic.List<GenericMenuViewBtn>();
    private System.Collections.Generic.List<KeyboardMatrix> l_mats = new System.Collections.Generic.List<KeyboardMatrix>();
    private System.Collections.Generic.List<System.Collections.Generic.List<UISprite>> l_sprs = new System.Collections.Generic.List<System.Collections.Generic.List<UISprite>>();

    private GameController m_gc
    {
        get
        {
            return GameController.Instance;
        }
    }

    public void Init(MPType _type, string _cID, string _sID, string _room = "")
    {
        m_type = _type;
        // For joiners, the room number comes from the caller; for hosts, Refresh fills it in once
        // a room exists.
        if (m_type == MPType.Join && !string.IsNullOrEmpty(_room))
        {
            go_room_no.SetActive(true);
            lbl_room_no.text = string.Format("Room # {0}", _room);
        }
        else
        {
            go_room_no.SetActive(false);
        }
        // Shows every empty placeholder and hides every display before Refresh redraws them.
        for (int i = 0; i < l_go_player_empty.Count; i++)
        {
            l_go_player_empty[i].SetActive(true);
        }
        for (int i = 0; i < l_display.Count; i++)
        {
            l_display[i].gameObject.SetActive(false);
        }
        btn_start.s_sfx = "mp_confirm_btn";
        btn_start.SetCallback(() =>
        {
            // Pressing start does nothing with no players, matching the disabled look Refresh
            // gives the button.
            if (m_gc.gc_multiplayer.l_players.Count > 0)
            {
                UIController_MP.Instance.Lobby_Start();
            }
        });
        btn_cancel.s_sfx = "mp_reject_btn";
        btn_cancel.SetCallback(UIController_MP.Instance.Lobby_Cancel);
        btn_join_cancel.s_sfx = "mp_reject_btn";
        btn_join_cancel.SetCallback(UIController_MP.Instance.Lobby_Cancel);
        btn_join_forceStart.s_sfx = "mp_confirm_btn";
        btn_join_forceStart.SetCallback(UIController_MP.Instance.Lobby_Start);
        Refresh();
        // Navigation order is join-cancel, cancel, start, each with its own horizontal matrix.
        // l_sprs is filled in that same order so its indexes match i_current.
        l_btns.Clear();
        l_btns.Add(btn_join_cancel);
        l_btns.Add(btn_cancel);
        l_btns.Add(btn_start);
        l_mats.Clear();
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_mats.Add(KeyboardMatrix.Horizontal());
        l_sprs.Clear();
        for (int i = 0; i < l_btns.Count; i++)
        {
            l_sprs.Add(new System.Collections.Generic.List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
        }
    }

    public void Refresh()
    {
        // The host's room number appears only after the room is joined and a non-empty ID is
        // cached.
        if (m_type == MPType.Host && PUNConnection.Instance.b_joinedRoom && !string.IsNullOrEmpty(PUNConnection.Instance.s_cachedRoomID))
        {
            Ixnonia.Utils.SetActive(go_room_no, true);
            lbl_room_no.text = string.Format("Room # {0}", PUNConnection.Instance.s_cachedRoomID);
        }
        if (m_type == MPType.Host)
        {
            Ixnonia.Utils.SetActive(go_start, true);
            Ixnonia.Utils.SetActive(go_join, false);
            if (m_gc.gc_multiplayer.l_players.Count > 0)
            {
                btn_start.GetComponent<UnityEngine.Collider>().enabled = true;
                btn_start.GetComponent<UIButtonColors>().SetState(UIButtonColors.State.Normal, true);
            }
            else
            {
                btn_start.GetComponent<UnityEngine.Collider>().enabled = false;
                btn_start.GetComponent<UIButtonColors>().SetState(UIButtonColors.State.Disabled, true);
            }
        }
        else
        {
            Ixnonia.Utils.SetActive(go_start, false);
            Ixnonia.Utils.SetActive(go_join, true);
        }
        if (m_gc.gc_multiplayer.selfPlayer != null)
        {
            for (int i = 0; i < l_display.Count; i++)
            {
                Ixnonia.Utils.SetActive(l_display[i].gameObject, true);
                // Rotates the 1-based indices so that slot 0 is always this client. With self
                // index 3, slots 0 to 3 show players 3, 4, 1, 2; for example, (3+2-1)%4+1 gives 1.
                int index = (m_gc.gc_multiplayer.selfPlayer.i_index + i - 1) % 4 + 1;
                if (m_gc.gc_multiplayer.HasPlayerByIndex(index))
                {
                    PlayerState player = m_gc.gc_multiplayer.GetPlayerByIndex(index);
                    l_display[i].Init(player);
                }
                else
                {
                    l_display[i].InitEmpty(index);
                }
            }
        }
        else
        {
            // Before this client has a player, the slots show empty placeholders numbered 1
            // onward.
            for (int i = 0; i < l_display.Count; i++)
            {
                Ixnonia.Utils.SetActive(l_display[i].gameObject, true);
                l_display[i].InitEmpty(i + 1);
            }
        }
    }

    public override void addListeners()
    {
        base.addListeners();
        // Subscribes to a static event; removeListeners must unsubscribe, or the handler outlives
        // this view.
        GC.GC_Multiplayer.OnSyncMetaData += OnSyncMetaData;
    }

    public override void removeListeners()
    {
        base.removeListeners();
        GC.GC_Multiplayer.OnSyncMetaData -= OnSyncMetaData;
    }

    private void OnSyncMetaData()
    {
        if (isShowing)
        {
            Refresh();
        }
    }

    public override void Update()
    {
        base.Update();
        Ixnonia.Utils.SetActive(go_loading, m_gc.gc_multiplayer.l_players.Count < 4);
    }

    private void LateUpdate()
    {
        if (!isShowing)
        {
            return;
        }
        if (UIController.Instance.LateUpdate_BackBtn(UIView.MP_Lobby))
        {
            UIController_MP.Instance.Lobby_Cancel();
        }
        for (int i = 0; i < l_sprs.Count; i++)
        {
            for (int j = 0; j < l_sprs[i].Count; j++)
            {
                l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1f;
            }
        }
        // Keyboard selection waits for animations to finish, but the highlight and back key are
        // still handled above.
        for (int i = 0; i < anim.l_animations.Count; i++)
        {
            if (anim.l_animations[i].IsPlaying())
            {
                return;
            }
        }
        i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
        if (i_current == -1)
        {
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
            // Enter triggers the selected button's callback directly, bypassing the button's click
            // handling.
            if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.MP_Lobby))
            {
                l_btns[i_current].a_callback();
            }
        }
    }

    [UnityEngine.ContextMenu("Debug")]
    private void d_debug()
    {
    }
}
