using System.Collections.Generic;

/// <summary>Generic list helpers.</summary>
public static class GenericUtils
{
	/// <summary>Shuffles the list in place (Fisher-Yates).</summary>
	public static void Shuffle<T>(List<T> _l)
	{
		for (int i = _l.Count - 1; i > 0; i--)
		{
			int k = UnityEngine.Random.Range(0, i + 1);
			T t = _l[i];
			_l[i] = _l[k];
			_l[k] = t;
		}
	}
}
