/// <summary>
/// Sets NGUI's language (which NGUI itself keeps in PlayerPrefs) and keeps the choice in the
/// profile as PlayerData.s_lang.
/// </summary>
public class LocalizationController
{
    static LocalizationController _Instance;
    public static LocalizationController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new LocalizationController();
            }
            return _Instance;
        }
    }

    public void SetCurrentLanguage(string _lang, bool _save)
    {
        Localization.language = _lang;
        if (_save)
        {
            PlayerData.Instance.s_lang = _lang;
            PlayerData.SaveAndWrite();
        }
    }
}
