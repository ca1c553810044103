/*
 * Animates a sky backdrop by blending between the Gradient assets in `gradients` at a fractional
 * position `current`, then pushing the result to a material. Each Update, _Update splits `current`
 * into a lower and upper index. It lerps the cached color keys of those two gradients into the
 * scratch `gradient` and interpolates the matching `centers` entry. It then calls Apply, which
 * bakes `gradient` into a one-row texture and sets radial falloff parameters from the screen size
 * and center. Awake must fill the key caches before any play-time lookup. Play loops `current`
 * from 0 to the last index with DOTween.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class SkyGradientTester : MonoBehaviour {
	public List<Gradient> gradients;
	public List<Vector2> centers;
	/// <summary>
	/// Seconds accumulated since the last rebuild. Awake seeds it with f_interval_apply so the
	/// first Update rebuilds at once.
	/// </summary>
	float f_timer_apply ;
	[Space(20)]
	public float f_interval_apply = 1f/24;

	[Space(20)]
	public float current;
	[Space(20)]
	public Texture2D tex_gradient;
	/// <summary>
	/// Width of the baked gradient texture and the number of samples taken from `gradient`.
	/// </summary>
	public int i_size = 32;
	public int i_size2D = 512;


	/// <summary>
	/// When set, no texture is baked. Apply sends `current` normalised to 0..1 as "_2D" instead,
	/// and _Update rebuilds every frame.
	/// </summary>
	public bool b_2D;
	/// <summary>
	/// Scratch gradient that is overwritten with the blended keys on each rebuild.
	/// </summary>
	public Gradient gradient;
	public Vector2 center;
	/// <summary>
	/// Pixel buffer allocated on the first Apply with i_size entries and reused afterwards.
	/// </summary>
	Color32[] _colors;
	/// <summary>
	/// Resolves the target material from a SpriteRenderer first, then a UITexture. Outside play
	/// mode it reads and writes the renderer directly. In play mode the getter caches its first
	/// result in _mat, preferring the UITexture draw call's dynamicMaterial when a draw call
	/// exists.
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
	[Space(20)]
	public bool b_autoplay;
	[Space(20)]
	public float f_duration;
	public AnimationCurve curve;
	/// <summary>
	/// Shader property IDs filled by InitPropertyIds, so Apply never looks up property names by
	/// string.
	/// </summary>
	int id_tex_gradient;
	int id_center;
	int id_asp2;
	int id_minus;
	int id_multiply;

	UITexture _tex ;

	[Space(100)]
	public UIGradientAnimation d_sky;

	/// <summary>
	/// Example: current = 2.4 gives floor 2, ceil 3 and progress 0.4. Each color key k moves 40% of
	/// the way from gradients[2] toward gradients[3] in both color and time, while alpha keys come
	/// from gradients[2] alone. Keys pair by position, so every gradient needs as many color keys
	/// as gradients[0].
	/// </summary>
	void _Update()
	{
		// With fewer than two gradients there is nothing to blend, so nothing is applied.
		if (gradients.Count < 2)
			return;
		

		float _currentKey = current;
		int _floor = Mathf.FloorToInt(_currentKey);
		int _ceil = Mathf.CeilToInt(_currentKey);
		float _progress = _currentKey - _floor;
		f_timer_apply += Time.deltaTime;

		// In edit mode and in 2D mode this runs on every call; otherwise it runs only once the
		// timer reaches the interval.
		if (f_timer_apply >= f_interval_apply || !Application.isPlaying || b_2D)
		{
			if (!b_2D)
			{
				// Subtracting instead of zeroing keeps the leftover time, so the average rate
				// stays at one rebuild per interval.
				f_timer_apply -= f_interval_apply;
				if (_colorKeys == null || _colorKeys.Length != GetCachedColorKeys(0).Length)
					_colorKeys = new GradientColorKey[GetCachedColorKeys(0).Length];		
				GradientColorKey[] _keys1 = GetCachedColorKeys(_floor);
				GradientColorKey[] _keys2 = GetCachedColorKeys(_ceil);
				GradientAlphaKey[] _alkeys = GetCachedAlphaKeys(_floor);

				for (int k = 0; k < _colorKeys.Length; ++k)
				{
					GradientColorKey _colKey = _colorKeys[k];
				

					GradientColorKey currKey = _keys1[k];
					GradientColorKey nextKey = _keys2[k];
				
					_colKey.color = Color.Lerp(currKey.color, nextKey.color, _progress);
					_colKey.time = Mathf.Lerp(currKey.time, nextKey.time, _progress);
					_colorKeys [k] = _colKey;
				}
			
				gradient.SetKeys(_colorKeys, _alkeys);
			}
		
			// The center only moves when centers has an entry for the upper index; otherwise the
			// previous center stays.
			if (centers.Count > _ceil)
			{
				Vector2 v2 = Vector2.Lerp(centers[_floor], centers[_ceil], _progress);
				SetCenter(v2);
			}

			Apply();
		}
	
	}

	/// <summary>
	/// Blends like _Update, but the upper index wraps modulo gradients.Count, so the last gradient
	/// blends back toward the first. It then samples at i / i_size for i from 0 to i_size - 1. With
	/// i_size 32 the last sample is at 31/32, so position 1.0 is never read.
	/// </summary>
	private Color[] GetGradientColors(float _currentKey)
	{
		int _floor = Mathf.FloorToInt(_currentKey);
		int _ceil = Mathf.CeilToInt(_currentKey) % gradients.Count;
		float _progress = _currentKey -  _floor;

		if (_colorKeys == null || _colorKeys.Length != GetCachedColorKeys(0).Length)
			_colorKeys = new GradientColorKey[GetCachedColorKeys(0).Length];		
		GradientColorKey[] _keys1 = GetCachedColorKeys(_floor);
		GradientColorKey[] _keys2 = GetCachedColorKeys(_ceil);
		GradientAlphaKey[] _alkeys = GetCachedAlphaKeys(_floor);

		for (int k = 0; k < _colorKeys.Length; ++k)
		{
			GradientColorKey _colKey = _colorKeys[k];

			GradientColorKey currKey = _keys1[k];
			GradientColorKey nextKey = _keys2[k];

			_colKey.color = Color.Lerp(currKey.color, nextKey.color, _progress);
			_colKey.time = Mathf.Lerp(currKey.time, nextKey.time, _progress);
			_colorKeys [k] = _colKey;
		}

		gradient.SetKeys(_colorKeys, _alkeys);

		Color[] _colors2 = new Color[i_size];

		for (int i = 0; i < _colors2.Length; ++i)
		{
			_colors2[i] = gradient.Evaluate(i / (float)_colors2.Length);
		}

		return _colors2;
	}

	/// <summary>
	/// Builds an i_size × 1 texture from gradient 0 and binds it. Bilinear filtering blends
	/// neighbouring texels, and Clamp stops the ends from bleeding into each other.
	/// </summary>
	[ContextMenu("Init")]
	public void Init()
	{
		if (!Application.isPlaying)
			InitPropertyIds();
		if (!b_2D)
		{
			tex_gradient = new Texture2D(i_size, 1, TextureFormat.ARGB32, false);
			tex_gradient.filterMode = FilterMode.Bilinear;
			tex_gradient.wrapMode = TextureWrapMode.Clamp;

			Color[] _colors2 = GetGradientColors(0);
			tex_gradient.SetPixels(_colors2);
			tex_gradient.Apply(false);
			mat.SetTexture(id_tex_gradient, tex_gradient);
		}
	}

	/// <summary>
	/// center is measured from the screen middle in a -0.5..0.5 range. _c shifts it to 0..1
	/// viewport units and _ctr to pixels; for example, center (0,0) on 1920×1080 gives _ctr
	/// (960,540).
	/// </summary>
	[ContextMenu("Apply")]
	public void Apply()
	{
		if (!Application.isPlaying)
			InitPropertyIds();
		if (tex_gradient == null)
			Init();		

		Vector2 _ctr; _ctr.x = (center.x + 0.5f) * Screen.width;  _ctr.y = (center.y + 0.5f) * Screen.height;
		
		Vector2 _c; _c.x = center.x + 0.5f; _c.y = center.y + 0.5f;
		

		float _h2 = 0;

		float _dx = 0, _dy = 0;
		// When the center lies off screen, _dx and _dy are its pixel distances past the nearest
		// edges, and _h2 is their squared length. Example: center.x 0.75 on a width of 1920 gives
		// _ctr.x 2400 and _dx 480. On screen, _h2 stays 0.
		if (center.x > 0.5f || center.x < -0.5f || center.y > 0.5f || center.y < -0.5f)
		{
			if (center.x > 0.5f)
				_dx = _ctr.x - Screen.width;
			else if (center.x < -0.5f)
				_dx = 0f - _ctr.x;
			
			if (center.y > 0.5f)
				_dy = _ctr.y - Screen.height;
			else if (center.y < -0.5f)
				_dy = 0f - _ctr.y;
		}
		
		
		
		_h2 = _dx*_dx + _dy*_dy;

		float _dist = 0, _tx = 0, _ty = 0;
		float _distTest = 0;
		// Keeps the largest distance from the center to any of the four screen corners. For the
		// centered 1920×1080 case that is about 1101.5, so _dist2 is 1213200.
		_dist = (Vector2.Distance(Vector2.zero, _ctr));
		
		_distTest = (Vector2.Distance(new Vector2(Screen.width, 0), _ctr));
		if (_distTest > _dist)
		{
			_dist = _distTest;
			
			_tx = Screen.width;
			_ty = 0;
		}
		_distTest = (Vector2.Distance(new Vector2(0, Screen.height), _ctr));
		if (_distTest > _dist)
		{
			_dist = _distTest;

			_tx = 0;
			_ty = Screen.height;	
		}
		_distTest = (Vector2.Distance(new Vector2(Screen.width, Screen.height), _ctr));
		if (_distTest > _dist)
		{
			_dist = _distTest;			
			
			_tx = Screen.width;
			_ty = Screen.height;
		}
		
		_tx -= _ctr.x;
		_ty -= _ctr.y;
		
		float _dist2 = _dist * _dist;



		if (!b_2D)
		{
			if (_colors == null)
				_colors = new Color32[i_size];
			for (int i = 0; i < _colors.Length; ++i)
			{
				_colors[i] = gradient.Evaluate(i/(float)_colors.Length);
			}
			tex_gradient.SetPixels32(_colors);
			tex_gradient.Apply(false);
			// The texture is rebound only on the first Apply, when the material has lost it, or in
			// edit mode. Later rebuilds just update its pixels.
			if (!b_inited || mat.GetTexture(id_tex_gradient) == null || !Application.isPlaying)
			{
				mat.SetTexture(id_tex_gradient, tex_gradient);
				b_inited = true;	
			}
		}
		else
			mat.SetFloat("_2D", current/ (gradients.Count - 1));



		// _asp2 is the squared aspect ratio, _minus is _h2 in units of screen height squared, and
		// _multiply is height² / (_dist2 − _h2). Centered on 1920×1080 these give about 3.16, 0
		// and 1166400 / 1213200 ≈ 0.961.
		mat.SetVector(id_center, _c);
		mat.SetFloat(id_asp2, Screen.width / (float)Screen.height*(Screen.width / (float)Screen.height));
		mat.SetFloat(id_minus, _h2 / (Screen.height * Screen.height));
		mat.SetFloat(id_multiply, (Screen.height * Screen.height)/ (_dist2 - _h2));
	}

	bool b_inited;
	public void SetCenter(Vector2 _v2)
	{
		center = _v2;
	}

	/// <summary>
	/// Resets to the first gradient and tweens current to the last index over f_duration, eased by
	/// curve. OnComplete calls Play again, so the sweep repeats with a new tween each cycle.
	/// </summary>
	public void Play()
	{
		current = 0;
		Apply();
		DOTween.To((_x) => { current = _x; }, 0,  gradients.Count - 1,  f_duration).SetEase(curve).OnComplete(Play);
	}

	public void addListeners()
	{

	}

	public void removeListeners()
	{

	}

	/// <summary>
	/// Init and Apply also call this outside play mode, so the IDs are valid there.
	/// </summary>
	private void InitPropertyIds()
	{
		id_tex_gradient = Shader.PropertyToID ("_tex_gradient");
		id_center = Shader.PropertyToID ("_center");
		id_asp2 = Shader.PropertyToID ("_asp2");
		id_minus = Shader.PropertyToID ("_minus");
		id_multiply = Shader.PropertyToID ("_multiply");
	}

	/// <summary>
	/// Caches every gradient's keys by index so play-time reads go through the dictionaries.
	/// gradients must be non-empty here because the scratch array is sized from gradients[0].
	/// </summary>
	void Awake()
	{
		InitPropertyIds();
		f_timer_apply = f_interval_apply;

		for (int i = 0; i < gradients.Count; i++) {
			_d_cachedColorKeys [i] = gradients [i].colorKeys;
			_d_cachedAlphaKeys [i] = gradients [i].alphaKeys;
		}
		_colorKeys = new GradientColorKey[gradients [0].colorKeys.Length];
	}
	void Start()
	{
		addListeners();
		if (b_autoplay)
			Play();
	}

	void OnDestroy()
	{
		removeListeners();
	}

	Dictionary<int, GradientColorKey[]> _d_cachedColorKeys = new Dictionary<int, GradientColorKey[]> ();
	Dictionary<int, GradientAlphaKey[]> _d_cachedAlphaKeys = new Dictionary<int, GradientAlphaKey[]> ();
	/// <summary>
	/// In play mode this returns the cached array; on a miss it fills the entry and logs an error.
	/// In edit mode it reads the gradient directly. Callers only read from the returned arrays.
	/// </summary>
	GradientColorKey[] GetCachedColorKeys(int _i)
	{
		if (Application.isPlaying) {
			if (!_d_cachedColorKeys.ContainsKey (_i)) {
				_d_cachedColorKeys [_i] = gradients [_i].colorKeys;
				Debug.LogError ("Uncached color key: " + _i);
			}
			return _d_cachedColorKeys [_i];
		} else
			return gradients [_i].colorKeys;
	}
	GradientAlphaKey[] GetCachedAlphaKeys(int _i)
	{
		if (Application.isPlaying) {
			if (!_d_cachedAlphaKeys.ContainsKey (_i)) {
				_d_cachedAlphaKeys [_i] = gradients [_i].alphaKeys;
				Debug.LogError ("Uncached alpha key: " + _i);
			}
			return _d_cachedAlphaKeys [_i];
		} else
			return gradients [_i].alphaKeys;
	}
	void Update()
	{
		_Update();
	}

	GradientColorKey[] _colorKeys;

	[ContextMenu("Import")]
	void d_debug()
	{

	}
}
