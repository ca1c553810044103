using UnityEngine;

/// <summary>
/// Colour helpers and the LAB blend the sky textures use.
/// </summary>
public static class ColorUtils
{
	public static Color WhiteColor()
	{
		return Color.white;
	}

	public static Color GrayColor()
	{
		return Color.gray;
	}

	/// <summary>Blends two colours through LAB space (alpha linearly); _clamp keeps the result in 0..1.</summary>
	public static Color LerpByLAB(Color _a, Color _b, float _t, bool _clamp)
	{
		Vector3 la = RGBtoLAB(new Vector3(_a.r, _a.g, _a.b));
		Vector3 lb = RGBtoLAB(new Vector3(_b.r, _b.g, _b.b));
		Vector3 c = LABtoRGB(la + (lb - la) * _t);
		Color res = new Color(c.x, c.y, c.z, _a.a + (_b.a - _a.a) * _t);
		if (_clamp)
			res = new Color(Mathf.Clamp01(res.r), Mathf.Clamp01(res.g), Mathf.Clamp01(res.b), Mathf.Clamp01(res.a));
		return res;
	}

	// The LAB conversion is SkyTester's; both use that one copy.
	public static Vector3 RGBtoLAB(Vector3 RGB)
	{
		return SkyTester.RGBtoLAB(RGB);
	}

	public static Vector3 LABtoRGB(Vector3 LAB)
	{
		return SkyTester.LABtoRGB(LAB);
	}
}
