// Stand-in for NGUI's widgets and panels (outside library, with the project's own additions): they keep the values the code sets and compute corners from transform and size; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
	public abstract Vector3[] localCorners { get; }

	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < c.Length; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	UIPanel mPanel;
	UIDrawCall mDrawCall;
	Material mDrawCallBase;

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
	public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
			else if (mHeight > 0) aspectRatio = (float)mWidth / mHeight;
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
			else if (mHeight > 0) aspectRatio = (float)mWidth / mHeight;
		}
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	// The panel above the widget; as in NGUI, a widget with none gets one on its root object.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			if (mPanel == null) mPanel = transform.root.gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Material material { get { return null; } set { } }
	public virtual Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }

	// The draw call a panel would build for this widget: its dynamic material is a copy of the widget's material.
	public UIDrawCall drawCall
	{
		get
		{
			Material m = material;
			if (m == null) return null;
			if (mDrawCall == null || mDrawCallBase != m)
			{
				// Each widget here gets its own draw call object, with a fresh copy of its
				// material whenever the material changes. In NGUI the panel builds the draw calls
				// and assigns them to widgets, and widgets that share a material share one draw
				// call.
				if (mDrawCall == null) mDrawCall = new GameObject("_UIDrawCall [" + name + "]").AddComponent<UIDrawCall>();
				mDrawCallBase = m;
				mDrawCall.baseMaterial = m;
				mDrawCall.dynamicMaterial = new Material(m);
			}
			return mDrawCall;
		}
	}

	/// <summary>
	/// Does nothing in this stub. In NGUI, marking a widget as changed makes its panel rebuild the
	/// widget's geometry, so here setting the colour, text, sprite or texture changes nothing on
	/// screen.
	/// </summary>
	public virtual void MarkAsChanged() { }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Font trueTypeFont;

	/// <summary>
	/// Only stores the text, with null stored as an empty string. Unlike NGUI, the text is never
	/// measured or wrapped, so the label's width and height keep whatever values were set.
	/// </summary>
	public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;
	[SerializeField] float mFillAmount = 1f;
	// The project's own addition: a brightness factor the highlighted buttons use (1 = unchanged).
	public float gammaCorrection = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	protected void SetPixelSize(int w, int h)
	{
		if (type == Type.Tiled || w <= 0 || h <= 0) return;
		if (type == Type.Simple || type == Type.Filled) { width = w; height = h; }
	}
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
	public override Material material { get { return atlas != null ? atlas.spriteMaterial : null; } set { } }

	public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(mSpriteName) : null; }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp != null) SetPixelSize(sp.width, sp.height);
	}
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;
	[SerializeField] Material mMat;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; MarkAsChanged(); } }
	public override Material material { get { return mMat; } set { mMat = value; } }
	public override Texture mainTexture { get { return mSprite != null ? mSprite.texture : base.mainTexture; } set { } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mSprite != null) SetPixelSize(Mathf.RoundToInt(mSprite.rect.width), Mathf.RoundToInt(mSprite.rect.height));
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	// The project's own addition: a colour blended over the texture (used for player colours).
	public Color blendColor = Color.white;

	public override Texture mainTexture
	{
		get { if (mTexture != null) return mTexture; return mMat != null ? mMat.mainTexture : null; }
		set { mTexture = value; MarkAsChanged(); }
	}

	public override Material material { get { return mMat; } set { mMat = value; MarkAsChanged(); } }
	public Shader shader { get { return mMat != null ? mMat.shader : mShader; } set { mShader = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null) SetPixelSize(Mathf.RoundToInt(tex.width * uvRect.width), Mathf.RoundToInt(tex.height * uvRect.height));
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector2 clipOffset = Vector2.zero;
	public Vector4 baseClipRegion = Vector4.zero;
	public Vector2 clipSoftness = new Vector2(4f, 4f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	// The clipped area in the panel's space (centre x, y, size w, h); without clipping, the screen.
	public Vector4 finalClipRegion
	{
		get
		{
			if (clipping == UIDrawCall.Clipping.None) return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>
	/// Builds a new list from the child widgets on each read, including widgets under nested
	/// panels. NGUI's panel keeps its own list of the widgets it draws, so in this stub, changing
	/// the returned list affects nothing.
	/// </summary>
	public List<UIWidget> widgets { get { return new List<UIWidget>(GetComponentsInChildren<UIWidget>()); } }

	/// <summary>
	/// Both methods are empty here, unlike NGUI, where they rebuild the panel's geometry and draw
	/// calls.
	/// </summary>
	public void Refresh() { }
	public void RebuildAllDrawCalls() { }
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

	public Material baseMaterial;
	public Material dynamicMaterial;
}

public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return spriteList.Find(s => s.name == name);
	}
}

// Keeps its object at a side of the UI camera's screen, offset by relativeOffset (fractions of the screen).
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public bool runOnlyOnce = false;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
	// The project's own addition: true when the anchor should not be moved inside the iPhone X safe area.
	public bool ignoreIphoneXBorder = false;

	void Update()
	{
		if (uiCamera == null) return;
		Rect r = uiCamera.pixelRect;
		float x = (r.xMin + r.xMax) * 0.5f, y = (r.yMin + r.yMax) * 0.5f;
		if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) x = r.xMin;
		else if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) x = r.xMax;
		if (side == Side.Top || side == Side.TopLeft || side == Side.TopRight) y = r.yMax;
		else if (side == Side.Bottom || side == Side.BottomLeft || side == Side.BottomRight) y = r.yMin;
		x += pixelOffset.x + relativeOffset.x * r.width;
		y += pixelOffset.y + relativeOffset.y * r.height;
		float z = uiCamera.WorldToScreenPoint(transform.position).z;
		Vector3 v = uiCamera.ScreenToWorldPoint(new Vector3(x, y, z));
		if (transform.position != v) transform.position = v;
		if (runOnlyOnce) enabled = false;
	}
}

// The project's own addition: a widget that puts a Unity renderer (e.g. a particle system) into the UI; it hands out that renderer's material.
public class UIUnityRenderer : UIWidget
{
	[SerializeField] Material mMat;

	public override Material material
	{
		get
		{
			if (mMat == null) { Renderer r = GetComponent<Renderer>(); if (r != null) mMat = r.material; }
			return mMat;
		}
		set { mMat = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.material = value; }
	}
}
