using System;
using UnityEngine;

/// <summary>
/// Base of a UI controller: drives its GenericMenuViewController with typed views and raises the
/// view events for every listener.
/// </summary>
public abstract class GenericMenuViewControllerEnum<TView, TBtn> : MonoBehaviour
	where TView : struct, Enum
	where TBtn : struct, Enum
{
	public GenericMenuViewController viewController;

	public static event Action<TView> OnAddedView;
	public static event Action<TView> OnUpdatedView;
	public static event Action<TView> OnBeginShowView;
	public static event Action<TView> OnFinishedShowView;
	public static event Action<TView> OnFinishedHideView;
	public static event Action OnFinishedTweening;

	/// <summary>The view on top of the stack, or none.</summary>
	public TView currentViewEnum
	{
		get { return ToView(viewController.currentView); }
	}

	static TView ToView(string _s)
	{
		return (TView)Enum.Parse(typeof(TView), string.IsNullOrEmpty(_s) ? "none" : _s);
	}

	protected virtual void Awake()
	{
		viewController.a_onAddedView = __v => { if (OnAddedView != null) OnAddedView(ToView(__v)); };
		viewController.a_onUpdatedView = __v => { if (OnUpdatedView != null) OnUpdatedView(ToView(__v)); };
		viewController.a_onBeginShowView = __v => { if (OnBeginShowView != null) OnBeginShowView(ToView(__v)); };
		viewController.a_onFinishedShowView = __v => { if (OnFinishedShowView != null) OnFinishedShowView(ToView(__v)); };
		viewController.a_onFinishedHideView = __v => { if (OnFinishedHideView != null) OnFinishedHideView(ToView(__v)); };
		viewController.a_onFinishedTweening = () => { if (OnFinishedTweening != null) OnFinishedTweening(); };
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Pushes a view. _replaceBelow: the view takes the place of the one under it on screen (see
	/// GenericMenuViewController.ShownComponents). _unique: earlier entries of the same view leave the stack.
	/// </summary>
	public void AddViewOnTop(TView _view, bool _replaceBelow = false, bool _unique = true)
	{
		viewController.AddViewOnTop(_view.ToString(), _replaceBelow, _unique);
	}

	public void RemoveViewOnTop()
	{
		viewController.RemoveViewOnTop();
	}

	public void RemoveAllViews(TView _view)
	{
		viewController.RemoveAllViews(_view.ToString());
	}

	public void RemoveAllViews()
	{
		viewController.RemoveAllViews();
	}

	public GenericMenuViewComponent GetViewComponent(string _type)
	{
		return viewController.l_allMenuViewComponents.Find(__c => __c != null && __c.menuViewComponentType == _type);
	}

	protected virtual void onClicked(TBtn _btn)
	{
	}

	public virtual bool CanClick()
	{
		return viewController.l_menuTweens.Count == 0;
	}
}
