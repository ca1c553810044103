/*
 * Holds one serializable discount entry: an ID, a price cut, a from/to pair of doubles and two
 * flags.
 */
using System;

//------------------#DISCOUNTS-------------------------

[System.Serializable]
public class ThemeDiscountInfo
{
	public string ID;
	public float f_priceOff_pc = 0;
	public double d_from = 0;
	public double d_to = 0;
	public bool b_isCoin = false;
	public bool b_forever = false;
}
