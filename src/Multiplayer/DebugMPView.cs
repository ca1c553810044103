using System;
using UnityEngine;

/// <summary>
/// One player's entry on the in-match score bar (MPComponent_Surv): name, score and best level,
/// a tag and a line placed between two x positions by the score's ratio in the band, and the
/// item the player just used.
/// </summary>
public class DebugMPView : MonoBehaviour
{
    /// <summary>
    /// The shown score, easing toward the real one.
    /// </summary>
    [Serializable]
    public class ScoreTween
    {
        public float _val;
        public float f_speed = 4f;

        public void Step(float _to)
        {
            _val = Mathf.Lerp(_val, _to, Mathf.Clamp01(Time.deltaTime * f_speed));
        }
    }

    public bool b_inited;
    public Transform trans_line;
    public Transform trans_tag;
    public ScoreTween twn_score = new ScoreTween();

    public UILabel lbl_name;
    public UILabel lbl_score;
    public UILabel lbl_level;
    public UISprite spr_color;
    public UISprite spr_item;
    public UITweenerAnimation anim;

    public void PlayUseItem(GC.GC_Power.Type _type)
    {
        if (spr_item != null) spr_item.spriteName = "item_" + _type.ToString();
        if (anim != null) anim.Play("Power");
    }

    public void UpdateEntry(string _name, Color _color, int _score, int _level, float _ratio, Vector3 _tag0, Vector3 _tag1, Vector3 _rank0, Vector3 _rank1)
    {
        if (!b_inited)
        {
            b_inited = true;
            twn_score._val = _score;
        }
        twn_score.Step(_score);

        if (lbl_name != null) lbl_name.text = _name;
        if (lbl_score != null) lbl_score.text = Mathf.RoundToInt(twn_score._val).ToString("N0");
        if (lbl_level != null) lbl_level.text = _level.ToString();
        if (spr_color != null) spr_color.color = _color;

        if (trans_tag != null) trans_tag.position = Vector3.Lerp(_tag0, _tag1, _ratio);
        if (trans_line != null) trans_line.position = Vector3.Lerp(_rank0, _rank1, _ratio);
    }
}
