/*
 * Match result for the local player. It holds the place, two string IDs, and the level, experience
 * and coin values before ("org") and after ("cur"). It also carries the listed IDs and the player
 * states.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ResultData
{
	public int i_selfPlace;

	public string s_cID;
	public string s_sID;

	public int i_orgLvl;
	public float f_orgExp;

	/// <summary>
	/// Player experience has only an org gain. Character experience and coins each have separate
	/// org, mul, fw and ad gain parts.
	/// </summary>
	public float f_exp_gain_org;
	public int i_orgCharLvl;
	public float f_orgCharExp;
	public float f_charExp_gain_org;
	public float f_charExp_gain_mul;
	public float f_charExp_gain_fw;
	public float f_charExp_gain_ad;

	public int i_orgCoin;

	public int i_coin_gain_org;
	public int i_coin_gain_mul;
	public int i_coin_gain_fw;
	public int i_coin_gain_ad;

	public int i_curLvl;
	public float f_curExp;

	public int i_curCharLvl;
	public float f_curCharExp;

	public int i_curCoin;

	public List<string> l_IDs = new List<string>();

	public List<PlayerState> l_players = new List<PlayerState>();

}
