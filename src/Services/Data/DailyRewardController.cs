using UnityEngine;

/// <summary>
/// The daily gem reward, on the same component and day (from i_rewardHour to i_rewardHour) as the
/// daily free UFOs of DailyUfoController: the reward is due once the clock passes
/// PlayerData.d_dailyReward, which claiming moves to GetNextDailyRewardTime().
/// One DailyRewardController serves as both controllers; made on first use (surviving scene
/// loads) unless a scene holds one.
/// </summary>
public class DailyRewardController : DailyUfoController
{
    public static new DailyRewardController Instance
    {
        get
        {
            if (DailyUfoController.Instance == null)
            {
                GameObject go = new GameObject("DailyRewardController");
                DontDestroyOnLoad(go);
                go.AddComponent<DailyRewardController>();
            }
            return (DailyRewardController)DailyUfoController.Instance;
        }
    }

    public bool b_cachedDailyReward
    {
        get { return TimeController.Instance.b_isAvailable && TimeController.Instance.d_currentTime > PlayerData.Instance.d_dailyReward; }
    }

    /// <summary>
    /// b_cachedDailyReward reads PlayerData.d_dailyReward live, so there is nothing to reload.
    /// </summary>
    public void RefreshDailyReward()
    {
    }
}
