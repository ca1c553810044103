/*
 * Tracks two timed rewards, the daily UFO and the first win. Each stores its next-available Unix
 * timestamp in PlayerData, and the class caches it here as a local DateTime. Refresh methods
 * reload a cache and reset its ready flag to false. Check methods and Update set the flag to true
 * once TimeController's current time passes the cached time. When the daily UFO is ready two
 * seconds after Start, RefreshUfoStatus refills the free count kept in PlayerPrefs under
 * "DAILYUFO", moves the next time to the following reward hour, and saves PlayerData.
 */
using System;
using System.Collections;

using UnityEngine;


public class DailyUfoController : MonoBehaviour
{
    public System.Action<bool> callback;
    public System.Action<bool> OnDailyUfoCached;

    public double d_cachedDailyUfoTime = 0.0;
    public DateTime dt_cachedDailyUfo;
    public bool b_cachedDailyUfo;

    public double d_cachedFirstWin = 0.0;
    public DateTime dt_cachedFirstWin;
    public bool b_cachedFirstWin;

    /// <summary>
    /// Hour of day, local time, at which the daily UFO resets; GetNextDailyRewardTime uses it.
    /// </summary>
    public int i_rewardHour = 12;

    public static DailyUfoController Instance { get; private set; }

    /// <summary>
    /// Stores the callback and passes CheckAll to TimeController.Request; CheckDailyUfo then
    /// reports true or false to the stored callback.
    /// </summary>
    public void Check(System.Action<bool> _callback)
    {
        callback = _callback;
        TimeController.Instance.Request(CheckAll);
    }

    #region DailyUfo

    public void CheckDailyUfo()
    {
        RefreshDailyUfo();

        // The comparison is strict, so at exactly the cached time the reward is not ready yet.
        // RefreshDailyUfo has just fired OnDailyUfoCached(false), so listeners may get false and
        // then true within one call.
        if (TimeController.Instance.currentTime > dt_cachedDailyUfo)
        {
            b_cachedDailyUfo = true;

            if (OnDailyUfoCached != null)
            {
                OnDailyUfoCached(true);
            }

            if (callback != null)
            {
                callback(true);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>
    /// True when the stored count is zero or below; a missing key reads as 0 from
    /// PlayerPrefs.GetInt, so it counts as run off.
    /// </summary>
    public bool IsDailyUfoRunOff()
    {
        if (GetDailyUfoCount() > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public int GetDailyUfoCount()
    {
        return PlayerPrefs.GetInt("DAILYUFO");
    }

    /// <summary>
    /// Writes the given value as the new count; the caller computes it, and nothing is subtracted
    /// here.
    /// </summary>
    public void DecreaseTodayCount(int dailyUfoTimes)
    {
        PlayerPrefs.SetInt("DAILYUFO", dailyUfoTimes);
    }

    public double GetNextDailyRewardTime()
    {
        DateTime time = TimeController.Instance.currentTime;

        DateTime d_tmp = time.Date;

        // Example with i_rewardHour 12: at 09:30 the result is today 12:00; at 15:00 or at exactly
        // 12:00 the hour is at least 12, so it is tomorrow 12:00.
        if (time.Hour >= i_rewardHour)
        {
            d_tmp = d_tmp.AddDays(1);
        }

        d_tmp = d_tmp.AddHours(i_rewardHour);

        return Ixnonia.Utils.DateTimeToUnixTimestamp(d_tmp);
    }

    public void RefreshDailyUfo()
    {
        b_cachedDailyUfo = false;

        d_cachedDailyUfoTime = PlayerData.Instance.d_dailyUfoTime;
        dt_cachedDailyUfo = Ixnonia.Utils.UnixTimeStampToDateTime_Local(d_cachedDailyUfoTime);

        if (OnDailyUfoCached != null)
        {
            OnDailyUfoCached(false);
        }
    }

    #endregion

    #region FirstWin

    public void CheckFirstWin()
    {
        RefreshFirstWin();

        if (TimeController.Instance.currentTime > dt_cachedFirstWin)
        {
            b_cachedFirstWin = true;
        }
    }

    public double GetNextFirstWinTime()
    {
        // The first win comes back 8 hours after the current time, not at a fixed hour of day.
        return Ixnonia.Utils.DateTimeToUnixTimestamp(TimeController.Instance.currentTime.AddHours(8));
    }

    public void RefreshFirstWin()
    {
        b_cachedFirstWin = false;

        d_cachedFirstWin = PlayerData.Instance.d_firstWin;
        dt_cachedFirstWin = Ixnonia.Utils.UnixTimeStampToDateTime_Local(d_cachedFirstWin);
    }

    #endregion

    public void RefreshAll()
    {
        RefreshDailyUfo();
        RefreshFirstWin();
    }

    public void CheckAll()
    {
        CheckDailyUfo();
        CheckFirstWin();
    }

    public void addListeners()
    {
    }

    public void CleanUfoFreeCount()
    {
        PlayerPrefs.SetString("UFOTIMESTR", null);
    }

    public void FillUfoFreeCount()
    {
        PlayerPrefs.SetString("UFOTIMESTR", "UFOTIMESTR");
        // The refilled count comes from the game settings config value i_ufo_free.
        PlayerPrefs.SetInt("DAILYUFO", GameSettingsController.Instance.settings.config.i_ufo_free);
    }

    public void removeListeners()
    {
    }


    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        addListeners();
        RefreshAll();

        StartCoroutine(Catch());
    }

    IEnumerator Catch()
    {
        // RefreshAll in Start has just reset the flag, so after the 2 second wait it is true only
        // if Update found the time passed while TimeController was available.
        yield return new WaitForSeconds(2);
        if (b_cachedDailyUfo)
        {
            RefreshUfoStatus();
        }
    }

    public void RefreshUfoStatus()
    {
        CMLogHelper.Log("UfoDailyRefresh>>>>>>>>");
        PlayerPrefs.SetString("UFOTIMESTR", "UFOTIMESTR");
        FillUfoFreeCount();
        // The new timestamp must be written before RefreshDailyUfo, so the cache reloads it and
        // the flag stays false until the next reward hour.
        PlayerData.Instance.d_dailyUfoTime = GetNextDailyRewardTime();
        RefreshDailyUfo();
        PlayerData.SaveAndWrite();
    }



    private void OnDestroy()
    {
        removeListeners();
        Instance = null;
    }

    private void Update()
    {
        // Exact double comparison: any change to the PlayerData timestamp reloads the cache and
        // resets the flag.
        if (d_cachedDailyUfoTime != PlayerData.Instance.d_dailyUfoTime)
        {
            RefreshDailyUfo();
        }

        if (d_cachedFirstWin != PlayerData.Instance.d_firstWin)
        {
            CheckFirstWin();
        }

        // Flags are only raised here, never lowered; they go back to false only through the
        // Refresh methods.
        if (TimeController.Instance.b_isAvailable)
        {
            if (TimeController.Instance.currentTime > dt_cachedDailyUfo)
            {
                b_cachedDailyUfo = true;

                if (OnDailyUfoCached != null)
                {
                    OnDailyUfoCached(true);
                }
            }

            if (TimeController.Instance.currentTime > dt_cachedFirstWin)
            {
                b_cachedFirstWin = true;
            }
        }
    }
    #region debug
    [ContextMenu("Debug")]
    void d_debug()
    {
    }
    #endregion
}
