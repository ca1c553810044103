using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tuning kept apart for testing: the survival rules, frame rates, bloom, render downscale, the
/// debug sky and switches that force prompts. The values are the fields' initial values.
/// </summary>
[Serializable]
public class DebugSettings
{
    public static DebugSettings Instance = new DebugSettings();

    #region Survival
    /// <summary>
    /// Seconds between flips of the board's turning direction.
    /// </summary>
    public float f_surv_direction_duration = 30f;
    /// <summary>
    /// Stones start to fall this many seconds into a match, f_surv_drop_freq_per_min a minute,
    /// plus f_surv_drop_freq_inc_per_min more for every minute after that.
    /// </summary>
    public float f_surv_drop_start = 60f;
    public float f_surv_drop_freq_per_min = 4f;
    public float f_surv_drop_freq_inc_per_min = 2f;
    /// <summary>
    /// Seconds a passed stone, flask or bomb is on its way.
    /// </summary>
    public float f_surv_pass_duration = 1.2f;
    /// <summary>
    /// A player idle this many seconds gets i_surv_idle2building_count new tiles.
    /// </summary>
    public float f_surv_idle2building = 10f;
    public int i_surv_idle2building_count = 2;
    /// <summary>
    /// Swipes a bomb stays with a player before it is passed on.
    /// </summary>
    public int i_surv_bomb_pass_swipes = 5;
    /// <summary>
    /// Strength of a falling stone; stones stacked to i_surv_stone2dia_lvl become a diamond.
    /// </summary>
    public int i_surv_stone_init_lvl = 1;
    public int i_surv_stone2dia_lvl = 5;
    /// <summary>
    /// A merge into this level turns into a stone for an opponent; merges from the reduce level
    /// up lower the opponents' stones.
    /// </summary>
    public int i_surv_building2stone_lvl = 7;
    public int i_surv_building2stone_reduce_lvl = 5;
    #endregion

    #region Performance
    public int i_fps_active = 60;
    public int i_fps_inactive = 30;
    /// <summary>
    /// The game camera renders at 1/i_textureDownscale of the screen (1: straight to it); the
    /// screen resolution is divided by f_resDownscale.
    /// </summary>
    public int i_textureDownscale = 1;
    public float f_resDownscale = 1f;
    #endregion

    #region Bloom
    public float f_bloomThreshold = 0.6f;
    public float f_bloomIntensity = 0.5f;
    public float f_bloomSize = 2f;
    public int i_bloomIteration = 2;
    #endregion

    #region Debug
    public bool b_shakeWhenWrong = true;
    public bool b_alwaysContinue = false;
    public bool b_alwaysAskRating = false;
    public bool b_alwasyAskRating_later = false;
    /// <summary>
    /// Drives the sky tiles with the colours of tints instead of the theme's.
    /// </summary>
    public bool b_sky = false;
    public List<Tint> tints = new List<Tint>();

    [Serializable]
    public class Tint
    {
        public float r, g, b, a = 1f;

        public Color ToColor()
        {
            return new Color(r, g, b, a);
        }
    }
    #endregion
}

/// <summary>
/// Switches for test runs.
/// </summary>
public static class DebugOptions
{
    /// <summary>
    /// Feeds random swipes while playing.
    /// </summary>
    public static bool b_stressTest;
}
