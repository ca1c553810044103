using DG.Tweening;

/// <summary>Plays UITweenerAnimation groups as DOTween tweens, so that sequences can chain them.</summary>
public static class DOTweenUtil
{
	/// <summary>A tween that plays the group when it starts and lasts as long as the group.</summary>
	public static Tween DOPlayTweenAnimation(this UITweenerAnimation _anim, string _name, bool _forward = true, bool _reset = true, bool useTimeScale = false, bool doKill = false)
	{
		return DOTween.Sequence()
			.AppendCallback(() => _anim.Play(_name, _forward, _reset, useTimeScale, doKill))
			.AppendInterval(_anim.Duration(_name))
			.SetUpdate(!useTimeScale);
	}

	/// <summary>As DOPlayTweenAnimation, and activates the group's object first.</summary>
	public static Tween DOEnableAndPlayTweenAnimation(UITweenerAnimation _anim, string _name, bool _forward = true, bool _reset = true)
	{
		return DOTween.Sequence()
			.AppendCallback(() => {
				_anim.gameObject.SetActive(true);
				_anim.Play(_name, _forward, _reset);
			})
			.AppendInterval(_anim.Duration(_name));
	}
}
