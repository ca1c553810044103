/*
 * Shows a discounted coin-pack offer. Init fills in the amount, the sale and original localized
 * prices and the discount percent, then binds buy and close. LateUpdate maps Back to
 * UIController.Back and Enter to the buy action, and runs UpdateKeyboard so the buy button can
 * take keyboard focus.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixnonia;

public class UFOIAPComponent : GenericMenuViewComponent 
{
	public UILabel lbl_coins;
	public UILabel lbl_price;
	public UILabel lbl_originalPrice;
	public UILabel lbl_discount;
	public GenericMenuViewBtn btn_close;
	public GenericMenuViewBtn btn_buy;
	public System.Action _a_back;
	public System.Action _a_confirm;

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
		// The buy button is the only focus target; close is reachable by pointer or Back.
		l_btns.Add(btn_buy);
		l_mats.Add(KeyboardMatrix.Horizontal());
		for(int i = 0; i < l_btns.Count; i++)
		{
			l_sprs.Add(new List<UISprite>(l_btns[i].GetComponentsInChildren<UISprite>(true)));
		}
	}

	public void UpdateKeyboard()
	{
		for(int i = 0; i < l_sprs.Count; i++)
		{
			for(int j = 0; j < l_sprs[i].Count; j++)
			{
				l_sprs[i][j].gammaCorrection = i == i_current ? 1.1f : 1f;
			}
		}

		i_current = KeyboardMatrix.Validate(i_current, l_btns, l_mats);

		if(i_current == -1)
		{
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
				if(UIController.Instance.LateUpdate_EnterBtn(UIView.UFO_IAP))
				{
					l_btns[i_current].a_callback();
				}
			}
		}
	}

	public void Init(InAppPurchaseInfo _info, UnityEngine.Purchasing.Product _product, UnityEngine.Purchasing.Product _orgProduct, float _discount, System.Action _a_buy)
	{
		lbl_coins.text = _info.amount.ToString();
		lbl_price.text = _product.metadata.localizedPriceString;
		lbl_originalPrice.text = _orgProduct.metadata.localizedPriceString;
		// The discount is a fraction turned into a whole percent, e.g. 0.35 gives 35, which is
		// inserted into the localized "buy_to_save" text.
		int percent = Utils.RoundToInt(_discount * 100f);
		lbl_discount.text = string.Format(Localization.Get("buy_to_save"), percent);

		btn_buy.SetCallback(_a_buy);
		btn_close.SetCallback(UIController.Instance.Back);

		// Close and Back share UIController.Back, bound to the controller instance that exists at
		// Init time.
		_a_back = UIController.Instance.Back;
		_a_confirm = _a_buy;

		InitKeyboard();
	}

	public void LateUpdate()
	{
		if(!isShowing)
		{
			return;
		}

		if(UIController.Instance.LateUpdate_BackBtn(UIView.UFO_IAP))
		{
			_a_back();
		}

		// Enter with no focus buys here. Once the buy button has focus, Enter goes through its
		// callback in UpdateKeyboard, which is the same buy action.
		if(i_current == -1)
		{
			if(UIController.Instance.LateUpdate_EnterBtn(UIView.UFO_IAP))
			{
				_a_confirm();
			}
		}

		UpdateKeyboard();
	}

	[ContextMenu("Debug")]
    void d_debug()
    {

    }
}
