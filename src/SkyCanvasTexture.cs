/*
 * Drives a sky shader material on a SpriteRenderer or UITexture through a looping schedule of
 * slots. Each slot has a start position within a 0–1 cycle, a pivot range, a duration and texture
 * selections. In 3D mode the material blends two depth values of a 3D texture. In 2D mode it
 * blends two textures from l_tex2D_gen, which Fallback can build from the 3D texture's slices and
 * ApplyCanvas can complete with in-between textures blended in LAB space. At runtime
 * Apply(current, center) detects when the cycle enters a new slot and calls Transition, which sets
 * the slot's textures and tweens _Pivot, while in edit mode ApplyCanvas computes the pivot from
 * the curve time.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkyCanvasTexture : SkyAnimationTexture {

	public enum ShaderType {
		_3D,
		_2D
	}

	/// <summary>
	/// Number of depth slices Fallback reads from tex3D, and so the length of the 2D list it
	/// builds.
	/// </summary>
	public int i_tex2D_count = 8;
	/// <summary>
	/// Per slot: x and y are the 3D from and to values; z and w are indices into l_tex2D_gen for
	/// the two 2D textures.
	/// </summary>
	public List<Vector4> l_values_texture;
	/// <summary>
	/// Per slot: x is the starting pivot and y the pivot the transition tweens to.
	/// </summary>
	public List<Vector4> l_values_pivot;
	/// <summary>
	/// Slot start positions within the 0–1 cycle, compared against the cycle position in list
	/// order.
	/// </summary>
	public List<float> l_values_transition_time;
	public List<float> l_values_transition_duration;

	[Space(30)]
	public ShaderType type;

	[Space(10)]
	public Texture3D tex3D;
	public Material mat_3D;

	[Space(10)]
	public List<Texture2D> l_tex2D_gen;
	public Material mat_2D;

	public bool b_fallback = false;
	[Space(10)]
	public bool b_sineWaveSoftness = false;
	[Space(50)]
	public float f_current;
	public int i_current;
	public float f_currentTime;

	[Space(50)]
	public float f_testrun_duration;
	public AnimationCurve ac_testrun_curve;
	public bool b_testrun_autoplay;
	public SkyTester d_tester;

	Material _mat;
	/// <summary>
	/// In edit mode it reads the renderer's material straight through with no caching. At runtime
	/// the first material found is cached in _mat, preferring the UITexture draw call's dynamic
	/// material when a draw call exists; because the cache is only filled while null, callers
	/// refresh _mat from the draw call themselves.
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
		// At runtime a SpriteRenderer's material is also cached in _mat, while the UITexture
		// branch leaves _mat as it was.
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

	/// <summary>
	/// Sets the material from fractional texture positions and a pivot, without the slot schedule.
	/// An OpenGL ES 2 device forces fallback, and a 3D setup is then converted to 2D before the
	/// material is written.
	/// </summary>
	public void Apply( float _texture_a, float _texture_b, float _pivot ) {

		if ( !b_fallback && SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 ) {
			b_fallback = true;
		}

		if ( b_fallback && type == ShaderType._3D ) {
			Fallback();
		}

		// Takes the draw call's dynamic material when present, since the getter keeps whatever it
		// cached first.
		if ( _tex != null && _tex.drawCall != null && _tex.drawCall.dynamicMaterial != null ) {
			_mat = _tex.drawCall.dynamicMaterial;
		}

		if ( type == ShaderType._3D ) {

			mat.DisableKeyword("manual_matrix");

			mat.SetFloat( "_Val_3D_from", _texture_a );
			mat.SetFloat( "_Val_3D_to", _texture_b );
			// Both modes send the sine and cosine of 10 degrees, about 0.174 and 0.985; with sine
			// softness they are scaled by pi and the third component is pi/2 instead of 0.5.
			// Dividing by behind, which is 1, leaves them unchanged.
			float deg = 10;
			deg *= Mathf.Deg2Rad;
			float behind = 1f;
			if ( b_sineWaveSoftness ) {
				mat.EnableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.PI * Mathf.Sin( deg ) / behind, Mathf.PI * Mathf.Cos( deg ) / behind, Mathf.PI / 2 ) );
			} else {
				mat.DisableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.Sin( deg ) / behind, Mathf.Cos( deg ) / behind, 0.5f ) );
			}
			mat.SetVector( "_Pivot", new Vector4( 0.5f, _pivot, 0, 0 ) );
		}

		if ( type == ShaderType._2D ) {

			mat.DisableKeyword("manual_matrix");

			// Picks the last texture whose position i / Count does not exceed _texture_a: with 8
			// textures and 0.3, positions 0, 0.125 and 0.25 pass and 0.375 stops the loop, giving
			// index 2.
			Texture2D tex_a = l_tex2D_gen[0];
			for ( int i = 0; i < l_tex2D_gen.Count; i++ ) {
				if ( ((float)i / (float)l_tex2D_gen.Count) > _texture_a ) {
					break;
				}
				tex_a = l_tex2D_gen[i];
			}
			Texture2D tex_b = l_tex2D_gen[0];
			// A value above 1 is brought back by one, so 1.2 selects like 0.2; a value still at or
			// above 1 afterwards picks the last texture.
			if ( _texture_b > 1 ) {
				_texture_b--;
			}
			for ( int i = 0; i < l_tex2D_gen.Count; i++ ) {
				if ( ((float)i / (float)l_tex2D_gen.Count) > _texture_b ) {
					break;
				}
				tex_b = l_tex2D_gen[i];
			}
			mat.SetTexture( "_MainTexA", tex_a );
			mat.SetTexture( "_MainTexB", tex_b );
			float deg = 10;
			deg *= Mathf.Deg2Rad;
			float behind = 1f;
			if ( b_sineWaveSoftness ) {
				mat.EnableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.PI * Mathf.Sin( deg ) / behind, Mathf.PI * Mathf.Cos( deg ) / behind, Mathf.PI / 2 ) );
			} else {
				mat.DisableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.Sin( deg ) / behind, Mathf.Cos( deg ) / behind, 0.5f ) );
			}
			mat.SetVector( "_Pivot", new Vector4( 0.5f, _pivot, 0, 0 ) );
		}
	}

	UITexture _tex;
	/// <summary>
	/// Only the transition count is compared, so wrapping from the last slot to slot 0 counts as a
	/// change. When index is 0, Transition receives the last slot, as the previous cycle's last
	/// transition still holds before the first start time.
	/// </summary>
	public override void Apply( float _current, Vector2 _center ) {

		if ( l_values_transition_time.Count == 0 ) {
			return;
		}
		// With ascending start times, index counts how many have been reached: for starts 0.2, 0.5
		// and 0.8 and current 0.6, index is 2 and slot 1 is played.
		current = _current % 1;
		int index = 0;
		for ( int i = 0; i < l_values_transition_time.Count; i++ ) {
			if ( current >= l_values_transition_time[i] ) {
				index = i + 1;
			}
		}
		// An index equal to Count and an index of 0 both reduce to 0 here and both select the last
		// slot, so moving from 0.9 to 0.1 starts no new transition.
		if ( (i_last_transition % l_values_transition_time.Count) != (index % l_values_transition_time.Count) ) {
			i_last_transition = index;
			Transition( (index + l_values_transition_time.Count - 1) % l_values_transition_time.Count );
		}
	}

	/// <summary>
	/// Starts at -1 so the first Apply always transitions: C# keeps the sign in %, so -1 % Count is
	/// -1 and never matches a non-negative remainder.
	/// </summary>
	public int i_last_transition = -1;
	/// <summary>
	/// Replaces the 2D list with a copy of _l_tex and applies the given positions; no gap filling
	/// is done on this path.
	/// </summary>
	public void ApplyCanvas( List<Texture2D> _l_tex, float _texture_a, float _texture_b, float _pivot ) {
		
		l_tex2D_gen = new List<Texture2D>(_l_tex);

		Apply( _texture_a, _texture_b, _pivot );
	}

	/// <summary>
	/// The schedule lists are stored as given, not copied, so later changes by the caller show up
	/// here. The previous 2D list is kept so that its generated textures can be restored when the
	/// input is unchanged.
	/// </summary>
	public void ApplyCanvas( float _current, float _currentTime, AnimationCurve _curve, List<Texture2D> _l_tex, List<Vector4> _values_texture, List<Vector4> _values_pivot, List<float> _values_transition_time, List<float> values_transition_duration ) {
		
		l_values_texture = _values_texture;
		l_values_pivot = _values_pivot;
		l_values_transition_time = _values_transition_time;
		l_values_transition_duration = values_transition_duration;

		List<Texture2D> l_prev_gen = l_tex2D_gen;
		l_tex2D_gen = new List<Texture2D>(_l_tex);

		if ( _tex == null ) {
			_tex = GetComponent<UITexture>();
		}

		// Switches the UITexture to the material for the current mode, assigning only when it
		// differs.
		if ( type == ShaderType._2D ) {
			if ( _tex != null && _tex.material != mat_2D ) {
				_tex.material = mat_2D;
			}
		} else {
			if ( _tex != null && _tex.material != mat_3D ) {
				_tex.material = mat_3D;
			}
		}

		if ( type == ShaderType._2D ) {
			bool changed = false;
			// The input counts as changed when its length or any instance ID differs from
			// l_tex_hash, with null recorded as 0.
			if ( l_tex_hash.Count != _l_tex.Count ) {
				changed = true;
			} else {
				for ( int i = 0; i < _l_tex.Count; i++ ) {
					if ( _l_tex[i] == null ) {
						if ( l_tex_hash[i] != 0 ) {
							changed = true;
							break;
						}
					} else if ( _l_tex[i].GetInstanceID() != l_tex_hash[i] ) {
						changed = true;
						break;
					}
				}
			}
			if ( changed ) {

				//COLOR GENERATION
				for ( int i = 1; i < l_tex2D_gen.Count - 1; i++ ) {
					if ( l_tex2D_gen[i] == null ) {
						int next = i;
						for ( ; next < l_tex2D_gen.Count; next++ ) {
							if ( l_tex2D_gen[next] != null ) {
								break;
							}
						}
						if ( next < l_tex2D_gen.Count && l_tex2D_gen[next] != null ) {
							int p = i;
							int v = 1;
							while ( p < next ) {
								float t = (float)v / (next - i + 1);
								Texture2D tex_next = d_gen( l_tex2D_gen[i - 1], l_tex2D_gen[next], t );

								l_tex2D_gen[p] = tex_next;
								p++;
								v++;
							}
						}
					}
				}

				l_tex_hash.Clear();
				for ( int i = 0; i < _l_tex.Count; i++ ) {
					if ( _l_tex[i] == null ) {
						l_tex_hash.Add( 0 );
					} else {
						l_tex_hash.Add( _l_tex[i].GetInstanceID() );
					}
				}
			} else {
				// The input is unchanged, so the earlier list with its generated textures replaces
				// the fresh copy.
				l_tex2D_gen = l_prev_gen;
			}
		}

		// In edit mode the pivot is computed from the curve time instead of being tweened.
		if ( !Application.isPlaying ) {

			current = _current % 1;

			int index = 0;
			for ( int i = 0; i < l_values_transition_time.Count; i++ ) {
				if ( current >= l_values_transition_time[i] ) {
					index = i + 1;
				}
			}

			// Before the first start time, slot 0 is shown at its starting pivot.
			if ( index == 0 ) {
				SetMaterial( 0 );
				float yy_from = l_values_pivot[0].x;
				UpdateMaterial( yy_from );
			} else {
				SetMaterial( index - 1 );
				// Time elapsed since the curve first reaches the slot's start value is scaled by
				// 120 over the duration and used as the lerp factor, which Mathf.Lerp clamps to
				// 0–1; a duration of 60 and 0.25 elapsed give 0.5, halfway between the pivot's x
				// and y.
				float yy_from = _currentTime - FindTimeInCurveWithValue( _curve, l_values_transition_time[index - 1] );
				yy_from *= 120.0f / l_values_transition_duration[index - 1];
				yy_from = Mathf.Lerp( l_values_pivot[index - 1].x, l_values_pivot[index - 1].y, yy_from );
				UpdateMaterial( yy_from );
			}
		} else {
			// At runtime the slot detection in Apply decides whether a transition starts.
			Apply( _current, Vector2.zero );
		}
	}

	/// <summary>
	/// Instance IDs of the last input list seen by ApplyCanvas, used to skip regeneration.
	/// </summary>
	public List<int> l_tex_hash = new List<int>();


	/// <summary>
	/// Sets a slot's textures and resets the pivot to the slot's start. In 2D mode z and w are
	/// truncated to ints and used as list indices, so they must lie within l_tex2D_gen.
	/// </summary>
	public void SetMaterial( int _index ) {
		
		i_current = _index;
		f_current = l_values_pivot[_index].x;

		if ( !b_fallback && SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 ) {
			b_fallback = true;
		}

		if ( b_fallback && type == ShaderType._3D ) {
			Fallback();
		}

		if ( _tex != null && _tex.drawCall != null && _tex.drawCall.dynamicMaterial != null ) {
			_mat = _tex.drawCall.dynamicMaterial;
		}

		if ( type == ShaderType._3D ) {
			
			mat.DisableKeyword("manual_matrix");

			mat.SetFloat( "_Val_3D_from", l_values_texture[_index].x );
			mat.SetFloat( "_Val_3D_to", l_values_texture[_index].y );
			float deg = 10;
			deg *= Mathf.Deg2Rad;
			float behind = 1f;
			if ( b_sineWaveSoftness ) {
				mat.EnableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.PI * Mathf.Sin( deg ) / behind, Mathf.PI * Mathf.Cos( deg ) / behind, Mathf.PI / 2 ) );
			} else {
				mat.DisableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.Sin( deg ) / behind, Mathf.Cos( deg ) / behind, 0.5f ) );
			}
			mat.SetVector( "_Pivot", new Vector4( 0.5f, f_current, 0, 0 ) );
		}

		if ( type == ShaderType._2D ) {
			
			mat.DisableKeyword("manual_matrix");

			mat.SetTexture( "_MainTexA", l_tex2D_gen[(int)l_values_texture[_index].z] );
			mat.SetTexture( "_MainTexB", l_tex2D_gen[(int)l_values_texture[_index].w] );
			float deg = 10;
			deg *= Mathf.Deg2Rad;
			float behind = 1f;
			if ( b_sineWaveSoftness ) {
				mat.EnableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.PI * Mathf.Sin( deg ) / behind, Mathf.PI * Mathf.Cos( deg ) / behind, Mathf.PI / 2 ) );
			} else {
				mat.DisableKeyword("cos_curve");
				mat.SetVector( "_Premat", new Vector3( Mathf.Sin( deg ) / behind, Mathf.Cos( deg ) / behind, 0.5f ) );
			}
			mat.SetVector( "_Pivot", new Vector4( 0.5f, f_current, 0, 0 ) );
		}
	}

	public void UpdateMaterial( float _y ) {
		if ( _tex != null && _tex.drawCall != null && _tex.drawCall.dynamicMaterial != null ) {
			_mat = _tex.drawCall.dynamicMaterial;
		}
		mat.SetVector( "_Pivot", new Vector4( 0.5f, _y, 0, 0 ) );
	}

	/// <summary>
	/// Applies the slot, then tweens the pivot from its x to its y over the slot's duration,
	/// writing each step into f_current and _Pivot.
	/// </summary>
	public void Transition( int _index ) {

		SetMaterial( _index );

		DG.Tweening.DOTween.To( (_x)=>{

			f_current = _x;
			UpdateMaterial( _x );

		}, l_values_pivot[_index].x, l_values_pivot[_index].y, l_values_transition_duration[_index]);
	}

	/// <summary>
	/// Rebuilds l_tex2D_gen from tex3D's depth slices and switches to the 2D material and mode;
	/// because type becomes _2D, later calls do not run it again. An index no slot refers to
	/// through z or w gets a null entry, so every index keeps its position.
	/// </summary>
	[ContextMenu("Fallback to 2D tex")]
	public void Fallback() {

		mat = mat_2D;

		type = ShaderType._2D;

		l_tex2D_gen.Clear();

		Color[] px = tex3D.GetPixels();
		for ( int i = 0; i < i_tex2D_count; i++ ) {

			bool b_exist = false;
			for ( int j = 0; j < l_values_texture.Count; j++ ) {
				if ( l_values_texture[j].z != i && l_values_texture[j].w != i ) {
					continue;
				}
				b_exist = true;
				break;
			}

			if ( !b_exist ) {
				l_tex2D_gen.Add( null );
				continue;
			}

			Texture2D tex2D = new Texture2D( tex3D.width, tex3D.height, TextureFormat.RGB24, false );
			Color[] slice = new Color[ tex3D.width * tex3D.height ];
			// Slice i starts at width × height × i in the flattened pixel array; for a 64×64
			// texture, slice 3 starts at 12288.
			Array.Copy( px, tex3D.width * tex3D.height * (i), slice, 0, tex3D.width * tex3D.height);
			tex2D.SetPixels(slice);
			tex2D.Apply();
			l_tex2D_gen.Add( tex2D );
		}

		if ( Application.isPlaying ) {
			Destroy( tex3D );
		}
	}

	public void addListeners() {

	}

	public void removeListeners() {

	}

	void Awake () {
	}

	// Use this for initialization
	void Start() {
		addListeners();
		// Applies slot 0, so the schedule and texture lists must already hold at least one slot.
		SetMaterial( 0 );
	}

	void OnDestroy() {
		removeListeners();
	}
	
	// Update is called once per frame
	void Update() {
		
	}

	/// <summary>
	/// Steps t from 0 by 0.01 until the curve reaches _value or t passes 1; a linear 0–1 curve and
	/// 0.5 give about 0.5, and a value never reached returns just over 1.
	/// </summary>
	public float FindTimeInCurveWithValue( AnimationCurve _curve, float _value ) {

		float t = 0;
		for ( float v = _curve.Evaluate( t ); v < _value && t <= 1; t += 0.01f, v = _curve.Evaluate( t ) ) {  }
		return t;
	}

	/// <summary>
	/// Builds a texture with tex_a's size and format whose pixels blend tex_a and tex_b in LAB
	/// space at f_mid_tex. tex_b is read at the same coordinates, and alpha is always written as 1.
	/// </summary>
	[ContextMenu("Generate middle tex")]
	public Texture2D d_gen( Texture2D tex_a, Texture2D tex_b, float f_mid_tex ) {

		Texture2D tex_m = new Texture2D( tex_a.width, tex_a.height, tex_a.format, false );

		for ( int x = 0; x < tex_m.width; x++ ) {
			for ( int y = 0; y < tex_m.height; y++ ) {
				Color color_a = tex_a.GetPixel( x, y );
				Color color_b = tex_b.GetPixel( x, y );
				Vector3 vec_a = new Vector3(color_a.r,color_a.g,color_a.b );
				Vector3 vec_b = new Vector3(color_b.r,color_b.g,color_b.b );
				Vector3 vec_m = ColorUtils.LABtoRGB( lerp( ColorUtils.RGBtoLAB( vec_a ), ColorUtils.RGBtoLAB( vec_b ), f_mid_tex ) );
				tex_m.SetPixel( x, y, new Color(vec_m.x, vec_m.y, vec_m.z, 1));
			}
		}

		tex_m.Apply();

		return tex_m;
	}

	private Vector3 lerp(Vector3 _a, Vector3 _b, float _f) {
		return new Vector3( Mathf.Lerp( _a.x, _b.x, _f ), Mathf.Lerp( _a.y, _b.y, _f ), Mathf.Lerp( _a.z, _b.z, _f ) );
	}

	[ContextMenu("Debug")]
	void d_debug() {
	}

	/// <summary>
	/// Copies the tester's lists by reference into the four schedule fields.
	/// </summary>
	[ContextMenu("Import")]
	public void import() {

		l_values_pivot = d_tester.l_values;
		l_values_texture = d_tester.l_values_3D;
		l_values_transition_duration = d_tester.l_time;
		l_values_transition_time = d_tester.l_startTime;
	}
}
