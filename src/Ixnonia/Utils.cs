using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Ixnonia
{
	/// <summary>Shared helpers: objects, callbacks, tweens, scroll views, time, text and random picks.</summary>
	public static class Utils
	{
		#region objects
		public static void SetActive(GameObject _go, bool _b)
		{
			if (_go != null && _go.activeSelf != _b)
				_go.SetActive(_b);
		}

		public static void Enable(this Behaviour _c, bool _b)
		{
			if (_c != null && _c.enabled != _b)
				_c.enabled = _b;
		}

		public static void SetLayerRecursively(GameObject _go, int _layer)
		{
			_go.layer = _layer;
			foreach (Transform t in _go.transform)
				SetLayerRecursively(t.gameObject, _layer);
		}

		/// <summary>Instantiates _prefab under _parent, active, its local transform reset if _reset.</summary>
		public static T InstantiateTo<T>(this Transform _parent, T _prefab, bool _reset = true) where T : Component
		{
			T t = UnityEngine.Object.Instantiate(_prefab);
			SetParentAndResetLocalTransform(_parent, t.transform, _reset, _reset);
			t.gameObject.SetActive(true);
			return t;
		}

		/// <summary>Parents _child to _parent; resets its local position and rotation if _pos, its scale if _scale.</summary>
		public static void SetParentAndResetLocalTransform(this Transform _parent, Transform _child, bool _pos = true, bool _scale = true)
		{
			_child.SetParent(_parent, false);
			if (_pos)
			{
				_child.localPosition = Vector3.zero;
				_child.localRotation = Quaternion.identity;
			}
			if (_scale)
				_child.localScale = Vector3.one;
		}

		/// <summary>Activates the object and restarts every particle system under it.</summary>
		public static void PlayPS(GameObject _go)
		{
			if (_go == null)
				return;
			_go.SetActive(true);
			foreach (ParticleSystem ps in _go.GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.Clear();
				ps.Play();
			}
		}
		#endregion

		#region callbacks
		// Actions waiting for the main thread; run by the hidden CallbackRunner on its next Update.
		static readonly Queue<Action> q_main = new Queue<Action>();
		static int i_mainThread;
		static CallbackRunner runner;

		class CallbackRunner : MonoBehaviour
		{
			void Update()
			{
				// The thread that runs the frames is the main thread.
				i_mainThread = Thread.CurrentThread.ManagedThreadId;
				while (true)
				{
					Action a;
					lock (q_main)
					{
						if (q_main.Count == 0) return;
						a = q_main.Dequeue();
					}
					a();
				}
			}
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void InitRunner()
		{
			i_mainThread = Thread.CurrentThread.ManagedThreadId;
			GameObject go = new GameObject("Utils.Callback");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<CallbackRunner>();
		}

		// On the main thread the action runs at once; from another thread (Firebase continuations)
		// it is queued and runs on the main thread on the next frame. The runner is made by the first
		// call, which start-up makes on the main thread.
		static void Run(Action _a)
		{
			if (runner == null)
				InitRunner();
			if (Thread.CurrentThread.ManagedThreadId == i_mainThread)
			{
				_a();
				return;
			}
			lock (q_main)
				q_main.Enqueue(_a);
		}

		public static void Callback(this Action _a)
		{
			if (_a != null) Run(_a);
		}

		public static void Callback<T1>(this Action<T1> _a, T1 _1)
		{
			if (_a != null) Run(() => _a(_1));
		}

		public static void Callback<T1, T2>(this Action<T1, T2> _a, T1 _1, T2 _2)
		{
			if (_a != null) Run(() => _a(_1, _2));
		}

		public static void Callback<T1, T2, T3>(this Action<T1, T2, T3> _a, T1 _1, T2 _2, T3 _3)
		{
			if (_a != null) Run(() => _a(_1, _2, _3));
		}

		public static void Callback<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> _a, T1 _1, T2 _2, T3 _3, T4 _4)
		{
			if (_a != null) Run(() => _a(_1, _2, _3, _4));
		}

		/// <summary>An NGUI event list (onChange, onSubmit) that runs _a.</summary>
		public static List<EventDelegate> GetCallback(Action _a)
		{
			return new List<EventDelegate> { new EventDelegate(() => { if (_a != null) _a(); }) };
		}
		#endregion

		#region tweens and scroll views
		public static void ResetAndPlay(UITweener _t, bool _forward = true)
		{
			_t.tweenFactor = _forward ? 0f : 1f;
			_t.Sample(_t.tweenFactor, false);
			_t.enabled = false;
			_t.Play(_forward);
		}

		/// <summary>Stops the tweener at _factor.</summary>
		public static void ResetTween(UITweener _t, float _factor)
		{
			_t.enabled = false;
			_t.tweenFactor = _factor;
			_t.Sample(_factor, false);
		}

		public static void ResetScroll(UIPanel _panel)
		{
			UIScrollView sv = _panel.GetComponent<UIScrollView>();
			if (sv != null) sv.ResetPosition();
		}

		public static IEnumerator ResetScrollNextFrame(UIPanel _panel)
		{
			yield return null;
			ResetScroll(_panel);
		}

		/// <summary>Scrolls so that item _index of the grid sits in the middle of the panel.</summary>
		public static void CenterGridItemWithPanel(UIGrid _grid, int _index, UIScrollView _scroll, bool _immediate)
		{
			List<Transform> l = _grid.GetChildList();
			if (_index < 0 || _index >= l.Count)
				return;
			UIPanel p = _scroll.panel;
			Vector4 clip = p.finalClipRegion;
			CenterWithinPanel(l[_index].position, p.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)), _scroll, _immediate);
		}

		/// <summary>Scrolls the panel so that the world point _pos moves onto the world point _target.</summary>
		public static void CenterWithinPanel(Vector3 _pos, Vector3 _target, UIScrollView _scroll, bool _immediate)
		{
			Transform pt = _scroll.panel.transform;
			Vector3 offset = pt.InverseTransformPoint(_pos) - pt.InverseTransformPoint(_target);
			if (_scroll.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			if (_scroll.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			offset.z = 0f;
			if (_immediate)
				_scroll.MoveRelative(-offset);
			else
				SpringPanel.Begin(_scroll.panel.gameObject, pt.localPosition - offset, 8f);
		}

		/// <summary>Keeps the sprite's height and sets its width from the atlas sprite's aspect.</summary>
		public static void SetSpriteWidthByAspect(this UISprite _spr)
		{
			UISpriteData d = _spr.GetAtlasSprite();
			if (d != null && d.height > 0)
				_spr.width = Mathf.RoundToInt(_spr.height * (float)d.width / d.height);
		}

		/// <summary>Keeps the sprite's width and sets its height from the sprite's aspect.</summary>
		public static void SetSprite2DHeightByAspect(this UI2DSprite _spr)
		{
			if (_spr.sprite2D != null && _spr.sprite2D.rect.width > 0f)
				_spr.height = Mathf.RoundToInt(_spr.width * _spr.sprite2D.rect.height / _spr.sprite2D.rect.width);
		}
		#endregion

		#region numbers, time and text
		public static int RoundToInt(float _f)
		{
			return Mathf.RoundToInt(_f);
		}

		/// <summary>Screen pixels to centimetres (160 dpi when the screen does not tell).</summary>
		public static float Pixel2CM(float _px)
		{
			float dpi = Screen.dpi > 0f ? Screen.dpi : 160f;
			return _px / dpi * 2.54f;
		}

		public static string TimeSpanToMinString(TimeSpan _t)
		{
			return string.Format("{0:00}:{1:00}", (int)_t.TotalMinutes, _t.Seconds);
		}

		/// <summary>"h:mm:ss", or "mm:ss" under an hour.</summary>
		public static string SecondsToString(float _s)
		{
			TimeSpan t = TimeSpan.FromSeconds(Mathf.CeilToInt(_s));
			if (t.TotalHours >= 1)
				return string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
			return TimeSpanToMinString(t);
		}

		static readonly DateTime dt_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static double DateTimeToUnixTimestamp(DateTime _d)
		{
			return (_d.ToUniversalTime() - dt_epoch).TotalSeconds;
		}

		public static DateTime UnixTimeStampToDateTime_Local(double _t)
		{
			return dt_epoch.AddSeconds(_t).ToLocalTime();
		}

		static readonly Dictionary<string, string[]> d_langs = new Dictionary<string, string[]>
		{
			{ "english", new[] { "English", "" } },
			{ "t.chinese", new[] { "繁體中文", "_tw" } },
			{ "s.chinese", new[] { "简体中文", "_cn" } },
			{ "indonesian", new[] { "Bahasa Indonesia", "_id" } },
			{ "japanese", new[] { "日本語", "_jp" } },
			{ "korean", new[] { "한국어", "_kr" } },
			{ "brazilian portuguese", new[] { "Português (Brasil)", "_br" } },
			{ "russian", new[] { "Русский", "_ru" } },
			{ "thai", new[] { "ภาษาไทย", "_th" } },
		};

		/// <summary>The language's name as its speakers write it.</summary>
		public static string LangToLabel(string _lang)
		{
			string[] s;
			return _lang != null && d_langs.TryGetValue(_lang.ToLower(), out s) ? s[0] : _lang;
		}

		/// <summary>The suffix of the language's own resources ("" for English and unknown languages).</summary>
		public static string LangToSuffix(string _lang)
		{
			string[] s;
			return _lang != null && d_langs.TryGetValue(_lang.ToLower(), out s) ? s[1] : "";
		}

		/// <summary>A player name: not blank, at most _maxLength characters, no control characters.</summary>
		public static bool NameValidation(string _s, int _maxLength)
		{
			if (string.IsNullOrEmpty(_s) || _s.Trim().Length == 0 || _s.Length > _maxLength)
				return false;
			foreach (char c in _s)
				if (char.IsControl(c)) return false;
			return true;
		}

		/// <summary>Logs a long text in pieces short enough for the device log.</summary>
		public static void LongLog(string _s)
		{
			const int n = 1000;
			for (int i = 0; i < _s.Length; i += n)
				Debug.Log(_s.Substring(i, Math.Min(n, _s.Length - i)));
		}

		public static Dictionary<string, T> ListToDictionary<T>(List<T> _l, Func<T, string> _key)
		{
			Dictionary<string, T> d = new Dictionary<string, T>();
			foreach (T t in _l)
				d[_key(t)] = t;
			return d;
		}
		#endregion

		#region random picks
		/// <summary>Picks an item with chance proportional to its weight.</summary>
		public static T PickFromList<T>(List<float> _weights, List<T> _items)
		{
			float sum = 0f;
			for (int i = 0; i < _items.Count; i++) sum += _weights[i];
			float r = UnityEngine.Random.Range(0f, sum);
			for (int i = 0; i < _items.Count; i++)
			{
				r -= _weights[i];
				if (r < 0f) return _items[i];
			}
			return _items[_items.Count - 1];
		}

		/// <summary>Adds _n different random items of _src (all if fewer) to _out.</summary>
		public static void PickFromList<T>(List<T> _src, int _n, ref List<T> _out)
		{
			List<T> l = new List<T>(_src);
			for (int i = 0; i < _n && l.Count > 0; i++)
			{
				int k = UnityEngine.Random.Range(0, l.Count);
				_out.Add(l[k]);
				l.RemoveAt(k);
			}
		}

		// The _pos-th number (0..1) of the sequence that _seed starts; the same pair always gives the same number.
		static float SeededValue(int _seed, int _pos)
		{
			return (float)new System.Random(unchecked(_seed * 100003 + _pos)).NextDouble();
		}

		static int SeededIndex(int _seed, int _pos, List<int> _weights)
		{
			int sum = 0;
			for (int i = 0; i < _weights.Count; i++) sum += _weights[i];
			float r = SeededValue(_seed, _pos) * sum;
			for (int i = 0; i < _weights.Count; i++)
			{
				r -= _weights[i];
				if (r < 0f) return i;
			}
			return _weights.Count - 1;
		}

		/// <summary>A weighted pick that the stored seed and position decide; moves the position on.</summary>
		public static T PickFromListFromSeed<T>(ref int _seed, ref int _pos, List<int> _weights, List<T> _items)
		{
			T t = _items[SeededIndex(_seed, _pos, _weights)];
			_pos++;
			return t;
		}

		/// <summary>Skips one seeded pick.</summary>
		public static void AdvanceRandom(ref int _seed, ref int _pos, List<int> _weights)
		{
			_pos++;
		}

		/// <summary>Logs the items with their weights and the one the next seeded pick gives.</summary>
		public static void LogListFromSeed<T>(int _seed, int _pos, List<int> _weights, List<T> _items)
		{
			int k = SeededIndex(_seed, _pos, _weights);
			for (int i = 0; i < _items.Count; i++)
				Debug.Log((i == k ? "> " : "  ") + _items[i] + " (" + _weights[i] + ")");
		}
		#endregion

		#region lists
		public static void AddIfNotContained<T>(this List<T> _l, T _t)
		{
			if (!_l.Contains(_t)) _l.Add(_t);
		}

		/// <summary>A shuffled copy of the list.</summary>
		public static List<T> Shuffle<T>(this List<T> _l)
		{
			List<T> l = new List<T>(_l);
			GenericUtils.Shuffle(l);
			return l;
		}
		#endregion
	}
}
