using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Ixnonia;

/// <summary>
/// UI component for Wheel spin.
/// </summary>
public class WheelComponent : GenericMenuViewComponent 
{
	public System.Action OnDone;
	
	/// <summary>
	/// Wheel controller.
	/// </summary>
	public WheelController wheel;

	/// <summary>
	/// The button.
	/// </summary>
	public GenericMenuViewBtn btn;

	/// <summary>
	/// The button ad.
	/// </summary>
	public GenericMenuViewBtn btn_AD;

	/// <summary>
	/// The button ad close.
	/// </summary>
	public GenericMenuViewBtn btn_AD_close;

	[Space(20)]
	/// <summary>
	/// The go ask panel gameobject.
	/// </summary>
	public GameObject go_ask;

	/// <summary>
	/// The animate ask.
	/// </summary>
	public UITweenerAnimation anim_ask;

	/// <summary>
	/// The button yes.
	/// </summary>
	public GenericMenuViewBtn btn_yes;

	/// <summary>
	/// The button no.
	/// </summary>
	public GenericMenuViewBtn btn_no;


	[Space(20)]
	/// <summary>
	/// The go panel without AD.
	/// </summary>
	public GameObject go_noAD;

	/// <summary>
	/// The Panel with AD.
	/// </summary>
	public GameObject go_AD;

	/// <summary>
	/// The AD Close panel.
	/// </summary>
	public GameObject go_AD_close;

	//Remaining AD time
	/// <summary>
	/// The timer slider.
	/// </summary>
	public UISlider sld_AD;


	public UILabel lbl_msg;

	public UILabel lbl_title;

	//callbacks
	System.Action a_done;

	System.Action a_ad;

	System.Action a_adClose;

	/// <summary>
	/// The f total timer.
	/// </summary>
	public float f_totaltimer = 5;

	/// <summary>
	/// The f_timer before ending the sequence.
	/// </summary>
	float f_timer;

	bool b_timer;

	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();

	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();

	List<List<UISprite>> l_sprs = new List<List<UISprite>>();

	System.Action a_confirm;

	System.Action a_cancel;

	int i_current;

	#region Method

