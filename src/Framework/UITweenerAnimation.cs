using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named groups of NGUI tweeners on one object, played, rewound, stopped or finished together.
/// </summary>
public class UITweenerAnimation : MonoBehaviour
{
	[Serializable]
	public class Animation
	{
		public string name;
		public List<UITweener> twns = new List<UITweener>();

		public bool IsPlaying()
		{
			return twns.Exists(__t => __t != null && __t.enabled);
		}
	}

	public List<Animation> l_animations = new List<Animation>();

	void Awake()
	{
		init();
	}

	/// <summary>Stops every tweener so that none plays until its group is played.</summary>
	public void init()
	{
		StopAll();
	}

	public bool Contains(string _name)
	{
		return Get(_name) != null;
	}

	public Animation Get(string _name)
	{
		return l_animations.Find(__a => __a.name == _name);
	}

	/// <summary>
	/// Plays a group (from its start, or its end when backwards, if _reset); returns its length.
	/// useTimeScale makes its tweeners follow Time.timeScale; doKill stops the group's running play first.
	/// </summary>
	public float Play(string _name, bool _forward = true, bool _reset = true, bool useTimeScale = false, bool doKill = false)
	{
		Animation a = Get(_name);
		if (a == null)
			return 0f;
		if (doKill)
			Stop(_name);
		foreach (UITweener t in a.twns)
		{
			if (t == null) continue;
			if (useTimeScale) t.ignoreTimeScale = false;
			if (_reset)
			{
				t.tweenFactor = _forward ? 0f : 1f;
				t.Sample(t.tweenFactor, false);
				t.enabled = false;
			}
			t.Play(_forward);
		}
		return Duration(_name);
	}

	/// <summary>Rewinds a group to its start, or to its end if _end, without playing it.</summary>
	public void Reset(string _name, bool _end = false)
	{
		Set(_name, _end ? 1f : 0f, false);
	}

	/// <summary>Jumps a group to where playing it in that direction ends.</summary>
	public void Finish(string _name, bool _forward)
	{
		Set(_name, _forward ? 1f : 0f, true);
	}

	public void Stop(string _name)
	{
		Animation a = Get(_name);
		if (a == null)
			return;
		foreach (UITweener t in a.twns)
			if (t != null) t.enabled = false;
	}

	public void StopAll()
	{
		foreach (Animation a in l_animations)
			Stop(a.name);
	}

	/// <summary>The longest delay plus duration in the group.</summary>
	public float Duration(string _name)
	{
		Animation a = Get(_name);
		float f = 0f;
		if (a != null)
			foreach (UITweener t in a.twns)
				if (t != null) f = Mathf.Max(f, t.delay + t.duration);
		return f;
	}

	void Set(string _name, float _factor, bool _finished)
	{
		Animation a = Get(_name);
		if (a == null)
			return;
		foreach (UITweener t in a.twns)
		{
			if (t == null) continue;
			t.enabled = false;
			t.tweenFactor = _factor;
			t.Sample(_factor, _finished);
		}
	}
}
