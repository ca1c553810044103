/*
 * Replays the Debug tween animation twice in a row each time a cycle twice the tweener's duration
 * wraps around.
 */
using UnityEngine;
using DG.Tweening;

public class TestDoTween : MonoBehaviour
{
	public UITweenerAnimation anim;
	public UITweener twn;
	float f_lastDelta;
	
	public void addListeners() {}
	public void removeListeners() {}
	/// <summary>
	/// Starting at -1 stops the first frame from triggering, because _delta is never negative.
	/// </summary>
	void Awake() { f_lastDelta = -1; }
	void Start() { addListeners(); }
	void OnDestroy() { removeListeners(); }
	
	void Update()
	{
		float _delta = (RealTime.time / (twn.duration * 2f)) % 1f;
		// A drop in phase marks a wrap. For a duration of 1, time 1.99 gives 0.995 and time 2.01
		// gives 0.005, so it triggers.
		if (_delta < f_lastDelta) {
			DOTween.Sequence().Append(anim.DOPlayTweenAnimation("Debug", true, true)).Append(anim.DOPlayTweenAnimation("Debug", true, true));
		}
		f_lastDelta = _delta;
	}
	
	[ContextMenu("Debug")]
	void d_debug() {}
}
