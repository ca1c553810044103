using UnityEngine;
using DG.Tweening;

/// <summary>
/// Just some basic DOTween usages.
/// </summary>
public class Sequences : MonoBehaviour
{
    public Transform target;

    /// <summary>
    /// Duration() is read after both Appends, so it is 2 seconds and the X move spans the whole
    /// sequence. Four yoyo loops play it forward, back, forward, back.
    /// </summary>
    void Start()
    {
        // Create a sequence
        Sequence s = DOTween.Sequence();
        // Insert a tween at the beginning (0 seconds into the sequence)
        s.Append(target.DOMoveY(2, 1));
        // At the same time perform a rotation
        s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        // Add some more tweens onto the end
        s.Append(target.DOScaleY(0.2f, 1));
        // Insert a relative X movement at the start that lasts the whole sequence
        s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());
        // Set the sequence to loop
        s.SetLoops(4, LoopType.Yoyo);
    }
}
