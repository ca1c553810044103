// Stand-in for NGUI's layout and scrolling (outside library): UIGrid and UITable really place their children; UIScrollView moves its panel's content and momentum; SpringPanel springs a panel to a target. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	bool mReposition = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList()
	{
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else if (arrangement == Arrangement.Horizontal) pos = new Vector3(cellWidth * x, -cellHeight * y, pos.z);
			else pos = new Vector3(cellWidth * y, -cellHeight * x, pos.z);
			t.localPosition = pos;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}

		// Other pivots shift the whole block so the pivot point of its extent sits on the grid's origin.
		if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float cols = arrangement == Arrangement.Horizontal ? maxX : maxY;
			float rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
			float fx = Mathf.Lerp(0f, cols * cellWidth, po.x);
			float fy = Mathf.Lerp(-rows * cellHeight, 0f, po.y);
			foreach (Transform t in list)
			{
				Vector3 pos = t.localPosition;
				t.localPosition = new Vector3(pos.x - fx, pos.y - fy, pos.z);
			}
		}
		if (onReposition != null) onReposition();
	}
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;

	bool mReposition = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform c = transform.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		// Custom sorting falls through unsorted here, whereas NGUI's table sorts its children with
		// its onCustomSort comparison.
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	// Lays the children out in rows of `columns` (one row when 0); each column is as wide as its widest
	// child and each row as tall as its tallest, sizes taken from the children's widgets.
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int n = list.Count;
		Vector3[] min = new Vector3[n], max = new Vector3[n];
		Dictionary<int, float> colW = new Dictionary<int, float>(), rowH = new Dictionary<int, float>();
		for (int i = 0; i < n; ++i)
		{
			NGUIMath.RelativeWidgetExtents(list[i], list[i], !hideInactive, out min[i], out max[i]);
			Vector3 s = list[i].localScale;
			min[i] = Vector3.Scale(min[i], s);
			max[i] = Vector3.Scale(max[i], s);
			int c = columns > 0 ? i % columns : i, r = columns > 0 ? i / columns : 0;
			colW[c] = Mathf.Max(colW.ContainsKey(c) ? colW[c] : 0f, max[i].x - min[i].x);
			rowH[r] = Mathf.Max(rowH.ContainsKey(r) ? rowH[r] : 0f, max[i].y - min[i].y);
		}
		for (int i = 0; i < n; ++i)
		{
			int c = columns > 0 ? i % columns : i, r = columns > 0 ? i / columns : 0;
			float x = 0f, y = 0f;
			for (int k = 0; k < c; ++k) x += colW[k] + padding.x * 2f;
			for (int k = 0; k < r; ++k) y += rowH[k] + padding.y * 2f;
			Vector3 pos = list[i].localPosition;
			pos.x = x + padding.x - min[i].x;
			pos.y = direction == Direction.Down ? -(y + padding.y) - max[i].y : y + padding.y - min[i].y;
			list[i].localPosition = pos;
		}
		if (onReposition != null) onReposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public float momentumAmount = 35f;
	public float dampenStrength = 9f;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	UIPanel mPanel;
	Vector3 mMomentum = Vector3.zero;
	bool mPressed = false;
	bool mDragStarted = false;
	bool mMoving = false;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
	public bool isDragging { get { return mPressed && mDragStarted; } }
	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	// 0..1 on each axis: 0 shows the content's left/top edge at the panel's left/top, 1 its right/bottom edge.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector3 bmin, bmax;
		if (!NGUIMath.RelativeWidgetExtents(transform, transform, false, out bmin, out bmax)) return;
		if (bmin.x == bmax.x || bmin.y == bmax.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float ox = Mathf.Lerp(bmin.x + hx, bmax.x - hx, x);
		float oy = Mathf.Lerp(bmax.y - hy, bmin.y + hy, y);
		Vector3 pos = transform.localPosition;
		if (canMoveHorizontally) pos.x += clip.x - ox;
		if (canMoveVertically) pos.y += clip.y - oy;
		Vector3 delta = pos - transform.localPosition;
		MoveRelative(delta);
	}

	[ContextMenu("Reset Clipping Position")]
	public void ResetPosition()
	{
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
	}

	// Called with the press state of a touch on the content (NGUI's drag forwarders do this).
	public void Press(bool pressed)
	{
		// Releasing never pulls the content back inside the panel, whereas NGUI's scroll view,
		// with restrictWithinPanel on, springs the content back to its bounds on release.
		mPressed = pressed;
		if (pressed) { mMomentum = Vector3.zero; mDragStarted = false; }
		else if (mDragStarted)
		{
			mDragStarted = false;
			if (onDragFinished != null) onDragFinished();
		}
	}

	// Moves the content by the current touch's movement and builds momentum.
	public void Drag()
	{
		if (!mPressed) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		// The touch delta is added to the local position as is. NGUI's scroll view instead
		// projects the touch onto a plane through the camera to turn screen movement into world
		// movement. Because currentTouch is never updated in these stubs, a drag moves nothing
		// unless the host writes that delta.
		Vector2 d = UICamera.currentTouch != null ? UICamera.currentTouch.delta : Vector2.zero;
		Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
		mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
		mMoving = true;
	}

	void LateUpdate()
	{
		if (mPressed || !mMoving) return;
		if (mMomentum.magnitude > 0.0001f)
		{
			MoveRelative(NGUIMath.SpringDampen(ref mMomentum, dampenStrength, RealTime.deltaTime));
			if (onMomentumMove != null) onMomentumMove();
		}
		else
		{
			mMomentum = Vector3.zero;
			mMoving = false;
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;

	void Start() { mPanel = GetComponent<UIPanel>(); }

	protected virtual void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		bool done = false;
		if ((after - target).sqrMagnitude < 0.01f) { after = target; enabled = false; done = true; }
		transform.localPosition = after;
		Vector3 offset = after - before;
		if (mPanel != null)
		{
			Vector2 cr = mPanel.clipOffset;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipOffset = cr;
		}
		if (done && onFinished != null) { current = this; onFinished(); current = null; }
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
