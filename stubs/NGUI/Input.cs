// Stand-in for NGUI's input controls, events and UI camera (outside library, with the project's own UIButtonColors): they react to the messages the host sends (OnClick, OnPress, OnSelect, OnDrag) and fire their callbacks; no raycasting or drawing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wraps only a C# callback, whereas NGUI's EventDelegate can also name a target object and method
/// for the inspector and pass parameters.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot = false;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }

	public bool isValid { get { return mCallback != null; } }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback) return mCallback != null && mCallback.Equals(obj);
		EventDelegate d = obj as EventDelegate;
		return d != null && (ReferenceEquals(d, this) || (mCallback != null && mCallback.Equals(d.mCallback)));
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : 0; }

	// Runs every delegate of the list in order; one-shot delegates are removed after running.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del != null && del.oneShot) { list.RemoveAt(i); continue; }
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate d = new EventDelegate(callback);
		list.Clear();
		list.Add(d);
		return d;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		EventDelegate copy = new EventDelegate(ev.mCallback);
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(ev));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}

public class MouseOrTouch
{
	public Vector2 pos;
	public Vector2 lastPos;
	public Vector2 delta;
	public Vector2 totalDelta;
	public GameObject current;
	public GameObject pressed;
	public bool dragStarted;
}

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	/// <summary>
	/// Never null here, and nothing in these stubs writes its fields, so its delta stays zero
	/// unless the host sets it. In NGUI, UICamera fills it for the touch being processed and it is
	/// null between events.
	/// </summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	public static GameObject hoveredObject;
	public static bool isDragging = false;

	static GameObject mSelected;

	Camera mCam;

	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	// The first enabled, active UI camera.
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
			return null;
		}
	}

	public static Camera mainCamera { get { UICamera h = eventHandler; return h != null ? h.cachedCamera : null; } }

	// Selecting an object sends OnSelect(false) to the old selection and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null && mSelected == value) Notify(value, "OnSelect", true);
		}
	}

	public static bool inputHasFocus
	{
		get { return mSelected != null && mSelected.activeInHierarchy && mSelected.GetComponent<UIInput>() != null; }
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void Awake()
	{
		list.Add(this);
		Camera c = cachedCamera;
		list.Sort((a, b) => (b.cachedCamera != null ? b.cachedCamera.depth : 0f).CompareTo(a.cachedCamera != null ? a.cachedCamera.depth : 0f));
		if (current == null) { current = this; currentCamera = c; }
	}

	void OnDestroy()
	{
		list.Remove(this);
		if (current == this) current = null;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public object parameter;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public BoolDelegate onHover;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDrag = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	void Fire(List<EventDelegate> l)
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(l);
		current = null;
	}

	void OnPress(bool pressed) { Fire(pressed ? onPress : onRelease); }
	void OnClick() { Fire(onClick); }
	void OnDragStart() { Fire(onDragStart); }
	void OnDrag(Vector2 delta) { Fire(onDrag); }
	void OnDragEnd() { Fire(onDragEnd); }
}

// The project's own NGUI-style button: colours its target by state, runs its callback on click and its
// onPress / onRelease delegates on press and release.
public class UIButtonColors : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	protected System.Action a_callback;
	protected State mState = State.Normal;
	Color mDefaultColor;
	bool mInitDone = false;

	public State state { get { return mState; } }

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; }
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return enabled && (c == null || c.enabled) && mState != State.Disabled; }
	}

	public virtual void SetCallback(System.Action _a) { a_callback = _a; }
	public void SetOnPress(System.Action _a) { EventDelegate.Set(onPress, new EventDelegate.Callback(_a)); }
	public void SetOnRelease(System.Action _a) { EventDelegate.Set(onRelease, new EventDelegate.Callback(_a)); }

	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		Color c = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w == null) return;
		if (instant || duration <= 0f) { w.color = c; return; }
		TweenColor tc = UITweener.Begin<TweenColor>(tweenTarget, duration);
		tc.from = w.color;
		tc.to = c;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
		EventDelegate.Execute(isPressed ? onPress : onRelease);
	}

	protected virtual void OnClick()
	{
		if (isEnabled && a_callback != null) a_callback();
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = false;
	bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value, true);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive, false);
	}

	void OnClick() { if (enabled) value = !value; }

	public void Set(bool state, bool notify)
	{
		if (!mStarted) { startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group) t.Set(false, true);
		}
		mIsActive = state;
		// The sprite's alpha jumps at once, whereas NGUI's toggle fades it with a short alpha
		// tween unless the change is instant.
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			float before = this.value;
			mValue = val;
			if (before != this.value && current == null && EventDelegate.IsValid(onChange))
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}
}

// A slider: a click selects it; while selected the left and right arrow keys move it by a step (one of its
// steps, or an eighth).
public class UISlider : UIProgressBar
{
	/// <summary>
	/// A click here only selects the slider. NGUI's slider also sets its value from the pressed
	/// point and follows drags of its thumb.
	/// </summary>
	void OnClick() { UICamera.selectedObject = gameObject; }

	void Update()
	{
		if (UICamera.selectedObject != gameObject) return;
		// Only the left and right arrows are read, whatever way the bar fills, whereas NGUI's
		// slider uses the up and down arrows for vertical fill directions.
		float step = numberOfSteps > 1 ? 1f / (numberOfSteps - 1) : 0.125f;
		if (Input.GetKeyDown(KeyCode.LeftArrow)) value = mValue - step;
		if (Input.GetKeyDown(KeyCode.RightArrow)) value = mValue + step;
	}
}

// A text field: selecting it (a click, or UICamera.selectedObject) gives it the keyboard; while selected it
// takes Input.inputString each frame (backspace deletes, return submits and deselects).
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mValue = "";
	[SerializeField] protected string mDefaultText = "";

	public string defaultText { get { return mDefaultText; } set { mDefaultText = value; UpdateLabel(); } }

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value) { if (isSelected) UICamera.selectedObject = null; }
			else UICamera.selectedObject = gameObject;
		}
	}

	protected void ExecuteOnChange()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected) selection = this;
		else if (selection == this) selection = null;
		UpdateLabel();
	}

	void OnClick() { UICamera.selectedObject = gameObject; }
	void OnPress(bool isPressed) { if (isPressed) UICamera.selectedObject = gameObject; }

	public void Submit()
	{
		if (!gameObject.activeInHierarchy) return;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}

	public void RemoveFocus() { isSelected = false; }

	void OnDisable() { if (isSelected) isSelected = false; }

	/// <summary>
	/// There is no caret, selection or touch-screen keyboard. Typed characters always go on the end
	/// and backspace always removes the last one, whereas NGUI's input edits at the caret and opens
	/// the on-screen keyboard on mobile.
	/// </summary>
	protected virtual void Update()
	{
		if (!isSelected) return;
		string s = Input.inputString;
		if (string.IsNullOrEmpty(s)) return;
		string v = mValue;
		foreach (char ch in s)
		{
			if (ch == '\b') { if (v.Length > 0) v = v.Substring(0, v.Length - 1); }
			else if (ch == '\n' || ch == '\r')
			{
				value = v;
				Submit();
				RemoveFocus();
				return;
			}
			else if (ch >= ' ' && (characterLimit == 0 || v.Length < characterLimit)) v += ch;
		}
		value = v;
	}
}
