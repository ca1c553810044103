using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's tuning: themes, building levels and their gems, prices, rewards, UFO timing and
/// chances, ads, characters and multiplayer levels. The values are the fields' initial values.
/// </summary>
[Serializable]
public class GameSettings
{
    public static GameSettings Instance = new GameSettings();

    /// <summary>
    /// Themes that can be played; the theme screens show the others as "soon".
    /// </summary>
    public static List<string> themes = new List<string> { "US", "RU", "UK", "HK", "FR" };

    /// <summary>
    /// When the store recommends its offers: counts of head starts or paid items, or days.
    /// </summary>
    [Serializable]
    public class Config
    {
        public int i_rec_bundle1 = 5;
        public int i_rec_bundle2_day = 3;
        public int i_rec_bundle3_day = 7;
        public int i_rec_doubleGem = 3;
        public int i_rec_headstartBuilding = 3;
        public int i_rec_freeItemTwoTimes = 5;
        public int i_rec_freeItemFiveTimes = 10;
        public int i_rec_freeItemTwoTimesUpgrade = 10;
        /// <summary>
        /// Free UFO wheels a day (DailyUfoController refills them).
        /// </summary>
        public int i_ufo_free = 3;
    }
    public Config config = new Config();

    #region Board
    /// <summary>
    /// Highest building level; buildings at or above it merge with each other.
    /// </summary>
    public int i_levels = 16;
    /// <summary>
    /// Gems for a merge into each level, indexed by level (0 to i_levels); stones (below 0) give none.
    /// </summary>
    public List<int> l_coins = new List<int> { 0, 0, 0, 0, 5, 10, 15, 20, 30, 40, 50, 60, 80, 100, 120, 150, 200 };
    public int i_indicePerLogicalDepth = 10;
    /// <summary>
    /// Chance that a tile given to an idle survival player is level 2 instead of 1.
    /// </summary>
    public float f_genLvl2Chance = 0.1f;
    /// <summary>
    /// Colours of the four seats, seat 1 first.
    /// </summary>
    public List<Color> l_playerColors = new List<Color> {
        new Color(0.93f, 0.33f, 0.31f), new Color(0.27f, 0.55f, 0.93f), new Color(0.36f, 0.78f, 0.38f), new Color(0.98f, 0.78f, 0.25f) };

    public int GetCoins(int _lvl)
    {
        return l_coins[Mathf.Clamp(_lvl, 0, i_levels)];
    }
    #endregion

    #region Prices and rewards
    public int i_cost_theme = 20000;
    /// <summary>
    /// Gem prices of the powers.
    /// </summary>
    public int i_cost_rewind = 1000;
    public int i_cost_remove = 800;
    public int i_cost_remove2 = 1500;
    public int i_cost_upgrade = 2000;
    public int i_cost_swap = 1000;
    public int i_cost_remove_stone = 500;
    /// <summary>
    /// Gems for a rewarded ad.
    /// </summary>
    public int i_adsReward = 500;
    public int i_dailyReward = 500;
    /// <summary>
    /// Minutes of double gems from the head start.
    /// </summary>
    public int i_headstart_dc_min = 30;
    #endregion

    #region UFO
    /// <summary>
    /// Seconds to the first flyer of a player, then a random time in the range.
    /// </summary>
    public float f_ufoInterval_first = 30f;
    public Range_Float range_ufoInterval = new Range_Float { from = 60f, to = 120f };
    public float f_ufoIAPChance = 0.1f;
    public float f_ufoGemADChance = 0.3f;
    public int i_ufoGemReward_first = 1000;
    public int i_ufoGemReward_noAds = 50;
    public int[] i_ufoADsReward = { 1000, 1500, 2000 };
    /// <summary>
    /// The store offers a flyer may carry, with the regular product each is compared with.
    /// </summary>
    public List<string> l_ufoIAPID = new List<string> { "ufoPack1", "ufoPack2" };
    public List<string> l_ufoIAPID_original = new List<string> { "coinPack1", "coinPack2" };

