using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One entry of a controller's view stack.</summary>
[Serializable]
public class GenericMenuViewStack
{
	public string view;
	// See GenericMenuViewController.ShownComponents.
	public bool b_replaceBelow;
}

/// <summary>
/// Holds the view stack and the screen components, and in Update moves the screen to what the top
/// of the stack shows: components no longer shown are hidden, new ones are shown, one step after the
/// other or, after SetSimultaneousTweeningForNextUpdate, both at once.
/// </summary>
public class GenericMenuViewController : MonoBehaviour
{
	/// <summary>A view and the component types it shows (scene data).</summary>
	[Serializable]
	public class View
	{
		public string view;
		public List<string> l_components = new List<string>();
	}

	public List<View> l_views = new List<View>();
	public List<GenericMenuViewComponent> l_allMenuViewComponents = new List<GenericMenuViewComponent>();
	public List<GenericMenuViewStack> l_menuStack = new List<GenericMenuViewStack>();
	// Components whose show or hide tweens are running.
	public List<GenericMenuViewComponent> l_menuTweens = new List<GenericMenuViewComponent>();

	public bool IsTweening { get { return l_menuTweens.Count > 0 || b_transition; } }

	// Raised by the controller, turned into the typed static events by GenericMenuViewControllerEnum.
	internal Action<string> a_onAddedView, a_onUpdatedView, a_onBeginShowView, a_onFinishedShowView, a_onFinishedHideView;
	internal Action a_onFinishedTweening;

	bool b_dirty;
	bool b_transition;
	bool b_simultaneous;
	string s_shownView;
	List<Action> l_onCompletion = new List<Action>();

	void Start()
	{
		List<string> l = ShownComponents(l_menuStack.Count);
		for (int i = 0; i < l_allMenuViewComponents.Count; i++)
		{
			GenericMenuViewComponent c = l_allMenuViewComponents[i];
			if (c != null && !l.Contains(c.menuViewComponentType))
				c.HideAtOnce();
		}
		b_dirty = true;
	}

	void Update()
	{
		for (int i = l_menuTweens.Count - 1; i >= 0; i--)
		{
			GenericMenuViewComponent c = l_menuTweens[i];
			if (c == null)
				l_menuTweens.RemoveAt(i);
			else if (c.StepOver(Time.unscaledDeltaTime))
			{
				l_menuTweens.RemoveAt(i);
				c.EndStep();
			}
		}
		if (b_dirty && !b_transition)
			Transition();
	}

	public void SetMenuViewActive(GenericMenuViewComponent _comp)
	{
		if (!l_allMenuViewComponents.Contains(_comp))
			l_allMenuViewComponents.Add(_comp);
		b_dirty = true;
	}

	public void SetSimultaneousTweeningForNextUpdate()
	{
		b_simultaneous = true;
	}

	public void OnTweenCompletion(Action _a)
	{
		if (!b_dirty && !IsTweening)
			_a();
		else
			l_onCompletion.Add(_a);
	}

	public void UpdateStacks(List<GenericMenuViewStack> _stacks)
	{
		List<GenericMenuViewStack> l = new List<GenericMenuViewStack>(_stacks);
		l_menuStack.Clear();
		l_menuStack.AddRange(l);
		b_dirty = true;
	}

	internal void AddViewOnTop(string _view, bool _replaceBelow, bool _unique)
	{
		if (_unique)
			l_menuStack.RemoveAll(__x => __x.view == _view);
		l_menuStack.Add(new GenericMenuViewStack { view = _view, b_replaceBelow = _replaceBelow });
		b_dirty = true;
		if (a_onAddedView != null) a_onAddedView(_view);
	}

	internal void RemoveViewOnTop()
	{
		if (l_menuStack.Count == 0)
			return;
		l_menuStack.RemoveAt(l_menuStack.Count - 1);
		b_dirty = true;
	}

	internal void RemoveAllViews(string _view)
	{
		if (l_menuStack.RemoveAll(__x => __x.view == _view) > 0)
			b_dirty = true;
	}

