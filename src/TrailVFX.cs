/*
 * Runs a one-shot travel effect between two world points. It sets a position tweener's endpoints,
 * starts the particle systems and trail, plays the "Eff" tween animation and stops emission. It
 * then waits for the trail to fade and snaps the moving parent back to its local origin. Play runs
 * the whole chain itself, while SeqStart and SeqEnd split it into two returned sequences that a
 * caller can place around other steps.
 */
using UnityEngine;

using DG.Tweening;


public class TrailVFX : MonoBehaviour {

	public static string EFF = "Eff";

	public UITweenerAnimation anim;
	public TweenPositionVariant twn;
	public Transform trans_parent;
	public ParticleSystem[] ps;
	public TrailRenderer trail;

	public void Play(Vector3 _from, Vector3 _to)
	{
		twn.worldSpace = true;
		twn.from = _from;
		twn.to = _to;

		// The sequence is recyclable and driven by the normal, time-scaled update, so the effect
		// slows or pauses with Time.timeScale.
		Sequence seq = DOTween.Sequence().SetRecyclable().SetUpdate(UpdateType.Normal, false);
		seq.AppendCallback(delegate() {
			for (int i = 0; i < ps.Length; i++) {
				ps[i].Play(true);
			}
			if (trail != null) {
				trail.enabled = true;
			}
		});
		seq.Append(DOTweenUtil.DOEnableAndPlayTweenAnimation (anim, EFF, true, true));
		seq.AppendCallback(delegate() {
			for (int i = 0; i < ps.Length; i++) {
				ps[i].Stop(true);
			}
		});

		// This wait lets the trail or particles finish before the reset. With no trail, ps must
		// hold at least one element, or ps[0] throws.
		float timeAdded = 0f;
		if (trail != null) {
			timeAdded = trail.time;
		} else {
			timeAdded = ps[0].time;
		}
		
		seq.AppendInterval (timeAdded);

		seq.AppendCallback (delegate() {
			trans_parent.localPosition = Vector3.zero;
			if (trail != null) {
				trail.enabled = false;
			}
		});
	}

	public float Duration()
	{
		return anim.Duration (EFF);
	}

	public Sequence SeqStart(Vector3 _from, Vector3 _to, float _addedDelay = 0f)
	{
		twn.worldSpace = true;
		twn.from = _from;
		twn.to = _to;

		Sequence seq = DOTween.Sequence().SetRecyclable().SetUpdate(UpdateType.Normal, false);
		seq.AppendCallback(delegate() {
			for (int i = 0; i < ps.Length; i++) {
				ps[i].Play(true);
			}
			if (trail != null) {
				trail.enabled = true;
			}
		});
		seq.Append(DOTweenUtil.DOEnableAndPlayTweenAnimation (anim, EFF, true, true));

		// A positive _addedDelay keeps the particles emitting that much longer after the
		// animation; zero or a negative value adds nothing.
		if (_addedDelay > 0f) {
			seq.AppendInterval (_addedDelay);
		}

		seq.AppendCallback(delegate() {
			for (int i = 0; i < ps.Length; i++) {
				ps[i].Stop(true);
			}
		});
		return seq;
	}

	public Sequence SeqEnd()
	{
		Sequence seq = DOTween.Sequence ();

		float timeAdded = 0f;
		if (trail != null) {
			timeAdded = trail.time;
		} else {
			timeAdded = ps[0].time;
		}
		// SeqEnd waits 0.3 s longer than Play does. For example, a trail time of 0.5 gives a 0.8 s
		// wait before the reset.
		timeAdded += 0.3f;

		seq.AppendInterval (timeAdded);
		
		seq.AppendCallback (delegate() {
			trans_parent.localPosition = Vector3.zero;
			if (trail != null) {
				trail.enabled = false;
			}
		});
		return seq;

	}

	public void addListeners()
	{

	}

	public void removeListeners()
	{

	}

	void Awake()
	{

	}

	// Use this for initialization
	void Start () {
		addListeners ();
	}
	
	void OnDestroy()
	{
		removeListeners ();
	}

	void Update()
	{

	}

	[ContextMenu("Debug")]
	void d_debug()
	{

	}
}
