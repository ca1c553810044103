/// <summary>
/// Holds three static string keys, one each for US, RU and UK.
/// </summary>
public class Games
{
	public static string US = "countryCreatorUS";
	public static string RU = "countryCreatorRU";
	public static string UK = "countryCreatorUK";
    
}
