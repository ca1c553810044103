using System;
using UnityEngine;

/// <summary>
/// Base of every screen. A GenericMenuViewController shows and hides it when the current view lists
/// its menuViewComponentType. Showing activates the object, runs OnBeginShow, OnBeginShowStartTweens and
/// the "Show" group of anim, then OnFinishShow; hiding runs OnBeginHide and the "Hide" group (or "Show"
/// backwards), then deactivates the object. Without such a group the step ends at once.
/// </summary>
public class GenericMenuViewComponent : MonoBehaviour
{
	const string SHOW = "Show";
	const string HIDE = "Hide";

	public string menuViewComponentType;
	public UITweenerAnimation anim;

	public bool isShowing;
	public bool hasFinishedShowing;
	public bool b_tweening;
	public bool b_tweeningReverse;

	// Time left of the running show or hide step, and what to run when it ends.
	float f_tweenLeft;
	Action a_tweenDone;

	public virtual void Awake()
	{
		addListeners();
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnDestroy()
	{
		removeListeners();
	}

	public virtual void addListeners()
	{
	}

	public virtual void removeListeners()
	{
	}

	protected virtual void OnBeginShow()
	{
	}

	protected virtual void OnBeginShowStartTweens()
	{
	}

	protected virtual void OnFinishShow()
	{
	}

	protected virtual void OnBeginHide()
	{
	}

	// Starts showing; _done runs when the show tweens end. Returns false when it ended at once.
	internal bool Show(Action _done)
	{
		gameObject.SetActive(true);
		isShowing = true;
		hasFinishedShowing = false;
		OnBeginShow();
		b_tweening = true;
		OnBeginShowStartTweens();
		float f = 0f;
		if (anim != null && anim.Contains(SHOW))
			f = anim.Play(SHOW, true, true);
		return StartStep(f, delegate {
			b_tweening = false;
			hasFinishedShowing = true;
			OnFinishShow();
			if (_done != null) _done();
		});
	}

	// Starts hiding; _done runs when the hide tweens end and the object is inactive.
	internal bool Hide(Action _done)
	{
		isShowing = false;
		hasFinishedShowing = false;
		OnBeginHide();
		b_tweeningReverse = true;
		float f = 0f;
		if (anim != null && anim.Contains(HIDE))
			f = anim.Play(HIDE, true, true);
		else if (anim != null && anim.Contains(SHOW))
			f = anim.Play(SHOW, false, true);
		return StartStep(f, delegate {
			b_tweeningReverse = false;
			gameObject.SetActive(false);
			if (_done != null) _done();
		});
	}

	// Hidden without tweens (a controller's Start).
	internal void HideAtOnce()
	{
		isShowing = false;
		hasFinishedShowing = false;
		gameObject.SetActive(false);
	}

	bool StartStep(float _duration, Action _done)
	{
		if (_duration <= 0f)
		{
			_done();
			return false;
		}
		f_tweenLeft = _duration;
		a_tweenDone = _done;
		return true;
	}

	// Advanced by the controller; true when the running step's time is over.
	internal bool StepOver(float _dt)
	{
		f_tweenLeft -= _dt;
		return f_tweenLeft <= 0f;
	}

	internal void EndStep()
	{
		Action a = a_tweenDone;
		a_tweenDone = null;
		if (a != null) a();
	}
}
