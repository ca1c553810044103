/*
 * Starts two endless yoyo tweens, each moving a cube by (-2, 2, 0) relative to where it started
 * and back, one second per leg.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Just some basic DOTween usages.
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA, cubeB;

    void Start()
    {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        // Generic getter and setter form of the cubeA shortcut above, giving the same motion.
        DOTween.To(()=>cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1,
            LoopType.Yoyo);
    }
}
