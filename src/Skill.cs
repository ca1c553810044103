/*
 * Skill ID strings with a two-way mapping to numbers 1 to 8. The mapping lets PUNMessage_SKILL
 * send a skill as one byte. Index 0 and the empty string stand for any unrecognized value.
 */
using System;

[Serializable]
public class Skill
{
	public string ID;
	public int lvl = 1;
    public static string joker = "jkr";
	public static string flash = "flh";
	public static string flash_self = "flhs";
	public static string wolverine = "wvr";
	public static string catwoman = "cwm";
	public static string peter = "ptr";
	public static string dimitri = "dim";
	public static string gagarin = "ggr";

    /// <summary>
    /// Compares by string value, so "flhs" gives 3 and ToID(3) returns "flhs". An ID not in the
    /// list, including null, returns 0.
    /// </summary>
    public static int ToIndex(string _ID)
    {
        if (_ID == joker) return 1;
        if (_ID == flash) return 2;
        if (_ID == flash_self) return 3;
        if (_ID == wolverine) return 4;
        if (_ID == catwoman) return 5;
        if (_ID == peter) return 6;
        if (_ID == dimitri) return 7;
        if (_ID == gagarin) return 8;
        return 0;

    }
    public static string ToID(int _index)
    {
        if (_index == 1) return joker;
        if (_index == 2) return flash;
        if (_index == 3) return flash_self;
        if (_index == 4) return wolverine;
        if (_index == 5) return catwoman;
        if (_index == 6) return peter;
        if (_index == 7) return dimitri;
        if (_index == 8) return gagarin;
        return string.Empty;

    }
}
