/*
 * Shows a reward popup with a title and coin count in one of two layouts: decline and watch-ad
 * buttons through the five-argument Init, or a single OK button through the four-argument one.
 * Each Init stores the back and confirm actions and calls InitKeyboard to rebuild the focus lists.
 * LateUpdate then handles Back and Enter for both the UFO_Gem and Daily_Reward views, keeps the ad
 * button in step with ad availability, counts down f_invalidateTimer and runs UpdateKeyboard for
 * arrow-key focus.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class UFOGemComponent : GenericMenuViewComponent 
{
	public UILabel lbl_title;
	public UILabel lbl_coins;
	public GenericMenuViewBtn btn_noAD;
	public GenericMenuViewBtn btn_AD;
	public TweenLabel twn_lbl;
	public GenericMenuViewBtn btn_ok;
	public UILabel lbl_ok;
	public GameObject go_single;
	public GameObject go_double;
	[Space(20)] public UISprite spr_ad;
	public Collider col_ad;
	/// <summary>
	/// Back always runs _a_back; Enter runs _a_confirm only while no button has keyboard focus.
	/// </summary>
	public System.Action _a_back;
	public System.Action _a_confirm;
	/// <summary>
	/// Set to zero by each Init, then counted down in LateUpdate and clamped so it never goes below
	/// zero.
	/// </summary>
	[Space(20)] public float f_invalidateTimer;

	/// <summary>
	/// Index into l_btns of the focused button, or -1 when none is focused. l_btns, l_mats and
	/// l_sprs are parallel lists that share this index.
	/// </summary>
	int i_current;
	List<GenericMenuViewBtn> l_btns = new List<GenericMenuViewBtn>();
	List<KeyboardMatrix> l_mats = new List<KeyboardMatrix>();
	List<List<UISprite>> l_sprs = new List<List<UISprite>>();

	public void InitKeyboard()
	{
		i_current = -1;
		l_btns.Clear();
		l_mats.Clear();
		l_sprs.Clear();
		// btn_AD and btn_ok are listed whatever the layout. btn_noAD is not in the list, so it
		// cannot get keyboard focus; Back runs the same action.
		l_btns.Add(btn_AD);
		l_btns.Add(btn_ok);
		l_mats.Add(KeyboardMatrix.Horizontal());
		l_mats.Add(KeyboardMatrix.Horizontal());
		for(int i = 0; i < l_btns.Count; i++)
		{
			// Sprites are gathered once, inactive children included, so the focus highlight can
			// reach every sprite of the button.
			l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
		}
	}

	public void UpdateKeyboard()
	{
		for(int i = 0; i < l_sprs.Count; i++)
		{
			for(int j = 0; j < l_sprs[i].Count; j++)
			{
				// The highlight is applied before this frame's arrow keys are read, so it shows
				// the focus from the previous frame: gamma 1.1 on the focused button, 1 on the
				// rest.
				l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1f;
			}
		}

		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);

		if(i_current == -1)
		{
			// With no focus, the first arrow press only picks a starting button through Any rather
			// than moving.
			if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
			{
				i_current = KeyboardMatrix.Any(l_btns, l_mats);
			}
		}
		else
		{
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				i_current = KeyboardMatrix.Up(i_current, l_btns, l_mats);
			}
			if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				i_current = KeyboardMatrix.Down(i_current, l_btns, l_mats);
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				i_current = KeyboardMatrix.Left(i_current, l_btns, l_mats);
			}
			if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				i_current = KeyboardMatrix.Right(i_current, l_btns, l_mats);
			}

			if(i_current >= 0)
			{
				// Enter is accepted for either view, because this component is used for both
				// UFO_Gem and Daily_Reward.
				if(UIController.Instance.LateUpdate_EnterBtn(UIView.UFO_Gem) || UIController.Instance.LateUpdate_EnterBtn(UIView.Daily_Reward))
				{
					l_btns[i_current].a_callback();
				}
			}
		}
	}

    public void Init(string _title, int _coins, System.Action _noAD, System.Action _AD, bool _activeAD)
    {
		f_invalidateTimer = 0;
        lbl_title.text = _title;
		lbl_coins.text = _coins.ToString();

        go_double.SetActive(true);
        go_single.SetActive(false);

        btn_noAD.SetCallback(_noAD);
        btn_AD.SetCallback(_AD);
		_a_back = _noAD;
		_a_confirm = _AD;

		// When _activeAD is false the ad button is hidden, and Enter with no focus does not call
		// _AD.
		btn_AD.gameObject.SetActive(_activeAD);
		EnableBtns(true);

		InitKeyboard();
    }

	public void Init(string _title, int _coins, string _ok, System.Action _a_ok)
    {
		f_invalidateTimer = 0;
		lbl_title.text = _title;
		lbl_coins.text = _coins.ToString();

		lbl_ok.text = _ok;
		btn_ok.SetCallback(_a_ok);

        go_single.SetActive(true);
        go_double.SetActive(false);

        // In the single layout, Back and Enter both run the OK action.
        _a_confirm = _a_back = _a_ok;

		InitKeyboard();
    }

	public void LateUpdate()
	{
		if(!isShowing)
		{
			return;
		}

		if(UIController.Instance.LateUpdate_BackBtn(UIView.UFO_Gem) || UIController.Instance.LateUpdate_BackBtn(UIView.Daily_Reward))
		{
			_a_back();
		}

		// Enter with no focus confirms in the single layout. In the double layout it confirms only
		// when the ad button is active, enabled and an incentivized ad can be shown.
		if(i_current == -1 && (!go_double.activeSelf || (btn_AD.gameObject.activeSelf && btn_AD.enabled && AdsController.Instance.CanShowIncentivizedAd())))
		{
			if(UIController.Instance.LateUpdate_EnterBtn(UIView.UFO_Gem) || UIController.Instance.LateUpdate_EnterBtn(UIView.Daily_Reward))
			{
				_a_confirm();
			}
		}

		// The ad button's sprite and collider follow ad availability every frame, so it turns on
		// when an ad becomes available without a new Init.
		spr_ad.spriteName = AdsController.Instance.CanShowIncentivizedAd() ? "btn_gen_3_2_enable" : "btn_gen_3_disable";
		col_ad.enabled = AdsController.Instance.CanShowIncentivizedAd();

		if(f_invalidateTimer > 0)
		{
			f_invalidateTimer -= Time.deltaTime;
			f_invalidateTimer = f_invalidateTimer < 0 ? 0 : f_invalidateTimer;
		}

		UpdateKeyboard();
	}

	public void TwnLabel(int _from, int _to)
	{
        twn_lbl.from = _from;
        twn_lbl.to = _to;
        // Sets the tween's start and end values, then restarts it from the beginning.
        Utils.ResetAndPlay(twn_lbl, true);
	}

	public void EnableBtns(bool _b)
	{
		// This toggles the button components. LateUpdate's Enter path also checks btn_AD.enabled,
		// so disabling blocks confirming by Enter as well.
		btn_noAD.enabled = _b;
        btn_AD.enabled = _b;
	}

	[ContextMenu("Debug")]
    void d_debug()
    {

    }
}