    /// <summary>
    /// True while the player has free UFO wheels left today; _use spends one.
    /// </summary>
    public bool FreeUFO(bool _use = false)
    {
        int _left = PlayerPrefs.GetInt(ConstString.DAILYUFO);
        if (_use && _left > 0)
            PlayerPrefs.SetInt(ConstString.DAILYUFO, _left - 1);
        return _left > 0;
    }

    /// <summary>
    /// A new player's first continue is free.
    /// </summary>
    public bool FreeContinue()
    {
        return PlayerData.Instance.b_new_player_free && PlayerData.Instance.i_cont_used < 1;
    }
    #endregion

    #region Ads and rating
    public int i_adsAskRating = 5;
    public int i_gamesAskRating = 5;
    /// <summary>
    /// Seconds between interstitials.
    /// </summary>
    public float f_adsInterval = 180f;

    /// <summary>
    /// No interstitials after "remove_ads", nor in a new player's first day.
    /// </summary>
    public bool NoInterAds()
    {
        return PlayerData.Instance.b_remove_ads || TimeController.Instance.d_currentTime - PlayerData.Instance.d_creationTime < 24 * 3600;
    }
    #endregion

    #region Characters (multiplayer)
    public string s_mp_min_ver_Android = "1.0.0";
    public string s_mp_min_ver_iOS = "1.0.0";

    public int GetMaxCharEnergy()
    {
        return 3;
    }

    /// <summary>
    /// Seconds for one energy point to come back.
    /// </summary>
    public float GetCharEnergyRefreshTime()
    {
        return 20 * 60;
    }

    public int GetCharMaxLvl(string _cID)
    {
        return 10;
    }

    public float GetCharExpForLvlUp(string _cID, int _lvl)
    {
        return 1000f * _lvl;
    }

    /// <summary>
    /// Characters 1-4 come from the US game, 5-8 from the RU game.
    /// </summary>
    public string GetGameIDOfChar(string _cID)
    {
        return Chars.ToIndex(_cID) <= 4 ? Games.US : Games.RU;
    }

    public List<string> CharIDListByGameID(string _gameID)
    {
        return new List<string>(Array.FindAll(Chars.ids, __c => GetGameIDOfChar(__c) == _gameID));
    }

    /// <summary>
    /// The US characters can be played in every game; another game's characters only in it.
    /// </summary>
    public bool IsCharLockedByGameID(string _cID, string _gameID)
    {
        string _game = GetGameIDOfChar(_cID);
        return _game != Games.US && _game != _gameID;
    }

    /// <summary>
    /// Skins "s&lt;n&gt;_1" (the default) and "s&lt;n&gt;_2"; the first character has a third.
    /// </summary>
    public List<string> GetCharSkinList(string _cID)
    {
        List<string> _l = new List<string> { GameUtils.DefaultSkin(_cID), _cID.Replace('c', 's') + "_2" };
        if (_cID == Chars.wolverine)
            _l.Add("s1_3");
        return _l;
    }

    public int GetMaxMPLvl()
    {
        return 20;
    }

    public float GetMPExpForLvlUp(int _lvl)
    {
        return 50f * _lvl;
    }

    /// <summary>
    /// Extra coins per multiplayer level: +5% a level above the first.
    /// </summary>
    public float GetMPCoinMultiplier(int _lvl)
    {
        return 0.05f * (_lvl - 1);
    }

    public float GetMPCharExpMultiplier(int _lvl)
    {
        return 0.05f * (_lvl - 1);
    }

    /// <summary>
    /// Multiplayer experience for a place, 1 to 4.
    /// </summary>
    public float GetRewardExp(int _place)
    {
        return 5f * (5 - _place);
    }
    #endregion
}

/// <summary>
/// Holds the settings in use (GameSettingsController.Instance.settings).
/// </summary>
public class GameSettingsController
{
    public static GameSettingsController Instance = new GameSettingsController();

    public GameSettings settings = GameSettings.Instance;
}
