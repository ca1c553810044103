using System.Collections.Generic;
using UnityEngine;

/// <summary>Counts the UILabel on its object from one number to another.</summary>
public class TweenLabel : UITweener
{
	public float from;
	public float to;

	UILabel mLabel;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mLabel != null) mLabel.text = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)).ToString();
	}
}

/// <summary>A bare 0..1 value that others read while it plays.</summary>
public class TweenValue : UITweener
{
	public float value;
	/// <summary>Run on every step; the scenes hook the sky's UpdateValue here.</summary>
	public List<EventDelegate> onUpdate = new List<EventDelegate>();

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = factor;
		EventDelegate.Execute(onUpdate);
	}
}

/// <summary>TweenPosition as the effects use it (world-space flights between two boards).</summary>
public class TweenPositionVariant : TweenPosition
{
}

/// <summary>TweenTransform whose path bows sideways by variant_right at its middle.</summary>
public class TweenTransformVariant : TweenTransform
{
	public float variant_right;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		base.OnUpdate(factor, isFinished);
		if (from == null || to == null) return;
		Vector3 d = to.position - from.position;
		Vector3 right = new Vector3(d.y, -d.x, 0f).normalized;
		transform.position += right * variant_right * Mathf.Sin(Mathf.PI * factor);
	}
}
