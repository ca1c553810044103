/*
 * Sale window with start and end times stored as doubles. It also holds an ID, a sale type, an IAP
 * key, a discount percent, and coin, mp coin and ad reward fields.
 */
using System;

[Serializable]
public class SaleData
{
	public double d_startTime;
	public double d_endTime;
	public string ID;
	public SaleType type;
	public string s_IAP;
	public float f_discount_off_percent;
	public int i_coin;
	public int i_mpCoin;
	public int i_adCount;
	public string s_adKey;
}
