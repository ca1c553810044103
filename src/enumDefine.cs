/// <summary>
/// Logging enums and PlayerPrefs key names matching those used by DailyUfoController.
/// </summary>
public enum CMLogPerson
{
    MWZ
}
public enum CMLogType
{
    Error,
    Console
}
public static class ConstString
{
    public const string UFOTIMESTR = "UFOTIMESTR";
    public const string DAILYUFO = "DAILYUFO";
}
