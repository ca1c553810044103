/*
 * Shows one player's entry on a multiplayer scoreboard. Init sets the name, a zero score and the
 * first position. SetScore animates the label toward a new value, and SetRank moves the entry to a
 * target transform and shows the crown for first place. Each tween restarts only when its value or
 * target actually changes.
 */
using UnityEngine;
using DG.Tweening;
using Ixnonia;

public class ScoreView_mp : MonoBehaviour
{
    public Transform parent;

    public TweenTransform twn;
    public TweenLabel twn_score;

    [Space(20)]
    public UILabel lbl_name;
    public UILabel lbl_score;
    public GameObject go_crown;

    [Space(20)]
    public Transform trans_tile;
    public UI2DSprite spr_tile;
    public UI2DSprite spr_building;

    public UITweenerAnimation anim;

    public string ID;
    public int i_score;
    public Transform trans_to;

    public int i_tile;

    public void Init(string _id, string _name, Transform _to)
    {
        ID = _id;

        lbl_name.text = _name;
        go_crown.SetActive(false);
        lbl_score.text = "0";
        i_score = 0;

        SetRank(_to, false);

        i_tile = 1;
        SetTile(1, false);
    }

    public void UpdateName(string _name)
    {
        lbl_name.text = _name;
    }

    /// <summary>
    /// The tween starts from the number currently on the label, not from the old i_score, so a
    /// change in mid-tween continues from what is shown. For example, a label showing "120" with a
    /// new score of 150 tweens from 120 to 150. An unparsable label starts from 0, and an unchanged
    /// score does nothing.
    /// </summary>
    public void SetScore(int _score)
    {
        if (i_score != _score)
        {
            i_score = _score;

            int i_now = 0;
            int.TryParse(lbl_score.text, out i_now);

            twn_score.from = i_now;
            twn_score.to = i_score;

            Utils.ResetAndPlay(twn_score, true);
        }
    }

    public void SetRank(Transform _to, bool _first)
    {
        go_crown.SetActive(_first);

        // trans_to is null before the first call, so Init always starts the move. Later calls with
        // a target at the same position leave the running tween alone.
        if (trans_to == null || _to.position != trans_to.position)
        {
            trans_to = _to;
            twn.to = _to;

            // Starting from the current position keeps a retarget in mid-move from jumping.
            twn.SetStartToCurrentValue();

            Utils.ResetAndPlay(twn, true);
        }
    }

    public void SetTile(int _level, bool _animate = true)
    {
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
