/*
 * Compact pass record with a time, tile index, level, sender, bID and indicator type. The
 * constructor sets every field, in order, from its matching argument.
 */
using System;

[Serializable]
public class PassStateSmall
{
	public float f_time;
	public int i_tile;
    public int i_lvl;
    public int i_from;
	public int i_bID;
	public IndicatorType type;
	public PassStateSmall( float _time, int _tile, int _lvl, int _from, int _bID, IndicatorType _type)
	{
        f_time = _time;
		i_tile = _tile;
		i_lvl = _lvl;
		i_from = _from;
		i_bID = _bID;
		type = _type;
	}

}
