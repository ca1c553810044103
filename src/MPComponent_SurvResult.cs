/*
 * Runs the end-of-match result screen. Init takes the own place, the player count and the players,
 * and decides how many rows, counted up from the bottom, are revealed. OnFinishShow fades those
 * names in one after another and then shows the next button. The first press runs ShowTreasure,
 * which moves the own row, hides the others and opens the reward box; the second press returns
 * home through UIController. Init must run before the screen finishes showing, because the show
 * callbacks read the counts it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DG.Tweening;

using Ixnonia;

using Random = UnityEngine.Random;

public class MPComponent_SurvResult : GenericMenuViewComponent
{
  [Space(20)]
  public List <UILabel

  >
    l_names;
  public List <UISprite

  >
    l_colors;
  public List <UITweenerAnimation

  >
    l_anims_names;

  public List <UILabel

  >
    l_lbl_place;
  public List <UITweenerAnimation

  >
    l_anims_place;

  [Space(20)]
  public UITweenerAnimation
    anim_box;

  public UISprite
    spr_box;

  public UITweenerAnimation
    anim_gift;

  public UISprite
    spr_gift;

  public UILabel
    lbl_gift;

  [Space(20)]
  public GenericMenuViewBtn
    btn_next;

  /// <summary>
  /// i_shown_place is how many rows, counted up from the last place, get revealed.
  /// </summary>
  private int
    i_self_place,
    i_shown_place,
    i_total_players;

  public
    void Init(int _place, int _totalPlayers, List <PlayerState

    > _players)
    {
      this.i_self_place = _place;
      this.i_total_players = _totalPlayers;

      this.i_shown_place = 0;


      // Places 1 and 2 reveal every row; from place 3 on, the reveal stops at the own row. With 4
      // players, place 3 reveals 2 rows and place 4 reveals 1.
      if (this.i_self_place <= 2)
        this.i_shown_place = _totalPlayers;
      else
        this.i_shown_place = _totalPlayers - this.i_self_place + 1;

      for (int i = 0; i < 4; i++) {
        // Row i shows when it lies within the revealed rows and a player exists for it. With 4
        // players and 2 revealed, rows 2 and 3 show; with 3 players, row 3 stays off.
        this.l_anims_names[i].gameObject.SetActive ((this.i_shown_place >= _totalPlayers - i) && _totalPlayers > i);

        this.l_lbl_place[i].gameObject.SetActive ((this.i_shown_place >= _totalPlayers - i) && _totalPlayers > i);
      }

      for (int i = 0; i < 4; i++) {
        this.l_names[i].enabled = false;
        this.l_colors[i].enabled = false;
      }

      // Fills from the bottom row up: row total-i-1 takes player Count-1-i, so when the list
      // length equals the player count, row r gets _players[r].
      for (int i = 0; i < this.i_shown_place; i++) {
        if (_totalPlayers - i - 1 < 0)
          continue;

        this.l_names[_totalPlayers - i - 1].enabled = true;
        this.l_names[_totalPlayers - i - 1].text = _players[_players.Count - 1 - i].s_name;

        this.l_colors[_totalPlayers - i - 1].enabled = true;
        this.l_colors[_totalPlayers - i - 1].color = GameUtils.PlayerIndexToColor (_players[_players.Count - 1 - i].i_index);
      }

      // Places outside 1 to 4 keep whatever box sprite was set before.
      if (this.i_self_place == 1)
        this.spr_box.spriteName = "treasure_gold";
      else if (this.i_self_place == 2)
        this.spr_box.spriteName = "treasure_silver";
      else if (this.i_self_place == 3)
        this.spr_box.spriteName = "treasure_bronze";
      else if (this.i_self_place == 4)
        this.spr_box.spriteName = "treasure_stone";

      // Places 1 to 3 win one item; any other place wins 200 currency.
      if (this.i_self_place <= 3) {
        this.spr_gift.spriteName = "removestone_button_icon";
        this.lbl_gift.text = "X 1";
      }
      else {
        this.spr_gift.spriteName = "currency";
        this.lbl_gift.text = "X 200";
      }

      for (int i = 0; i < this.l_anims_names.Count; i++)
        this.l_anims_names[i].Reset ("Show", false);

      for (int i = 0; i < this.l_anims_place.Count; i++) {
        this.l_anims_place[i].Reset ("Hide", false);
        this.l_anims_place[i].Reset ("Move", false);
      }

      this.anim_box.Reset ("Show", false);
      this.anim_gift.Reset ("Show", false);

      this.anim.Reset ("nextBtn", false);
    }

  protected override void OnFinishShow()
    {
      base.OnFinishShow ();

      // Names start 0.05 seconds apart, bottom row first. f_finish waits one step past the last
      // start plus one Show duration: 4 rows with a 0.3 s clip give 0.05 + 0.2 + 0.3 = 0.55 s.
      float
        f_duration = this.l_anims_names[0].Duration ("Show"),
        f_finish = 0.05f + this.i_shown_place * 0.05f + f_duration;

      for (int i = 0; i < this.i_shown_place; i++) {
        // The copy is needed because the closures would otherwise share the single loop variable
        // i, which already equals i_shown_place when the callbacks run.
        var n_place = i;

        DOTween.Sequence ().AppendInterval (0.05f + 0.05f * i).AppendCallback (() => {
          this.l_anims_names[i_total_players - n_place - 1].Play ("Show", true, true);
        });
      }

      DOTween.Sequence ().AppendInterval (f_finish).AppendCallback (() => {
        this.anim.Play ("nextBtn", true, true);

        // The callback first replaces itself with an empty one, so further presses do nothing
        // until ShowTreasure installs the home callback.
        btn_next.SetCallback (() => {
          //remove this temporarily
          btn_next.SetCallback (() => {
          });

          ShowTreasure();
        });
      });
    }

  private
    void ShowTreasure()
    {
      this.anim.Play ("nextBtn", false, true);

      float
        f_duration = this.l_anims_names[0].Duration ("Move");

      for (int i = 0; i < this.i_shown_place; i++) {
        var n_place = i;

        // Rows that Init left inactive are skipped.
        if (this.l_anims_names[i_total_players - n_place - 1].gameObject.activeSelf == false)
          continue;

        // Row index total-n_place-1 holds place total-n_place, so the own row is the one at index
        // i_self_place-1. That row moves while every other revealed row hides.
        if (this.i_self_place == (i_total_players - n_place)) {
          this.l_anims_names[i_total_players - n_place - 1].Play ("Move", true, true);
          this.l_anims_place[i_total_players - n_place - 1].Play ("Move", true, true);
        }
        else {
          this.l_anims_names[i_total_players - n_place - 1].Play ("Hide", true, true);
          this.l_anims_place[i_total_players - n_place - 1].Play ("Hide", true, true);
        }
      }

      // The box waits one Move duration of the first row's clip, so it appears after the rows have
      // shifted. It then opens after a half-second pause, before the gift shows.
      DOTween.Sequence ()
      .AppendInterval (f_duration)
      .Append (anim_box.DOPlayTweenAnimation ("Show"))
      .AppendInterval (0.5f)
      .Append (anim_box.DOPlayTweenAnimation ("OpenTreasure"))
      .Append (anim_gift.DOPlayTweenAnimation ("Show"))
      .AppendCallback (() => {
        this.anim.Play ("nextBtn", true, true);

        btn_next.SetCallback (() => {
          UIController.Instance.ResultMP_Home(); 
        });
      });
    }

#region debug
  [ContextMenu ("Debug")]
  void d_debug()
    {
    }
#endregion
}
