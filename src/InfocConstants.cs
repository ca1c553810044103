/// <summary>
/// infoc表格的定义
/// 跟产品确认后，就不能修改
/// </summary>
public class InfocConstants
{
    public const string TABLE_HEAD = "worldcreator";

    /// <summary>
    /// Table names passed as the first argument of Report. Each InfocController report method uses
    /// exactly one of these.
    /// </summary>
    public const string ACTIVE = "worldcreator_infoc_active";

    public const string SERVICE_AVTIVE = "worldcreator_infoc_sactive";

    public const string ACHIEVEMENT_CARD_SHOW = "worldcreator_Level_card_show";
    public const string ACHIEVEMENT_CARD_CLICK = "worldcreator_Level_card_click";
}
