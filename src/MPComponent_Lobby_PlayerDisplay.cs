/// <summary>
/// Draws one lobby slot, either as a joined player (icon, name, border color by index) or as an
/// empty placeholder. b_empty remembers that the slot was last drawn as empty, so the entry
/// animation plays only when that slot fills.
/// </summary>
public class MPComponent_Lobby_PlayerDisplay : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject go_icon_empty;

    public UITexture tex_icon;
    public UISprite spr_border;
    public UITweenerAnimation anim;
    public UILabel lbl_name;

    private bool b_empty;

    public void Init(PlayerState _player)
    {
        Ixnonia.Utils.SetActive(tex_icon.gameObject, true);
        Ixnonia.Utils.SetActive(go_icon_empty, false);
        tex_icon.mainTexture = ResourceController.Instance.GetCharIcon(_player.s_cID, _player.s_sID);
        tex_icon.MakePixelPerfect();
        spr_border.color = GameUtils.PlayerIndexToColor(_player.i_index);
        lbl_name.text = _player.s_name;
        // The animation plays only on an empty-to-filled change, so a later Refresh with the same
        // player does not replay it. A slot that was never set empty does not animate.
        if (b_empty)
        {
            b_empty = false;
            anim.Play("animation_0", true, true);
        }
    }

    public void InitEmpty(int _i)
    {
        Ixnonia.Utils.SetActive(tex_icon.gameObject, false);
        Ixnonia.Utils.SetActive(go_icon_empty, true);
        // Even an empty slot gets its index color, so the four positions stay recognizable.
        spr_border.color = GameUtils.PlayerIndexToColor(_i);
        lbl_name.text = string.Empty;
        b_empty = true;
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
}
