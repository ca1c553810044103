/*
 * Price of an offer: a pricing type, IAP name and ID, coin and mp coin amounts, ad count and key,
 * a discount flag with its percent, and a sale ID.
 */
using System;

[Serializable]
public class PriceData
{
	public PriceType type;
	public string s_iap;
	public string s_iapID;

	public int i_coin;
	public int i_mpCoin;
	public int i_adCount;
	public string s_adKey;
	public bool b_discount;
	public float f_discount_off_percent;

	public string s_saleID;
}