	internal void RemoveAllViews()
	{
		l_menuStack.Clear();
		b_dirty = true;
	}

	internal string currentView
	{
		get { return l_menuStack.Count == 0 ? null : l_menuStack[l_menuStack.Count - 1].view; }
	}

	/// <summary>The component types the current view itself lists and this controller holds.</summary>
	public List<string> getExistingShowingComponentsOfCurrentView()
	{
		List<string> l = new List<string>();
		foreach (string s in ComponentsOf(currentView))
			if (l_allMenuViewComponents.Exists(__c => __c != null && __c.menuViewComponentType == s))
				l.Add(s);
		return l;
	}

	List<string> ComponentsOf(string _view)
	{
		View v = l_views.Find(__v => __v.view == _view);
		return v == null ? new List<string>() : v.l_components;
	}

	// What is on screen with the first _count stack entries. A view pushed over another shows its
	// components over everything already shown (a popup keeps the screen under it); pushed with
	// b_replaceBelow it takes the place of the view right under it (whose components are hidden
	// unless it lists them too) over what lies further down. Back re-shows the entry below.
	List<string> ShownComponents(int _count)
	{
		List<string> l = new List<string>();
		for (int i = 0; i < _count; i++)
		{
			if (l_menuStack[i].b_replaceBelow && i > 0)
				foreach (string s in ComponentsOf(l_menuStack[i - 1].view))
					l.Remove(s);
			foreach (string s in ComponentsOf(l_menuStack[i].view))
				if (!l.Contains(s)) l.Add(s);
		}
		return l;
	}

	void Transition()
	{
		b_dirty = false;
		b_transition = true;
		bool b_simu = b_simultaneous;
		b_simultaneous = false;

		string s_prev = s_shownView;
		string s_view = currentView;
		s_shownView = s_view;
		List<string> l_target = ShownComponents(l_menuStack.Count);
		List<GenericMenuViewComponent> l_hide = new List<GenericMenuViewComponent>();
		List<GenericMenuViewComponent> l_show = new List<GenericMenuViewComponent>();
		for (int i = 0; i < l_allMenuViewComponents.Count; i++)
		{
			GenericMenuViewComponent c = l_allMenuViewComponents[i];
			if (c == null) continue;
			bool b = l_target.Contains(c.menuViewComponentType);
			if (c.isShowing && !b) l_hide.Add(c);
			else if (!c.isShowing && b) l_show.Add(c);
		}

		if (a_onUpdatedView != null) a_onUpdatedView(s_view);

		int i_left = 2;
		Action a_part = delegate {
			if (--i_left == 0) Finish();
		};
		Action a_showPhase = delegate {
			if (a_onBeginShowView != null) a_onBeginShowView(s_view);
			Run(l_show, true, delegate {
				if (a_onFinishedShowView != null) a_onFinishedShowView(s_view);
				a_part();
			});
		};
		if (b_simu)
		{
			Run(l_hide, false, delegate {
				if (a_onFinishedHideView != null) a_onFinishedHideView(s_prev);
				a_part();
			});
			a_showPhase();
		}
		else
		{
			Run(l_hide, false, delegate {
				if (a_onFinishedHideView != null) a_onFinishedHideView(s_prev);
				a_part();
				a_showPhase();
			});
		}
	}

	// Shows or hides every component of _l; _done runs once all have ended.
	void Run(List<GenericMenuViewComponent> _l, bool _show, Action _done)
	{
		int i_left = _l.Count;
		if (i_left == 0)
		{
			_done();
			return;
		}
		Action a_one = delegate {
			if (--i_left == 0) _done();
		};
		for (int i = 0; i < _l.Count; i++)
		{
			GenericMenuViewComponent c = _l[i];
			if (_show ? c.Show(a_one) : c.Hide(a_one))
				l_menuTweens.Add(c);
		}
	}

	void Finish()
	{
		b_transition = false;
		if (a_onFinishedTweening != null) a_onFinishedTweening();
		List<Action> l = new List<Action>(l_onCompletion);
		l_onCompletion.Clear();
		for (int i = 0; i < l.Count; i++)
			l[i]();
	}
}
