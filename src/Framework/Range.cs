using System;

/// <summary>A float range; Randomize picks a value inside it and keeps it in current.</summary>
[Serializable]
public class Range_Float
{
	public float from;
	public float to;
	public float current;

	public float Randomize()
	{
		current = UnityEngine.Random.Range(from, to);
		return current;
	}

	public bool IsBetween(float _f)
	{
		return _f >= from && _f <= to;
	}
}

/// <summary>An int range (scene data).</summary>
[Serializable]
public class Range_Int
{
	public int from;
	public int to;
}
