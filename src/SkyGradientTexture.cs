/*
 * Feeds a radial sky gradient shader on a SpriteRenderer or UITexture, running in edit mode as
 * well. Apply turns a center offset, where 0 is the screen middle, into shader values normalized
 * by screen height. ApplyGradient first blends a list of gradients at the current position, bakes
 * the result into a one-row texture and binds it before calling Apply. Shader property IDs are
 * cached in Awake, which both entry points rerun when not playing or before the first caching. The
 * baked texture is owned here and freed when it is replaced or on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SkyGradientTexture : SkyAnimationTexture {


	public Vector2 center;

	private int id_tex_gradient;
	private int id_center;
	private int id_asp2;
	private int id_minus;
	private int id_multiply;
	private int id_2d;

	private bool b_cachedIDs = false;
	Material _mat;
	/// <summary>
	/// At runtime, once a material is cached and the UITexture has a draw call, each read replaces
	/// the cache with that draw call's dynamic material; otherwise the first material found is
	/// cached.
	/// </summary>
	public Material mat {
		get {
			if ( !Application.isPlaying ) {
				if ( GetComponent<SpriteRenderer>() != null ) {
					return GetComponent<SpriteRenderer>().sharedMaterial;
				} else if ( GetComponent<UITexture>() != null ) {
					return GetComponent<UITexture>().material;
				}
			}
			if ( _mat != null && _tex != null && _tex.drawCall != null ) {
				_mat = _tex.drawCall.dynamicMaterial;
				return _mat;
			}
			if ( _mat == null ) {
				if ( GetComponent<SpriteRenderer>() != null ) {
					_mat = GetComponent<SpriteRenderer>().sharedMaterial;
				} else if ( GetComponent<UITexture>() != null ) {
					_tex = GetComponent<UITexture>();
					if ( _tex.drawCall != null ) {
						_mat = _tex.drawCall.dynamicMaterial;
					} else {
						_mat = GetComponent<UITexture>().material;
					}
				}
			}
			return _mat;
		}
		set {
			if ( !Application.isPlaying ) {
				if ( GetComponent<SpriteRenderer>() != null ) {
					GetComponent<SpriteRenderer>().sharedMaterial = value;
				} else if ( GetComponent<UITexture>() != null ) {
					GetComponent<UITexture>().material = value;
				}
				return;
			}
			if ( GetComponent<SpriteRenderer>() != null ) {
				_mat = GetComponent<SpriteRenderer>().sharedMaterial = value;
			} else if ( GetComponent<UITexture>() != null ) {
				_tex = GetComponent<UITexture>();
				_tex.material = value;
				_tex.enabled = false;
				_tex.enabled = true;
			}
		}
	}

	UITexture _tex;
	[ContextMenu("Apply")]
	public override void Apply( float _current, Vector2 _center ) {
		Apply( _current, _center, true );
	}
	public void Apply( float _current, Vector2 _center, bool _2D ) {
		
		if ( !Application.isPlaying || !b_cachedIDs ) {
			Awake();
		}

		current = _current;
		center = _center;
		
		// center runs from -0.5 to 0.5 across the screen, so 0 maps to the middle and 0.75 on a
		// 1920-wide screen gives x = 2400.
		Vector2 center_scr = new Vector2((center.x + 0.5f) * Screen.width, (center.y + 0.5f) * Screen.height);
		Vector2 center_uv = new Vector2( center.x + 0.5f, center.y + 0.5f );

		float delta_x = 0;
		float delta_y = 0;
		// delta is how far the center lies outside the screen on each axis: x = 2400 on a 1920
		// screen gives delta_x = 480, and inside the screen both stay 0.
		if ( center.x > 0.5 || center.x < -0.5 || center.y > 0.5 || center.y < -0.5 ) {
			if ( center.x > 0.5 ) {
				delta_x = (center_scr.x - Screen.width);
			} else if ( center.x < -0.5 ) {
				delta_x = (0 - center_scr.x);
			}
			if ( center.y > 0.5 ) {
				delta_y = (center_scr.y - Screen.height);
			} else if ( center.y < -0.5 ) {
				delta_y = (0 - center_scr.y);
			}
		}
		float delta_sqr = delta_x * delta_x + delta_y * delta_y;

		// Finds the screen corner farthest from the center; on ties the earlier corner wins, as
		// only a strictly larger distance replaces it. On 1920×1080 with the center in the middle,
		// all four corners are about 1101.4 pixels away.
		float vec_max = 0;
		float screen_max_x = 0;
		float screen_max_y = 0;
		float currdist = 0;
		currdist = Vector2.Distance( Vector2.zero, center_scr );
		if ( currdist > vec_max ) {
			vec_max = currdist;
			screen_max_x = 0.0f;
			screen_max_y = 0.0f;
		}
		currdist = Vector2.Distance( new Vector2( Screen.width, 0 ), center_scr );
		if ( currdist > vec_max ) {
			vec_max = currdist;
			screen_max_x = Screen.width;
			screen_max_y = 0.0f;
		}
		currdist = Vector2.Distance( new Vector2( 0, Screen.height ), center_scr );
		if ( currdist > vec_max ) {
			vec_max = currdist;
			screen_max_x = 0.0f;
			screen_max_y = Screen.height;
		}
		currdist = Vector2.Distance( new Vector2( Screen.width, Screen.height ), center_scr );
		if ( currdist > vec_max ) {
			vec_max = currdist;
			screen_max_x = Screen.width;
			screen_max_y = Screen.height;
		}

		screen_max_x -= center_scr.x;
		screen_max_y -= center_scr.y;
		
		float dsq = vec_max * vec_max;

		// The keyword is changed only when its state differs from the one requested.
		if ( _2D && !mat.IsKeywordEnabled( "two_d" ) ) {
			mat.EnableKeyword( "two_d" );
		} else if ( !_2D && mat.IsKeywordEnabled( "two_d" ) ) {
			mat.DisableKeyword( "two_d" );
		}
		mat.SetFloat( "_2D", (current % 1) );
		mat.SetVector( "_center", center_uv );
		// For the centered 1920×1080 case, _asp2 is about 3.16, _minus is 0 and _multiply is
		// 1166400 / 1213200, about 0.96.
		mat.SetFloat( "_asp2", (float)Screen.width / Screen.height * ((float)Screen.width / Screen.height) );
		mat.SetFloat( "_minus", delta_sqr / (Screen.height*Screen.height));
		mat.SetFloat( "_multiply", (Screen.height*Screen.height) / (dsq - delta_sqr) );

		if ( !Application.isPlaying ) {
			UITexture uiTex = GetComponent<UITexture>();
			if ( uiTex != null ) {
				uiTex.panel.RebuildAllDrawCalls();
			}
		}
	}

	public Gradient d_gradient;
	public List<Gradient> d_export_gradients;
	
	public string d_export_path;
	public int d_export_size_gradient = 64;
	public int d_export_size_time = 512;
	public UnityEngine.AnimationCurve curve_time;
	private Texture2D _texGradient;
	/// <summary>
	/// Destroy is deferred and only allowed at runtime, so edit mode uses DestroyImmediate.
	/// </summary>
	private void DestroyTexture( Texture _t ) {
		if ( Application.isPlaying ) {
			Destroy( _t );
		} else {
			DestroyImmediate( _t );
		}
	}
	/// <summary>
	/// _current times the list length selects which pair of gradients is blended; Apply then runs
	/// with the two_d keyword off.
	/// </summary>
	public void ApplyGradient( List<Gradient> _grad, float _current, Vector2 _center ) {
		
		if ( !Application.isPlaying || !b_cachedIDs ) {
			Awake();
		}
		
		Color[] col = GetGradientColorsFor2D( _current*_grad.Count, _grad );
		// A new texture is made on every call and the previous one is destroyed.
		if ( _texGradient != null ) {
			DestroyTexture( _texGradient );
		}
		Texture2D tex = new Texture2D( d_export_size_gradient, 1, TextureFormat.ARGB32, false );
		_texGradient = tex;
		tex.filterMode = FilterMode.Bilinear;
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.SetPixels( col );
		tex.Apply(false);
		
		mat.SetTexture( id_tex_gradient, tex );

		Apply( _current, _center, false );
	}

	public void addListeners() {
	}

    public void removeListeners() {
    }

	void Awake () {
		id_tex_gradient = Shader.PropertyToID( "_tex_gradient" );
		id_center = Shader.PropertyToID( "_center" );
		id_asp2 = Shader.PropertyToID( "_asp2" );
		id_minus = Shader.PropertyToID( "_minus" );
		id_multiply = Shader.PropertyToID( "_multiply" );
		id_2d = Shader.PropertyToID( "_2D" );
		b_cachedIDs = true;
	}

	// Use this for initialization
	void Start() {
		addListeners();
	}

	/// <summary>
	/// A bound texture other than the one created here is released with Resources.UnloadAsset, and
	/// then the owned texture is destroyed.
	/// </summary>
	void OnDestroy() {
		removeListeners();
		if ( mat != null ) {
			Texture boundTex = mat.GetTexture( id_tex_gradient );
			if ( _texGradient == null || boundTex != _texGradient ) {
				Resources.UnloadAsset( boundTex );
			}
		}
		if ( _texGradient != null ) {
			DestroyTexture( _texGradient );
			_texGradient = null;
		}
	}
	
	// Update is called once per frame
	void Update() {
	}

	[Space(100)]
	public UIGradientAnimation d_import_sky;
	/// <summary>
	/// With four gradients and key 2.4, entries 2 and 3 are blended at 0.4; key 3.5 blends entry 3
	/// with entry 0, as the ceiling wraps. Color keys are matched by position using the first
	/// gradient's key count, and alpha keys come from the floor gradient only. The result is
	/// written into d_gradient and sampled at i / size, so the last sample is (size - 1) / size.
	/// </summary>
	public Color[] GetGradientColorsFor2D( float _currentKey, List<Gradient> _grad = null ) {
		
		if ( _grad == null ) {
			_grad = d_export_gradients;
		}

		int _currentKey1 = Mathf.FloorToInt(_currentKey) % _grad.Count;
		int _currentKey2 = Mathf.CeilToInt(_currentKey) % _grad.Count;
		float _currentKeyLerp = _currentKey - _currentKey1;

		GradientColorKey[] colKeys = new GradientColorKey[ _grad[0].colorKeys.Length ];
		
		GradientColorKey[] gck1 = _grad[_currentKey1].colorKeys;
		GradientColorKey[] gck2 = _grad[_currentKey2].colorKeys;
		GradientAlphaKey[] gak = ( _grad[_currentKey1] as Gradient ).alphaKeys;
		for ( int i = 0; i < colKeys.Length; i++ ) {

			GradientColorKey cKey = colKeys[i];

			GradientColorKey g0 = gck1[i];
			GradientColorKey g1 = gck2[i];
			cKey.color = ColorUtils.LerpByLAB( g0.color, g1.color, _currentKeyLerp, true );
			// Key times move along curve_time rather than linearly.
			cKey.time = Mathf.Lerp( g0.time, g1.time, curve_time.Evaluate( _currentKeyLerp ) );

			colKeys[i] = cKey;
		}

		d_gradient.SetKeys( colKeys, gak );
		
		Color[] pixls = new Color[d_export_size_gradient];
		for ( int i = 0; i < pixls.Length; i++ ) {
			pixls[i] = EvaluateGradient( d_gradient, (float)i / (float)pixls.Length );
		}

		return pixls;
	}

	/// <summary>
	/// Uses the first key at or after t: before the first key that key's color is used, and
	/// otherwise the two neighbours are lerped. If every key lies before t, the color and alpha
	/// keep the components of new Color(), all 0.
	/// </summary>
	private Color EvaluateGradient( Gradient _grad, float _t ) {
		_t = Mathf.Clamp01( _t );
		Color col;
		col = new Color();
		for ( int i = 0; i < _grad.colorKeys.Length; i++ ) {
			if ( _grad.colorKeys[i].time >= _t ) {
				if ( i == 0 ) {
					col = _grad.colorKeys[0].color;
				} else {
					col = Color.Lerp( _grad.colorKeys[i-1].color, _grad.colorKeys[i].color, (_t - _grad.colorKeys[i-1].time) / (_grad.colorKeys[i].time - _grad.colorKeys[i-1].time) );
				}
				break;
			}
		}
		for ( int i = 0; i < _grad.alphaKeys.Length; i++ ) {
			if ( _grad.alphaKeys[i].time >= _t ) {
				if ( i == 0 ) {
					col.a = _grad.alphaKeys[0].alpha;
				} else {
					col.a = Mathf.Lerp( _grad.alphaKeys[i-1].alpha, _grad.alphaKeys[i].alpha, (_t - _grad.alphaKeys[i-1].time) / (_grad.alphaKeys[i].time - _grad.alphaKeys[i-1].time) );
				}
				break;
			}
		}
		return col;
	}
}
