using System;

/// <summary>
/// Publisher level-clear rewards: a level is cleared by each new highest building (building 3 is
/// level 1) and by each score mark the high score passes. UIController shows the popups; the reward
/// can be multiplied by rate through an ad.
/// </summary>
public static class CMGameAchievementController
{
    /// <summary>(level, building level, reward gems, ad rate)</summary>
    public static Action<int, int, int, int> OnNewBuilding;
    /// <summary>(level, score mark, reward gems, ad rate)</summary>
    public static Action<int, int, int, int> OnNewScore;

    static readonly int[] a_scores = { 1000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000 };
    const int i_rewardPerLevel = 10;

    static int i_lastScore;

    static CMGameAchievementController()
    {
        i_lastScore = PlayerData.Instance.I_hScore;
        PlayerData.OnNewHighestLevel += _onNewHighestLevel;
        PlayerData.OnNewHighestScore += _onNewHighestScore;
    }

    static int rate(int _level)
    {
        return _level % 3 == 0 ? 3 : 2;
    }

    static void _onNewHighestLevel()
    {
        int building = PlayerData.Instance.GetCurrentHighestLevel(ThemeController.Instance.s_theme);
        int level = building - 2;
        if (OnNewBuilding != null)
            OnNewBuilding(level, building, level * i_rewardPerLevel, rate(level));
    }

    static void _onNewHighestScore()
    {
        int score = PlayerData.Instance.I_hScore;
        int level = 0;
        for (int i = 0; i < a_scores.Length; i++)
        {
            if (i_lastScore < a_scores[i] && score >= a_scores[i])
                level = i + 1;
        }
        i_lastScore = score;
        if (level > 0 && OnNewScore != null)
            OnNewScore(level, a_scores[level - 1], level * i_rewardPerLevel, rate(level));
    }
}
