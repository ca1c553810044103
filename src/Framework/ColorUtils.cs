using UnityEngine;

/// <summary>
/// Colour conversions between sRGB, CIE XYZ and CIE LAB (D65), and colour helpers.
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

	public static Vector3 RGBtoXYZ(Vector3 RGB)
	{
		float R = RGB.x;
		float G = RGB.y;
		float B = RGB.z;
		
		// sRGB to linear, then scaled to 0..100 before the matrix.
		if (R > 0.04045f)
		{
			R = Mathf.Pow(((R) + 0.055f) / (1.055f), 2.4f);
		}
		else
		{
			R /= 12.920f;
		}
		if (G > 0.04045f)
		{
			G = Mathf.Pow(((G) + 0.055f) / (1.055f), 2.4f);
		}
		else
		{
			G /= 12.920f;
		}
		if (B > 0.04045f)
		{
			B = Mathf.Pow(((B) + 0.055f) / (1.055f), 2.4f);
		}
		else
		{
			B /= 12.920f;
		}
		
		R *= 100f;
		G *= 100f;
		B *= 100f;
		
		//Observer. = 2°, Illuminant = D65
		float X = R * 0.4124f + G * 0.3576f + B * 0.1805f;
		float Y = R * 0.2126f + G * 0.7152f + B * 0.0722f;
		float Z = R * 0.0193f + G * 0.1192f + B * 0.9505f;
		
		return new Vector3(X, Y, Z);
	}

	public static Vector3 XYZtoRGB(Vector3 XYZ)
	{		
		float A = XYZ.x / 100;
		float B = XYZ.y / 100;
		float C = XYZ.z / 100;
		
		float X = A * 3.2406f + B * -1.5372f + C * -0.4986f;
		float Y = A * -0.9689f + B * 1.8758f + C * 0.0415f;
		float Z = A * 0.0557f + B * -0.2040f + C * 1.0570f;
			
		// Linear back to sRGB gamma; results are not clamped and can fall outside 0..1.
		if (X > 0.0031308f)
		{
			X = 1.055f * Mathf.Pow(X, 1f/2.4f) - 0.055f;
		}
		else
		{
			X = 12.920f * X;
		}
		if (Y > 0.0031308f)
		{
			Y = 1.055f * Mathf.Pow(Y, 1f/2.4f) - 0.055f;
		}
		else
		{
			Y = 12.920f * Y;
		}
		if (Z > 0.0031308f)
		{
			Z = 1.055f * Mathf.Pow(Z, 1f/2.4f) - 0.055f;
		}
		else
		{
			Z = 12.920f * Z;
		}
		
		float R = X;
		float G = Y;
		B = Z;
		
		return new Vector3(R, G, B);
	}

	public static Vector3 XYZtoLAB(Vector3 XYZ)
	{
		//Reference values for Observer = 2°, Illuminant = D65
		float Xn = 95.047f;
		float Yn = 100f;
		float Zn = 108.883f;
		
		float X = XYZ.x / Xn;
		float Y = XYZ.y / Yn;
		float Z = XYZ.z / Zn;
		
		// Below the threshold the cube root is replaced by a linear segment to avoid its steep
		// slope near zero.
		if (X > 0.008856f)
		{
			X = Mathf.Pow(X, 0.3333f);
		}
		else
		{
			X = 7.787f * X + 16f / 116f;
		}
		if (Y > 0.008856f)
		{
			Y = Mathf.Pow(Y, 0.3333f);
		}
		else
		{
			Y = 7.787f * Y + 16f / 116f;
		}
		if (Z > 0.008856f)
		{
			Z = Mathf.Pow(Z, 0.3333f);
		}
		else
		{
			Z = 7.787f * Z + 16f / 116f;
		}
		
		float L = (116f * Y) - 16f;
		float A = 500f * (X - Y);
		float B = 200f * (Y - Z);
		
		return new Vector3(L, A, B);
	}

	public static Vector3 LABtoXYZ(Vector3 LAB)
	{
		float Y = (LAB.x + 16f) / 116f;
		float X = LAB.y / 500f + Y;
		float Z = Y - LAB.z / 200f;
		
		if (Mathf.Pow(Y, 3) > 0.008856f)
		{
			Y = Mathf.Pow(Y, 3);
		}
		else
		{
			Y = (Y - 16f / 116f) / 7.787f;
		}
		if (Mathf.Pow(X, 3) > 0.008856f)
		{
			X = Mathf.Pow(X, 3);
		}
		else
		{
			X = (X - 16f / 116f) / 7.787f;
		}
		if (Mathf.Pow(Z, 3) > 0.008856f)
		{
			Z = Mathf.Pow(Z, 3);
		}
		else
		{
			Z = (Z - 16f / 116f) / 7.787f;
		}
		
		//Reference values for Observer = 2°, Illuminant = D65
		float Xn = 95.047f;
		float Yn = 100f;
		float Zn = 108.883f;
		
		float
		X2 = X * Xn;
		float
		Y2 = Y * Yn;
		float
		Z2 = Z * Zn;
	
		return new Vector3(X2, Y2, Z2);
	}

	public static Vector3 RGBtoLAB(Vector3 RGB)
	{
		return XYZtoLAB(RGBtoXYZ(RGB));
	}

	public static Vector3 LABtoRGB(Vector3 LAB)
	{
		return XYZtoRGB(LABtoXYZ(LAB));
	}
}