	/// <summary>
	/// Buttons and matrices are paired by index; their order here sets the keyboard navigation,
	/// with higher priority numbers favoured.
	/// </summary>
	public void InitKeyboard()
	{
		// -1 means no button is keyboard-focused; Enter then runs a_confirm directly.
		i_current = -1;
		l_btns.Clear();
		l_mats.Clear();
		l_sprs.Clear();
		l_btns.Add(btn_AD_close);
		l_btns.Add(btn_AD);
		l_btns.Add(btn);
		l_btns.Add(btn_no);
		l_btns.Add(btn_yes);
		l_mats.Add(KeyboardMatrix.Horizontal());
		l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
		l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(1));
		l_mats.Add(KeyboardMatrix.Horizontal());
		l_mats.Add(KeyboardMatrix.Horizontal().SetPriority(2));
		for(int i = 0; i < l_btns.Count; i++)
		{
			l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
		}
	}

	/// <summary>
	/// Init the specified _powers, _chance, _index, _done and _wait.
	/// </summary>
	/// <param name="_powers">Powers.</param>
	/// <param name="_chance">Chance.</param>
	/// <param name="_index">Index.</param>
	/// <param name="_done">Done.</param>
	/// <param name="_wait">Wait.</param>
	public void Init(List<UFOReward> _powers, List<float> _chance, int _index, System.Action _done, float _wait = 1.0f)
	{
		wheel.Init(_powers, _chance, _index);
		wheel.f_pendingFinishInterval = _wait;
		// Each Init variant subscribes Finish; Finish unsubscribes, so the wheel holds one
		// subscription per run as long as every run ends.
		wheel.OnFinish += Finish;

		go_ask.SetActive(false);
		btn_AD.transform.parent.gameObject.SetActive(false);
		btn.transform.parent.gameObject.SetActive(true);
		btn.SetCallback(StartWheel);

		a_done = _done;

		// In the free variant both Enter and Back start the wheel.
		a_confirm = a_cancel = StartWheel;

		go_noAD.SetActive(true);
		go_AD.SetActive(false);

		// Rewinds the dialog close animation so a reused component starts with the dialog open.
		anim.Reset("closeDialog");

		lbl_msg.text = Localization.Get("gift_freeSpin");
		lbl_title.text = Localization.Get("headStart");

		InitKeyboard();
	}

	public void InitAD(List<UFOReward> _powers, List<float> _chance, int _index, System.Action _done, System.Action _ad, System.Action _ad_close, float _wait = 1.0f)
	{
		wheel.Init(_powers, _chance, _index);
		wheel.f_pendingFinishInterval = _wait;
		wheel.OnFinish += Finish;

		go_ask.SetActive(false);
		btn.transform.parent.gameObject.SetActive(false);
		btn_AD.transform.parent.gameObject.SetActive(true);
		btn_AD.SetCallback(_ad);
		btn_AD_close.SetCallback(_ad_close);
		
		a_done = _done;

		go_AD.SetActive(true);
		go_noAD.SetActive(false);
		go_AD_close.SetActive(true);

		sld_AD.value = 1.0f;

		anim.Reset("closeDialog");

		a_ad = _ad;

		a_adClose = _ad_close;

		lbl_msg.text = Localization.Get("gift_watchAdsToSpin");
		lbl_title.text = Localization.Get("headStart");

		// The countdown starts full but stays paused until b_timer is set true elsewhere;
		// StopTimer only pauses it.
		f_timer = f_totaltimer;

		sld_AD.gameObject.SetActive(false);
		b_timer = false;

		// Enter watches the ad and Back closes it.
		a_confirm = _ad;

		a_cancel = _ad_close;

		InitKeyboard();
	}

	/// <summary>
	/// Continuous choice. Or watch AD/Pay for a chance to continue.
	/// </summary>
	public void InitContinue(List<UFOReward> _powers, List<float> _chance, int _index, System.Action _done, System.Action _ad, System.Action _ad_close, float _wait = 1.0f, bool _free = false)
	{
		wheel.Init(_powers, _chance, _index);
		wheel.f_pendingFinishInterval = _wait;
		wheel.OnFinish += Finish;

		go_ask.SetActive(false);
		// With _free the continue is offered as a free spin, without an ad.
		if (_free)
		{
			btn.transform.parent.gameObject.SetActive(true);
			btn_AD.transform.parent.gameObject.SetActive(false);
			btn.SetCallback(StartWheel);

			go_AD.SetActive(false);
			go_noAD.SetActive(true);
		}
		else
		{
			btn.transform.parent.gameObject.SetActive(false);
			btn_AD.transform.parent.gameObject.SetActive(true);
			btn_AD.SetCallback(_ad);

			go_AD.SetActive(true);
			go_noAD.SetActive(false);
		}
		btn_AD_close.SetCallback(_ad_close);

		a_done = _done;

		go_AD_close.SetActive(true);

		sld_AD.value = 1.0f;

		anim.Reset("closeDialog");

		a_ad = _ad;

		a_adClose = _ad_close;

		lbl_msg.text = Localization.Get("game_over_ask_ads_for_continue");
		lbl_title.text = Localization.Get("noMoreMove");

		f_timer = f_totaltimer;

		sld_AD.gameObject.SetActive(false);
		b_timer = false;

		a_confirm = _free ? (System.Action)StartWheel : _ad;

		a_cancel = _ad_close;

		InitKeyboard();
	}

	/// <summary>
	/// Removes the callbacks.
	/// </summary>
	public void RemoveCallbacks()
	{
		btn.SetCallback(null);
		btn_AD.SetCallback(null);
	}

	/// <summary>
	/// Shows the ask panel with callbacks.
	/// </summary>
	/// <param name="_yes">Yes.</param>
	/// <param name="_no">No.</param>
	public void ShowAskPanel(System.Action _yes, System.Action _no)
	{
		go_ask.SetActive(true);
		btn.transform.parent.gameObject.SetActive(false);
		btn_AD.transform.parent.gameObject.SetActive(false);

		anim_ask.Play("start");

		btn_yes.SetCallback(_yes);
		btn_no.SetCallback(_no);
		a_confirm = _yes;
		a_cancel = _no;
	}

	/// <summary>
	/// Hides the ask panel.
	/// </summary>
	public void HideAskPanel()
	{
		anim_ask.Play("close");

		btn_yes.SetCallback(null);
		btn_no.SetCallback(null);
	}

	/// <summary>
	/// Callback when finishing the ending sequence.
	/// </summary>
	public void Finish()
	{
		wheel.OnFinish -= Finish;

		if (OnDone != null)
			OnDone();
		
		Utils.Callback(a_done);
	}

	/// <summary>
	/// Starts the wheel sequence.
	/// </summary>
	public void StartWheel()
	{
		btn.transform.parent.gameObject.SetActive(false);
		wheel.StartWheel();
		anim.Play("closeDialog", true);

		// Zeroing the timer stops the ad countdown in Update, so a_adClose is never fired after
		// the spin started.
		f_timer = 0;
	}

	/// <summary>
	/// Stops the time.
	/// </summary>
	public void StopTimer()
	{
		b_timer = false;
	}

	#endregion

	#region Updates

	public override void Update()
	{
		base.Update();
		// The countdown runs only while the ad panel is shown, the view is fully shown, clicks are
		// allowed and the timer is on.
		if (isShowing && hasFinishedShowing && f_timer > 0 && go_AD.activeInHierarchy && UIController.Instance.CanClick() && b_timer)
		{
			f_timer -= Time.deltaTime;
			// Slider shows the remaining fraction, e.g. 2.5 of 5 seconds gives 0.5.
			sld_AD.value = f_timer / f_totaltimer;
			// When time runs out the ad-close callback is called.
			if (f_timer <= 0)
			{				
				//No AD. Nothing.
				Utils.Callback(a_adClose);
			}
		}
	}

	public void LateUpdate()
	{
		if (!isShowing) return;

		if (UIController.Instance.LateUpdate_BackBtn(UIView.Wheel))
		{
			Utils.Callback(a_cancel);
		}

		if (i_current == -1 && UIController.Instance.LateUpdate_EnterBtn(UIView.Wheel))
		{
			Utils.Callback(a_confirm);
		}

		//effect
		for(int i = 0; i < l_sprs.Count; i++)
		{
			for(int j = 0; j < l_sprs[i].Count; j++)
			{
				// The focused button's sprites are brightened slightly; all others return to
				// normal.
				l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1.0f;
			}
		}

		// Recomputed after the effect pass, so the highlight follows focus one frame late.
		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);
		if (i_current == -1)
		{
			// The first arrow key press only picks a starting button; later presses move between
			// buttons.
			if (Input.GetKeyDown(KeyCode.RightArrow) ||
				Input.GetKeyDown(KeyCode.LeftArrow) ||
				Input.GetKeyDown(KeyCode.UpArrow) ||
				Input.GetKeyDown(KeyCode.DownArrow))
				i_current = KeyboardMatrix.Any(l_btns, l_mats);
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))
				i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.DownArrow))
				i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.LeftArrow))
				i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
			if (Input.GetKeyDown(KeyCode.RightArrow))
				i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
			if (i_current >= 0 && UIController.Instance.LateUpdate_EnterBtn(UIView.Wheel))
			{
				l_btns[i_current].a_callback();
			}
		}
	}

	[ContextMenu("Debug")]
	void d_debug()
	{

	}

	#endregion
}
