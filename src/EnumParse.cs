/// <summary>
/// Enum.Parse is case-sensitive, throws on null, empty or unknown names, and accepts numeric
/// strings even when no member matches.
/// </summary>
public class EnumParse
{
    /// <summary> CP 留뚭린?€??</summary>
    public static CPType ParseCPType(string type)
    {
        return (CPType)System.Enum.Parse(typeof(CPType), type);
    }

    /// <summary> CP ?몄옣 醫낅쪟 </summary>
    public static CPBadgeType ParseCPBadgeType(string type)
    {
        return (CPBadgeType)System.Enum.Parse(typeof(CPBadgeType), type);
    }
    
    /// <summary> CP ?⑤갉?€??</summary>
    public static CPPanelType ParseCPPanelType(string type)
    {
        return (CPPanelType)System.Enum.Parse(typeof(CPPanelType), type);
    }



    /// <summary> 愿묎퀬 ?ㅽ듃?뚰겕 醫낅쪟 - CS </summary>
    public static AdNetworkType ParseAdNetworkType(string type)
    {
        return (AdNetworkType)System.Enum.Parse(typeof(AdNetworkType), type);
    }
}
