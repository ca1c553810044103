/*
 * Sets the draw order and the type icon of a drop indicator built from two sprites: a tag sprite,
 * and a type sprite drawn just above it.
 */
using Ixnonia;
using UnityEngine;

public class ItemDropIndicator_Tag : ItemDropIndicator
{
    public SpriteRenderer spr_tag;
    public SpriteRenderer spr_type;

    public override void SetDepth(int _logicalDepth, int _index = 0)
    {
        int i_base = GameSettings.Instance.i_indicePerLogicalDepth * _logicalDepth;
        // Each logical depth gets a base sorting order, and the type icon sits one step above the
        // tag. Each higher _index moves both down by two. For example, a base of 100 with _index 1
        // gives the icon 107 and the tag 106.
        spr_type.sortingOrder = i_base + 9 - _index * 2;
        spr_tag.sortingOrder = i_base + 8 - _index * 2;
    }

    public override void SetType(string s_theme, IndicatorType _type)
    {
        spr_type.sprite = ResourceController.Instance.GetIndicatorTag(s_theme, (int)_type);
    }

    [ContextMenu("Debug")]
    private void d_debug()
    {

    }
}
