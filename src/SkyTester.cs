/*
 * Plays a schedule of sky transitions on a material. Each entry of l_values holds a start and end
 * pivot (x, y), a softness (z) and a middle-texture flag (w), and l_time gives its duration.
 * SetMaterial configures the material for one entry according to `type`, and Transition or Play
 * then tweens the vertical pivot through UpdateMaterial. Every Update, Apply wraps the inherited
 * `current` to 0..1, finds its segment in l_startTime and starts a Transition whenever the segment
 * changes. PlayNext can chain entries with a wait instead. Fallback slices the 3D texture into 2D
 * textures. Static helpers convert between sRGB, CIE XYZ and CIE L*a*b*.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class SkyTester : SkyAnimationTexture {
	
	public enum ShaderType
	{
		LABSIM, _3D, _2D
	}

	public float f_waitTime = 1;
	public List<Vector4> l_values_3D;
	public List<float> l_startTime;
	public List<float> l_time;
	public bool b_autoplay;

	[Space(30)]
	public ShaderType type;
	[Space(10)]
	public Texture3D tex3D;
	public Material mat_3D;
	[Space(10)]
	public List<Texture2D> l_tex2D_gen;
	public int i_tex2D_count = 8;
	public Material mat_2D;

	public bool b_fallback;
	public bool b_sineWaveSoftness;
	public AnimationCurve curve_time;

	/// <summary>
	/// f_current follows the pivot being tweened, i_current is the active entry, and
	/// i_last_transition is the segment Apply last started.
	/// </summary>
	[Space(50)]
	public float f_current;
	public int i_current;
	public int i_last_transition;
	/// <summary>
	/// _key counts the start times at or below current, which assumes l_startTime is ascending.
	/// Example: starts {0.1, 0.5, 0.8} with current 0.6 give key 2 and Transition(1). Keys are
	/// compared modulo the count, so key 0 and key Count count as the same segment.
	/// </summary>
	public void Apply()
	{
		if (l_startTime.Count == 0)
			return;

		// For positive values this keeps only the fractional part, so a run past 1 repeats the
		// schedule.
		current = current%1f;
		int _key = 0;
		for (int i = 0; i < l_startTime.Count; ++i)
		{			
			if (current >= (l_startTime[i]))
			{
				_key = i+1;
			}
		}
		
		
		if (i_last_transition % l_startTime.Count != _key % l_startTime.Count)
		{
			i_last_transition = _key;
			Transition(_key - 1);			
		}
	}

	UITexture _tex ;
	/// <summary>
	/// Looks for a SpriteRenderer before a UITexture. In edit mode it goes straight to the
	/// renderer. In play mode the first lookup is cached in _mat, using the UITexture draw call's
	/// dynamicMaterial when one exists.
	/// </summary>
	public Material mat
	{
		set { 
			if (!Application.isPlaying)
			{
				if (GetComponent<SpriteRenderer>() != null)
					GetComponent<SpriteRenderer>().sharedMaterial = value;
				else if (GetComponent<UITexture>() != null)
					GetComponent<UITexture>().material = value;

				return;
			}

			if (GetComponent<SpriteRenderer>() != null)
		    	this._mat = GetComponent<SpriteRenderer>().sharedMaterial = value;
			else  if (GetComponent<UITexture>() != null)
			{
				this._tex = GetComponent<UITexture>();
				this._tex.material = value;
				this._tex.enabled = false;
				this._tex.enabled = true;
			}

		}
		get
		{		
			if (!Application.isPlaying)
			{
				if (GetComponent<SpriteRenderer>() != null)
					return GetComponent<SpriteRenderer>().sharedMaterial;
				else if (GetComponent<UITexture>() != null)
					return GetComponent<UITexture>().material;
			}
		
		
			if (this._mat == null)
			{
				if (GetComponent<SpriteRenderer>() != null)
					this._mat = GetComponent<SpriteRenderer>().sharedMaterial;
				else if (GetComponent<UITexture>() != null)
				{
					this._tex = GetComponent<UITexture>();
					if (this._tex.drawCall != null)
						this._mat = this._tex.drawCall.dynamicMaterial;
					else
						this._mat = GetComponent<UITexture>().material;
				}	
			}

			return this._mat;
		}
	}
	Material _mat;

	/// <summary>
	/// Loads entry _index into the material and resets f_current to that entry's start pivot.
	/// </summary>
	public void SetMaterial(int _index)
	{
		i_current = _index;
		f_current = l_values[_index].x;
		
		// On OpenGL ES 2 the flag is forced on and stays on for later calls.
		if (!b_fallback && SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2)
			b_fallback = true;
		
		// Fallback switches type to _2D, so the _2D branch below runs in this same call.
		if (b_fallback && type == ShaderType._3D)
		{
			Fallback();
		}

		// When a UITexture has been resolved, its draw call's current dynamic material is used.
		if (_tex != null)
			_mat = _tex.drawCall.dynamicMaterial;

		// B is the next texture with wraparound. For example, with 3 textures, index 2 pairs
		// l_tex[2] with l_tex[0].
		if (type == ShaderType.LABSIM)
		{
			mat.SetTexture ("_MainTexA", l_tex[_index]);
			mat.SetTexture ("_MainTexB", l_tex[(_index + 1)%l_tex.Count]);
			mat.SetVector ("_Pivot", new Vector4 (0.5f, l_values [_index].x, 0, 0));
			mat.SetFloat ("_SoftnessAB", l_values [_index].z);
			if (l_values[_index].w > 0)
				mat.EnableKeyword("middle_tex");
			else
				mat.DisableKeyword("middle_tex");
		}
		if (type == ShaderType._3D)
		{
			mat.DisableKeyword ("manual_matrix");
			mat.SetFloat ("_Val_3D_from", l_values_3D [_index].x);
			mat.SetFloat ("_Val_3D_to", l_values_3D [_index].y);
			
				// The angle is fixed at 10° and _x at 1, so _Premat becomes about (0.174, 0.985,
				// 0.5). With cos_curve it becomes those components times π with z = π/2, about
				// (0.545, 3.094, 1.571).
				float _angle = 10;
				_angle *= Mathf.Deg2Rad;
				
				float _x = 1;
				if (b_sineWaveSoftness)
			{
					mat.EnableKeyword("cos_curve");
					Vector3 _v = new Vector3 (Mathf.PI * Mathf.Sin(_angle)/_x,
					                         Mathf.PI * Mathf.Cos(_angle)/_x,
					                         Mathf.PI/2);
				mat.SetVector ("_Premat", _v);	
			}
				else
				{
					mat.DisableKeyword("cos_curve");
					Vector3 _v = new Vector3 (Mathf.Sin(_angle)/_x,
					                         Mathf.Cos(_angle)/_x, 0.5f);
				mat.SetVector ("_Premat", _v);	
			}
				mat.SetVector ("_Pivot", new Vector4 (0.5f, f_current, 0, 0));
		}
		if (type == ShaderType._2D)
		{
			mat.DisableKeyword ("manual_matrix");
			// The z and w values of l_values_3D index generated slices. Fallback builds a texture
			// for every slice that any entry's z or w names.
			mat.SetTexture ("_MainTexA", l_tex2D_gen [(int)l_values_3D [_index].z]);
			mat.SetTexture ("_MainTexB", l_tex2D_gen [(int)l_values_3D [_index].w]);

			float _angle = 10;
			_angle *= Mathf.Deg2Rad;

			float _x = 1;
			if (b_sineWaveSoftness)
			{
				mat.EnableKeyword("cos_curve");
				Vector3 _v = new Vector3 (Mathf.PI * Mathf.Sin(_angle)/_x,
				                         Mathf.PI * Mathf.Cos(_angle)/_x,
				                         Mathf.PI/2);
				mat.SetVector ("_Premat", _v);	
			}
			else
			{
				mat.DisableKeyword("cos_curve");
				Vector3 _v = new Vector3 (Mathf.Sin(_angle)/_x,
				                         Mathf.Cos(_angle)/_x, 0.5f);
				mat.SetVector ("_Premat", _v);	
			}
			mat.SetVector ("_Pivot", new Vector4 (0.5f, f_current, 0, 0));
		}
	}

	/// <summary>
	/// Only the pivot's y changes while a tween runs; everything else stays as SetMaterial left it.
	/// </summary>
	public void UpdateMaterial(float _y)
	{
		if (_tex != null)
			_mat = _tex.drawCall.dynamicMaterial;
		mat.SetVector ("_Pivot", new Vector4 (0.5f, _y, 0, 0));
	}

	/// <summary>
	/// A single tween of the pivot from x to y over l_time[_index]. It does not chain to the next
	/// entry.
	/// </summary>
	public void Transition(int _index)
	{
		SetMaterial (_index);
		DOTween.To ((_x) => { f_current = _x; UpdateMaterial(_x); }, l_values [_index].x, l_values [_index].y, l_time[_index]);
	}

	/// <summary>
	/// Like Transition, but when the tween ends it calls PlayNext to continue the loop.
	/// </summary>
	public void Play(int _index)
	{
		SetMaterial (_index);
		DOTween.To ((_x) => { f_current = _x; UpdateMaterial(_x); }, l_values [_index].x, l_values [_index].y, l_time[_index])
			.OnComplete(PlayNext);
	}

	/// <summary>
	/// Waits the first entry's duration plus f_waitTime, then advances i_current, wrapping over
	/// l_values.Count.
	/// </summary>
	public void PlayNext()
	{
		DOTween.Sequence().AppendInterval(l_time[0] + f_waitTime).AppendCallback(() => {
			i_current = (i_current + 1)%l_values.Count;
			Play(i_current);
		});
	}

	/// <summary>
	/// Splits tex3D into one Texture2D per depth slice. Slice i is the width × height run starting
	/// at i × width × height in the flattened pixel array; for 64×64 slices, slice 3 starts at
	/// 12288. Slices that no entry's z or w references get a null placeholder, so list positions
	/// still match slice numbers.
	/// </summary>
	[ContextMenu ("Fallback to 2D tex")]
	public void Fallback ()
	{
		mat = mat_2D;
		type = ShaderType._2D;

		l_tex2D_gen.Clear ();

		Color[] _cols = tex3D.GetPixels ();
		for (int i = 0; i < i_tex2D_count; ++i)
		{
			bool _b = false;
			for (int j = 0; j < l_values_3D.Count; ++j)
			{
				if (l_values_3D [j].z != i)
					if (l_values_3D [j].w != i)
						continue;
				_b = true; break;
			}

			if (!_b)
			{
				l_tex2D_gen.Add (null);
				continue;
			}

			Texture2D _tex = new Texture2D(tex3D.width, tex3D.height, TextureFormat.RGB24, false);
			Color[] _c2 = new Color[tex3D.width * tex3D.height];
			System.Array.Copy (_cols, ((tex3D.width) * (tex3D.height)) * (i), _c2, 0, ((tex3D.width) * (tex3D.height)));
			_tex.SetPixels (_c2);
			_tex.Apply ();

			l_tex2D_gen.Add (_tex);
		}

		// In play mode the 3D texture is destroyed once it has been split.
		if (Application.isPlaying)
			Destroy (tex3D);
	}

	public void d_2dgen()
	{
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

	/// <summary>
	/// With autoplay, entry 0 is shown at once, then i_current is set to -1 so PlayNext's increment
	/// plays entry 0 after the wait.
	/// </summary>
	void Start()
	{
		addListeners();
		if (b_autoplay)
		{
			i_current = 0;
			SetMaterial (0);
			i_current = -1;
			PlayNext ();
		}

		if (lbl_dev != null)
			lbl_dev.text = UnityEngine.SystemInfo.graphicsDeviceType.ToString ();
	}
	[Space(100)]
	public List<Vector4> l_values;
	public List<Texture2D> l_tex;
	public UILabel lbl_dev;

	void OnDestroy()
	{
		removeListeners();
	}

	void Update()
	{
		Apply();
	}

	/// <summary>
	/// Applies the sRGB transfer curve: values above 0.04045 use the power curve and smaller ones
	/// the linear segment. For example, 0.5 becomes about 0.214. Scaling by 100 makes white give Y
	/// = 100.
	/// </summary>
	public static Vector3 RGBtoXYZ(Vector3 RGB)
	{
		float R = RGB.x;
		float G = RGB.y;
		float B = RGB.z;
		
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

	/// <summary>
	/// Inverse of RGBtoXYZ. The output is not clamped, so colors outside the sRGB gamut can fall
	/// outside 0..1.
	/// </summary>
	public static Vector3 XYZtoRGB(Vector3 XYZ)
	{		
		float A = XYZ.x / 100;
		float B = XYZ.y / 100;
		float C = XYZ.z / 100;
		
		float X = A * 3.2406f + B * -1.5372f + C * -0.4986f;
		float Y = A * -0.9689f + B * 1.8758f + C * 0.0415f;
		float Z = A * 0.0557f + B * -0.2040f + C * 1.0570f;
			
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

	/// <summary>
	/// Normalises by the white point, then takes the cube root, or uses the linear segment at or
	/// below 0.008856. White (95.047, 100, 108.883) therefore maps to L 100, a 0, b 0.
	/// </summary>
	public static Vector3 XYZtoLAB(Vector3 XYZ)
	{
		//Reference values for Observer = 2°, Illuminant = D65
		float Xn = 95.047f;
		float Yn = 100f;
		float Zn = 108.883f;
		
		float X = XYZ.x / Xn;
		float Y = XYZ.y / Yn;
		float Z = XYZ.z / Zn;
		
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

	/// <summary>
	/// Undoes XYZtoLAB. The threshold is tested on the cubed value, matching the forward cutoff.
	/// </summary>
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

	/// <summary>
	/// Chains RGB → XYZ → Lab, so the input uses the 0..1 RGB range RGBtoXYZ expects.
	/// </summary>
	public static Vector3 RGBtoLAB(Vector3 RGB)
	{
		return XYZtoLAB(RGBtoXYZ(RGB));
	}

	public static Vector3 LABtoRGB(Vector3 LAB)
	{
		return XYZtoRGB(LABtoXYZ(LAB));
	}

	[ContextMenu("Log device")]
	void d_logd ()
	{
		Debug.LogError (SystemInfo.graphicsDeviceType);

	}

	[Space(50)]
	public float f_testrun_duration;
	public AnimationCurve ac_testrun_curve;
	public bool b_testrun_autoplay;
	/// <summary>
	/// Sets up entry 0 and tweens current from 0 to 1 over f_testrun_duration, calling Apply at
	/// each step so the l_startTime schedule fires. It restarts on completion.
	/// </summary>
	[ContextMenu("Test Run")]
	public void TestRun()
	{
		i_current = - 1;
		SetMaterial (0);
		Apply();
		DOTween.To((_x) => { current = _x; Apply(); }, 0,  1,  f_testrun_duration).SetEase(ac_testrun_curve).OnComplete(TestRun);
	}
}
