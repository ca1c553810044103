/// <summary>
/// GDPR checks of the publisher layer: the country is not GDPR-enforced and no ad consent was asked.
/// </summary>
public class CMPGDPRUtils
{
    static CMPGDPRUtils _Instance;
    public static CMPGDPRUtils Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new CMPGDPRUtils();
            }
            return _Instance;
        }
    }

    public bool checkIsGDPREnforcedCountry()
    {
        return false;
    }

    public bool checkIfGDPRAgreedAdStayInformed()
    {
        return false;
    }
}
