/// <summary>
/// 言犀实时上报公用的key值
/// </summary>
public class InfocCommonKey
{
    //上报固定的数字
    public const string NUM_1 = "1";
    public const string NUM_2 = "2";
    public const string NUM_3 = "3";
    public const string NUM_4 = "4";
    public const string NUM_5 = "5";
    public const string NUM_6 = "6";
    public const string NUM_7 = "7";
    public const string NUM_8 = "8";
    public const string NUM_9 = "9";
    public const string NUM_0 = "0";
    
    /// <summary>
    /// 60 * 60 = 3600 seconds in an hour, next to 60 seconds in a minute.
    /// </summary>
    public const int SECONDS_PER_HOUR = 60 * 60;
    public const int SECONDS_PER_MIN = 60;


    /// <summary>
    /// Field names used in the key=value pairs that InfocController passes to Report, for example
    /// uptime=&lt;time&gt;.
    /// </summary>
    public const string KEY_UPTIME = "uptime";
    public const string KEY_NETWORK = "network";
    public const string KEY_ACTIVE = "active";
    public const string KEY_OP = "op";
    public const string KEY_CARDSHOW = "cardshow";
    /// <summary>
    /// Card clicks are reported under the name "click", and the gem multiplier is the value.
    /// </summary>
    public const string KEY_CARDCLICK = "click";
    public const string KEY_GEMS = "gems";

    //完成建筑 宝珠方式
    public const string _GEM_DOUBLE = "2";
    /// <summary>
    /// Gem multiplier values. _GEM_DOUBLE is the literal "2", which is the same string as NUM_2.
    /// </summary>
    public const string _GEM_TRIPLE = "3";
    //解锁建筑方式
    public const string _UNLOCK_BUILDING = NUM_1;
    /// <summary>
    /// Reuses the value of NUM_2, so it equals "2" and compares equal to _GEM_DOUBLE.
    /// </summary>
    public const string _ACHIEVE_SCORE = NUM_2;

}
