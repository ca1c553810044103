/*
 * Forwards app lifecycle events and analytics reports from a persistent scene singleton to a
 * reporter object, which here is always an InfocReporterAndroid. Each report method builds a flat
 * array of alternating field names and values. It passes that array, with a table name from
 * InfocConstants, to the reporter's Report, which turns it into one key=value string. The reporter
 * is created in Awake, or lazily by the Infoc property if that is reached first.
 */
using RENMEZA.InfoC;
using UnityEngine;

/// <summary>
/// 转发调用infoc的代码
/// </summary>
public class InfocController : MonoBehaviour
{
    private BaseInfocReporter infoc;
    private BaseInfocReporter Infoc
    {
        get
        {
            if (infoc == null)
            {
                infoc = new InfocReporterAndroid();
            }
            return infoc;
        }
    }
    private static InfocController instance;

    /// <summary>
    /// Returns an existing controller found in the scene, or creates a host GameObject.
    /// AddComponent runs Awake at once, which stores the new component and marks it to survive
    /// scene loads.
    /// </summary>
    public static InfocController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(InfocController)) as InfocController;
                if (instance == null)
                {
                    GameObject singletonObj = new GameObject(typeof(InfocController).Name);
                    instance = singletonObj.AddComponent<InfocController>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        if (infoc == null)
        {
            infoc = new InfocReporterAndroid();
        }

        // Only the first controller to wake becomes the instance. A later one still gets its own
        // reporter, but it is not the one Instance returns.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Infoc.OnApplicationPause(pauseStatus);
    }

    void OnApplicationQuit()
    {
        Infoc.OnApplicationQuit();
    }

    public string GetNetworkState()
    {
        return Infoc.getNetworkStatus();
    }
    public string GetDeviceID()
    {
        return Infoc.getDeviceId();
    }
    public string GetCurrentTime()
    {
        return Infoc.getCurrentTime(false);
    }

    public void ReportActive()
    {
        Infoc.Report(InfocConstants.ACTIVE, new[]
        {
            InfocCommonKey.KEY_UPTIME, this.GetCurrentTime(),
            InfocCommonKey.KEY_NETWORK, this.GetNetworkState(),
            InfocCommonKey.KEY_ACTIVE, string.Empty
        });
    }
    public void ReportServiceActive()
    {

        Infoc.Report(InfocConstants.SERVICE_AVTIVE, new[]
        {
            InfocCommonKey.KEY_UPTIME, this.GetCurrentTime(),
            InfocCommonKey.KEY_NETWORK, this.GetNetworkState(),
            InfocCommonKey.KEY_OP, string.Empty
        });
    }

    //cardType 成就卡：1，锁
    public void ReportCardShow(string cardType, string gemMult)
    {
        Infoc.Report(InfocConstants.ACHIEVEMENT_CARD_SHOW, new[]
        {
            InfocCommonKey.KEY_CARDSHOW, cardType,
            InfocCommonKey.KEY_GEMS, gemMult,
            InfocCommonKey.KEY_UPTIME, this.GetCurrentTime()
        });
    }
    //两倍还是三倍宝珠，gemMult 2或3
    public void ReportCardClick(string gemMult)
    {
        // For a gemMult of "2" this produces uptime=<current time>&click=2.
        Infoc.Report(InfocConstants.ACHIEVEMENT_CARD_CLICK, new[]
        {
            InfocCommonKey.KEY_UPTIME, this.GetCurrentTime(),
            InfocCommonKey.KEY_CARDCLICK, gemMult
        });
    }
}
