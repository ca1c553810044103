/*
 * Animates sky colours by turning a tween's progress into a fractional position along the tints
 * keyframe list, then blending the two neighbouring keyframes into the tile, sky-blend and
 * front-cloud colours and passing that position to the active sky texture. UpdateValue copies the
 * tween's state into current, SetIndex sets current directly, and _Update, which runs every frame,
 * reads current. Awake pushes f_duration and curve onto the tween first. The lists centers and
 * l_values_texA_texB_pivotA_pivotB are read by keyframe index.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class UIGradientAnimation : MonoBehaviour
{
	[System.Serializable]
	public class GradientEntry
	{
		public Gradient gradient;
		public Vector2 center;
		public float delay;
		public float duration;
		public Color color_tile_ios;
		public Color color_tile_android;
		public Color color_environment;
		public Color color_cloud;
		
		/// <summary>
		/// Builds a new Gradient from the source's colour keys, alpha keys and mode, so the
		/// returned object is separate from the serialized one.
		/// </summary>
		public Gradient clone_gradient()
		{
			Gradient grad = new Gradient ();
			GradientAlphaKey[] akeys = new GradientAlphaKey[gradient.alphaKeys.Length];
			GradientColorKey[] ckeys = new GradientColorKey[gradient.colorKeys.Length];
			for(int i=0;i<gradient.alphaKeys.Length;i++)
			{
				akeys[i].alpha = gradient.alphaKeys[i].alpha;
				akeys[i].time = gradient.alphaKeys[i].time;
			}
			for(int i=0;i<gradient.colorKeys.Length;i++)
			{
				ckeys[i].color = gradient.colorKeys[i].color;
				ckeys[i].time = gradient.colorKeys[i].time;
			}
			grad.SetKeys (ckeys, akeys);
			grad.mode = gradient.mode;
			return grad;
		}
	}

	[System.Serializable]
	public class CanvasEntry
	{
		public Texture2D texture;
		public float pivot_start;
		public float pivot_end;
		public int transition_steps = 1;
		public float delay;
		public float duration;
		public Color color_tile_ios;
		public Color color_tile_android;
		public Color color_environment;
		public Color color_cloud;
	}
	
	//--------------------------------------------------------------------
	[Space(5)]
	public List<GradientEntry> entries_gradient = new List<GradientEntry>();
	
	[Space(5)]
	public List<CanvasEntry> entries_canvas = new List<CanvasEntry>();
	
	[Space(100)]
	public float f_duration = 120.0f;

	public AnimationCurve curve;
	
	[Space(25)]
	public List<Color> tints;
	public List<Color> tints_tile;
	public List<Color> tints_tile_android;
	public SkyAnimationTexture tex_sky;
	public bool b_tile_ios;
	public bool b_tile_android;
	
	
	[Space(20)]
	public TweenValue twn;
	
	[Space(20)]
	public float current;
	
	[HideInInspector]
	public Color currentBlend;
	[HideInInspector]
	public Color currentTint; 
	[HideInInspector]
	public float currentTime;

	//--------------------------------------------------------------------
	public void UpdateValue()
	{
		if(!Application.isPlaying)
			return;
		
		// While the debug sky flag is set, current is not overwritten from the tween, so a value
		// given through SetIndex stays in place.
		if(DebugSettings.Instance.b_sky)
			return;
		
		// The tween value is scaled to a keyframe position. For example, with 5 tints, a value of
		// 0.5 gives current 2.0, and a value of 1 gives 4.0.
		current = twn.value * (tints.Count - 1);
		currentTime = twn.tweenFactor;
	}
	
	public void SetIndex(float _i)
	{
		if(tints.Count == 0)
			return;
		current = _i;
		_Update ();
	}

	public void addListeners()
	{
		
	}
	public void removeListeners()
	{
		
	}

	//--------------------------------------------------------------------
	void Awake() {
		// The inspector duration and curve replace whatever the tween was configured with, before
		// it starts.
		twn.duration = f_duration;
		twn.animationCurve = curve;
	}

	void Start () 
	{
		addListeners ();
	}
	
	void OnDestroy()
	{
		removeListeners ();
	}

	//--------------------------------------------------------------------
	[Space(100)]
	public bool b_gradient;
	public SkyGradientTexture tex_sky_gradient;
	public Material mat_export_gradient;

	[Space(50)]
	public bool b_canvas;
	public bool b_3D;
	public SkyCanvasTexture tex_sky_canvas;
	public Material mat_export_canvas;

	public List<Gradient> gradients = new List<Gradient>();
	public List<Vector2> centers = new List<Vector2>();

	public List<Texture2D> l_tex_canvas = new List<Texture2D>();
	/// <summary>
	/// The code uses x and y as the start and end passed to the canvas texture, and z and w as the
	/// range the blend value runs across.
	/// </summary>
	public List<Vector4> l_values_texA_texB_pivotA_pivotB = new List<Vector4>();

	//--------------------------------------------------------------------
	[Space(20)]
	public List<Color> cloudTints_front;
	[HideInInspector]
	public Color currentCloudTint_front;
	
	//--------------------------------------------------------------------
	public void _Update()
	{
		// At least two tints are needed to have a pair to blend between.
		if(tints.Count<2)
			return;

		float time = current;

		// For example, with 5 tints and current 2.3, index_a is 2, index_b is 3 and factor is 0.3.
		// At exactly 4.0 both indices are 4 and factor is 0.
		int index_a = (Mathf.FloorToInt (time)) % tints.Count;
		int index_b = (Mathf.CeilToInt (time)) % tints.Count;
		float factor = time - index_a;

		List<Color> containter = null;
		if(Application.platform == RuntimePlatform.Android)
		{
			containter = tints_tile_android;
		}
		else
		{
			containter = tints_tile;
		}
		if(DebugSettings.Instance.b_sky)
		{
			// Debug tints override both platform lists and are rebuilt as a new list on every
			// call.
			containter = DebugSettings.Instance.tints.ConvertAll(__x=> __x.ToColor());
		}
		if(containter.Count > 0)
		{
			// Color.Lerp clamps t to the range 0 to 1. Scaling by 1.2 therefore reaches the second
			// colour at factor of about 0.83 and holds it there. A factor of 0.5 gives t = 0.6.
			currentTint = Color.Lerp(containter[index_a], containter[index_b], factor* 1.2f);
		}
		
		if(tints.Count > 0)
		{
			currentBlend = Color.Lerp(tints[index_a], tints[index_b], factor* 1.2f);
		}
		
		if(cloudTints_front.Count > 0)
		{
			currentCloudTint_front = Color.Lerp(cloudTints_front[index_a], cloudTints_front[index_b], factor* 1.2f);
		}

		if(tex_sky != null && tex_sky.gameObject.activeInHierarchy)
		{
			// Gradient
			if(tex_sky is SkyGradientTexture)
			{
				// The texture receives a normalised position: 2.3 out of 4 gives 0.575.
				Vector2 center = Vector2.Lerp(centers[index_a], centers[index_b], factor);
				tex_sky.Apply(time / (tints.Count - 1), center);
			}
			// Canvas
			if(tex_sky is SkyCanvasTexture)
			{
				// Wrapping by the list length lets a shorter value list repeat across the
				// keyframes.
				index_a = index_a % l_values_texA_texB_pivotA_pivotB.Count;
				float blend_value = Mathf.Lerp(l_values_texA_texB_pivotA_pivotB[index_a].z, l_values_texA_texB_pivotA_pivotB[index_a].w, factor);
				float start = l_values_texA_texB_pivotA_pivotB[index_a].x;
				float end = l_values_texA_texB_pivotA_pivotB[index_a].y;
				(tex_sky as SkyCanvasTexture).Apply(start, end, blend_value);
			}
		}
	}

	void Update()
	{
		_Update ();
	}
}
