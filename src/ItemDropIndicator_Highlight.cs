/*
 * Indicator variant that sets a highlight sprite and its sorting order.
 */
using UnityEngine;

public class ItemDropIndicator_Highlight : ItemDropIndicator
{
    public SpriteRenderer spr_highlight;

    public override void SetDepth(int _logicalDepth, int _index = 0)
    {
        // If i_indicePerLogicalDepth were 10, logical depth 3 would give sorting order 36; _index
        // is ignored.
        int depth = GameSettings.Instance.i_indicePerLogicalDepth * _logicalDepth;

        spr_highlight.sortingOrder = depth + 6;
    }

    public override void SetIndex(string s_theme, int _index)
    {
        spr_highlight.sprite = ResourceController.Instance.GetIndicatorHighlight(s_theme, _index);
    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
}
