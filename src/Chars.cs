/*
 * Character IDs are the letter c followed by a number from 1 to 8. The ids and names arrays are
 * parallel and ordered c1 to c8, so names[i] belongs to ids[i]. ToIndex and ToID convert between
 * an ID and its number.
 */
using System;

[Serializable]
public class Chars
{
    public string ID;
    public int lvl = 1;
    public static string joker = "c4";
    public static string flash = "c2";
    public static string wolverine = "c1";
    public static string catwoman = "c3";
    public static string gagarin = "c5";
    public static string dmitri = "c6";
    public static string catherine = "c7";
    public static string peter = "c8";
    public static string[] ids = new string[] { wolverine, flash, catwoman, joker, gagarin, dmitri, catherine, peter };
    public static string[] names = new string[] { "Wolverine", "Flash", "Catwoman", "Joker", "Gagarin", "Dmitri", "Catherine", "Peter" };

    /// <summary>
    /// Drops the first character and parses the rest, so "c4" gives 4. This is the ID's number, not
    /// its position in ids (3). Null, empty or non-numeric suffixes throw.
    /// </summary>
    public static int ToIndex(string _ID)
    {
        return Int32.Parse(_ID.Substring(1));

    }
    /// <summary>
    /// The inverse of ToIndex, so ToID(4) gives "c4". No range check is made.
    /// </summary>
    public static string ToID(int _index)
    {
        return "c" + _index.ToString();

    }
}
