/*
 * Runs the multiplayer character selection screen. Each of four buttons picks a character ID, and
 * Select updates that player's slot picture and outline; for the local player it also updates the
 * selection markers and description. d_ID2cID caches each player's character by user ID:
 * OnBeginShow seeds it from the player list, local clicks write to it, and _OnSyncMetaData
 * compares it with synced state so only changed players are redrawn. Update shows a countdown five
 * seconds short of the wait timer, and the sync handler is subscribed on show and removed on hide.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class SelectCharComponent : GenericMenuViewComponent
{
    [Space(20)]
    public List<Texture2D> l_tex;
    public List<Texture2D> l_tex_outline;

    [Space(20)]
    public List<GenericMenuViewBtn> l_btns;
    public List<GameObject> l_selected;

    [Space(20)]
    public List<Transform> l_scale;
    public List<UITexture> l_chars;
    public List<UITexture> l_char_colors;
    public List<UITweener> l_twns;

    [Space(20)]
    public UILabel lbl_desc;
    public UISprite spr_color;

    [Space(20)]
    public UILabel lbl_timer;

    [Space(20)]
    public UITweenerAnimation anim_cd;

    public int i_cd;


    public Dictionary<string, string> d_ID2cID = new Dictionary<string, string>();

    protected override void OnBeginShow()
    {
        base.OnBeginShow();

        for (int i = 0; i < l_btns.Count; i++)
        {
            // The copy is needed because the lambda would otherwise capture the shared loop
            // variable, and every button would see its final value.
            int _index = i;
            l_btns[i].SetCallback(() => {

                d_ID2cID[GameController.Instance.gc_multiplayer.s_selfID] = GetID(_index);

                Select(true, GameController.Instance.gc_multiplayer.selfPlayer.i_index, GetID(_index));
            });
        }

        // Slots are indexed from 0 while player i_index is 1-based, so slot i belongs to player i
        // + 1. Slots beyond the player count are hidden.
        for (int i = 0; i < l_char_colors.Count; i++)
        {
            l_char_colors[i].blendColor = GameUtils.PlayerIndexToColor(i + 1);
            l_char_colors[i].gameObject.SetActive(GameController.Instance.gc_multiplayer.l_players.Count > i);
        }

        spr_color.color = GameUtils.PlayerIndexToColor(GameController.Instance.gc_multiplayer.selfPlayer.i_index);

        for (int i = 0; i < l_chars.Count; i++)
        {
            // The local player's picture is full size at depth -20, while the others are scaled to
            // 0.7 at depth -10.
            l_chars[i].depth = (i + 1 == GameController.Instance.gc_multiplayer.selfPlayer.i_index) ? -20 : -10;
            l_chars[i].gameObject.SetActive(GameController.Instance.gc_multiplayer.l_players.Count > i);
            l_scale[i].localScale = (i + 1 == GameController.Instance.gc_multiplayer.selfPlayer.i_index) ? Vector3.one : new Vector3(0.7f, 0.7f, 0.7f);
        }

        // Clearing after the callbacks are set is harmless, since those callbacks only run on
        // later clicks.
        d_ID2cID.Clear();

        for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++)
        {
            PlayerState _ps = GameController.Instance.gc_multiplayer.l_players[i];

            d_ID2cID[_ps.s_uID] = _ps.s_cID;

            // The initial drawing passes false, so it skips the bounce tween.
            Select(_ps.s_uID == GameController.Instance.gc_multiplayer.s_selfID, _ps.i_index, _ps.s_cID, false);
        }

        // This subscription must stay paired with the removal in OnBeginHide, or each showing
        // would add another handler.
        GC.GC_Multiplayer.OnSyncMetaData += _OnSyncMetaData;

        // The countdown is the wait time minus five, rounded up and floored at 0. For example,
        // 12.3 s left gives 8.
        i_cd = (int)Mathf.Max(0, Mathf.Ceil(GameController.Instance.gc_time.f_time_wait - 5f));
        anim_cd.Play("Countdown", true, true);
    }

    protected override void OnBeginHide()
    {
        base.OnBeginHide();

        GC.GC_Multiplayer.OnSyncMetaData -= _OnSyncMetaData;
    }

    private void _OnSyncMetaData()
    {
        for (int i = 0; i < GameController.Instance.gc_multiplayer.l_players.Count; i++)
        {
            string s_uid = GameController.Instance.gc_multiplayer.l_players[i].s_uID;
            if (s_uid == GameController.Instance.gc_multiplayer.s_selfID)
                continue;

            PlayerState _ps = GameController.Instance.gc_multiplayer.GetPlayerByID(s_uid);

            // A player missing from the cache ends the whole pass with return, so players after it
            // in the list are not checked on this sync.
            if (!d_ID2cID.ContainsKey(s_uid))
                return;

            if (d_ID2cID[s_uid] != _ps.s_cID)
            {
                d_ID2cID[s_uid] = _ps.s_cID;

                Select(false, _ps.i_index, _ps.s_cID);
            }
        }
    }

    public override void Update()
    {
        base.Update();

        if (!isShowing)
            return;

        {
            // Uses the same formula as OnBeginShow. Effects fire only on whole-second changes: the
            // sound for values 5 down to 0, and the animation only for values above 0.
            int i_newCD = (int)Mathf.Max(0, Mathf.CeilToInt(GameController.Instance.gc_time.f_time_wait - 5));

            if (i_newCD != i_cd)
            {
                i_cd = i_newCD;

                if (i_newCD > 0)
                    anim_cd.Play("Countdown", true, true);

                if (i_newCD >= 0 && i_newCD <= 5)
                    AudioSet.playSFX("countdown");
            }

            // The number is hidden above 20. For example, a wait of 25.5 s gives 21 and a blank
            // label.
            lbl_timer.text = (i_newCD > 20) ? string.Empty : i_newCD.ToString("N0");
        }
    }

    public string GetDesc(string _s)
    {
        if (_s == Chars.wolverine)
            return "消除自己 2 級及以下的建築物  \n(發動條件: 築成 lv 7 建設) (己方炸彈不會在自己場地倒數)";

        if (_s == Chars.flash)
            return "令所有對手 3 秒內操控方向倒轉  \n(發動條件: 築成 lv 7 建設)";

        if (_s == Chars.catwoman)
            return "獲得一塊石頭  (發動條件: 築成 lv 7 建設)\n給所有對手 1 塊石頭  (發動條件: 每消滅 10 層石頭)";

        if (_s == Chars.joker)
            return "放置一枚計時炸彈到下家場地，倒數完結時爆出 4 塊石頭\n(發動條件: 築成 lv 7 建設)";

        return string.Empty;
    }

    /// <summary>
    /// The order 0 to 3 here must match the list order used by GetTexture, GetTextureOutline and
    /// the l_selected markers. Any other index yields an empty string.
    /// </summary>
    public string GetID(int _i)
    {
        switch (_i)
        {
            case 0: return Chars.wolverine;
            case 1: return Chars.flash;
            case 2: return Chars.catwoman;
            case 3: return Chars.joker;
        }

        return string.Empty;
    }

    public Texture2D GetTexture(string _s)
    {
        if (Chars.wolverine == _s)
            return l_tex[0];
        if (Chars.flash == _s)
            return l_tex[1];
        if (Chars.catwoman == _s)
            return l_tex[2];
        if (Chars.joker == _s)
            return l_tex[3];

        return null;
    }

    public Texture2D GetTextureOutline(string _s)
    {
        if (Chars.wolverine == _s)
            return l_tex_outline[0];
        if (Chars.flash == _s)
            return l_tex_outline[1];
        if (Chars.catwoman == _s)
            return l_tex_outline[2];
        if (Chars.joker == _s)
            return l_tex_outline[3];

        return null;
    }

    /// <summary>
    /// _index is the 1-based player index, so player 2 uses slot 1. An unknown ID gives null
    /// textures.
    /// </summary>
    public void Select(bool _self, int _index, string _ID, bool _animate = true)
    {
        if (_self)
        {
            for (int i = 0; i < l_selected.Count; i++)
            {
                l_selected[i].gameObject.SetActive(GetID(i) == _ID);
            }

            lbl_desc.text = GetDesc(_ID);
        }

        if(_animate)
            Utils.ResetAndPlay(l_twns[_index - 1], true);

        l_chars[_index - 1].mainTexture = GetTexture(_ID);
        l_char_colors[_index - 1].mainTexture = GetTextureOutline(_ID);
    }

    #region DEBUG
    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    #endregion
}
