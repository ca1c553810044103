/*
 * Extends the base controller's list-driven effects with a fixed set of handlers for the seasons,
 * rain, stars and time-of-day sound. Each override first runs the base version over the configured
 * entries, then calls the matching method on each handler. It passes this controller so a handler
 * can read the shared currentSeason, b_season_active, currentTimeOfDay, currentWeather and sky
 * state. Each particle handler keeps a b_active flag that mirrors whether it has started its
 * ParticleSystem. Its Update compares that flag with the shared state to choose Play or Stop, and
 * its UpdateColor copies the sky's current blend into its renderer material. Handlers read one
 * another only through rain.b_active.
 */
using UnityEngine;

/// <summary>
/// Controls Environment (but not backgrounds) on a larger scale.
/// New environment effects should be added here.
/// </summary>
public class EnvironmentController : EnvironmentController_Base
{
    #region SEASONS
    [Space(20)]
    public Spring spring;
    [Space(20)]
    public Summer summer;
    [Space(20)]
    public SummerDay summerDay;
    [Space(20)]
    public Autumn autumn;
    [Space(20)]
    public Winter winter;
    #endregion

    [Space(20)]
    public Rain rain;
    [Space(20)]
    public Star star;
    #region TIME OF DAY
    [Space(20)]
    public Day day;
    [Space(20)]
    public Night night;
    #endregion

    /// <summary>
    /// Order matters for rain. Summer and summerDay read rain.b_active before rain is updated in
    /// this call, so they react to the rain state from the previous call. Star is updated after
    /// rain, so it sees this call's value.
    /// </summary>
    public override void UpdateEffects()
    {
        base.UpdateEffects();
        spring.Update(this);
        summerDay.Update(this);
        summer.Update(this);
        autumn.Update(this);
        winter.Update(this);
        rain.Update(this);
        star.Update(this);
    }

    /// <summary>
    /// Summer and star have no color step. Only the five handlers listed here are tinted, and each
    /// skips the work while inactive.
    /// </summary>
    public override void UpdateColors()
    {
        base.UpdateColors();
        spring.UpdateColor(this);
        summerDay.UpdateColor(this);
        autumn.UpdateColor(this);
        winter.UpdateColor(this);
        rain.UpdateColor(this);
    }

    /// <summary>
    /// Resets every handler, including the day and night sound flags, whatever the season or time.
    /// The next UpdateEffects call restarts whatever the state allows.
    /// </summary>
    public override void StopAllEffects()
    {
        base.StopAllEffects();

        spring.Stop();
        summer.Stop();
        summerDay.Stop();
        autumn.Stop();
        winter.Stop();
        rain.Stop();
        star.Stop();

        day.Stop();
        night.Stop();
    }

    /// <summary>
    /// True if any base entry, or the autumn, summer, winter, spring or summerDay particle system,
    /// still holds live particles; rain and star are not counted. Summer and summerDay are
    /// null-checked because their particle system is optional, while the other three are read
    /// directly.
    /// </summary>
    public override bool HasAnyFrameNonCappingActiveParticles()
    {
        return
            base.HasAnyFrameNonCappingActiveParticles() ||
            autumn.ps.particleCount > 0 || (summer.ps != null && summer.ps.particleCount > 0) ||
            winter.ps.particleCount > 0 || spring.ps.particleCount > 0 || (summerDay.ps != null && summerDay.ps.particleCount > 0);
    }

    #region SEASONS
    /// <summary>
    /// Spring particles: Play(false) in the morning, Play(true) at dusk, stopped at night or once
    /// spring or its active flag ends.
    /// </summary>
    [System.Serializable]
    public class Spring
    {
        public ParticleSystem ps;
        public Range_Int range_rate;
        public Range_Int range_rate_smaller;
        public Range_Int range_rate_back;
        public Range_Int range_rate_back_smaller;
        [Space(20)]
        public bool b_smaller;
        /// <summary>
        /// True between Play and Stop; Update uses it to choose between the stop checks and the
        /// start checks.
        /// </summary>
        public bool b_active;

        private UIUnityRenderer rend;
        private UIUnityRenderer rend2;
        private UIUnityRenderer rend3;

        /// <summary>
        /// Clears b_smaller as well, so a later Play sets it afresh from the time of day.
        /// </summary>
        public void Stop()
        {
            SetSmaller(false);
            ps.Stop(true);
            b_active = false;
            b_smaller = false;
        }

        public void Play(bool _b_smaller)
        {
            SetSmaller(_b_smaller);
            ps.Play(true);
            b_active = true;
            b_smaller = _b_smaller;
        }

        public void SetSmaller(bool _b)
        {
        }

        /// <summary>
        /// While active, the season check comes first and any other state changes only the size.
        /// Example: an active spring moving from Morning to Dusk fails the first two tests and,
        /// with b_smaller false, calls SetSmaller(true). While inactive it starts only in an active
        /// spring, in the morning or at dusk; at Night or Init it stays off.
        /// </summary>
        public void Update(EnvironmentController _env)
        {
            if (b_active)
            {
                if (_env.currentSeason != EnvironmentController_Base.Season.Spring || !_env.b_season_active)
                {
                    Stop();
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning && b_smaller)
                {
                    SetSmaller(false);
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk && !b_smaller)
                {
                    SetSmaller(true);
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Night)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentSeason == EnvironmentController_Base.Season.Spring && _env.b_season_active)
                {
                    if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning)
                    {
                        Play(false);
                    }
                    else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk)
                    {
                        Play(true);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the renderer on the first active call and reuses it. The color is written on
        /// every call, so the tint follows the sky as it blends.
        /// </summary>
        public void UpdateColor(EnvironmentController _env)
        {
            if (!b_active)
            {
                return;
            }

            if (rend == null)
            {
                rend = ps.GetComponent<UIUnityRenderer>();
            }

            rend.material.SetColor(_env._id_Panel, _env.sky.currentBlend);
        }
    }

    /// <summary>
    /// Night-only summer particles. Stop and Play return early when ps is null and leave b_active
    /// untouched, so a summer without a particle system never reports active.
    /// </summary>
    [System.Serializable]
    public class Summer
    {
        public ParticleSystem ps;
        [Space(20)]
        public bool b_active;

        public void Stop()
        {
            if (ps == null)
            {
                return;
            }

            ps.Stop(true);
            b_active = false;
        }

        public void Play()
        {
            if (ps == null)
            {
                return;
            }

            ps.Play(true);
            b_active = true;
        }

        /// <summary>
        /// Stops on a season change, an inactive season, rain, morning or dusk. It starts only at
        /// night in an active summer with no rain, so at Init neither branch starts it.
        /// </summary>
        public void Update(EnvironmentController _env)
        {
            if (b_active)
            {
                if (_env.currentSeason != EnvironmentController_Base.Season.Summer || !_env.b_season_active || _env.rain.b_active)
                {
                    Stop();
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning || _env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentSeason == EnvironmentController_Base.Season.Summer && _env.b_season_active && !_env.rain.b_active && _env.currentTimeOfDay == EnvironmentController.TimeOfDay.Night)
                {
                    Play();
                }
            }
        }
    }

    /// <summary>
    /// Summer during the day.
    /// </summary>
    [System.Serializable]
    public class SummerDay
    {
        /// <summary>
        /// May be left unassigned; every method below then returns at once.
        /// </summary>
        public ParticleSystem ps;
        [Space(20)]
        public bool b_active;

        private UIUnityRenderer rend;
        private UIUnityRenderer rend2;
        private UIUnityRenderer rend3;

        public void Stop()
        {
            if (ps == null)
            {
                return;
            }
            
            ps.Stop(true);
            b_active = false;
        }

        public void Play()
        {
            if (ps == null)
            {
                return;
            }
            
            ps.Play(true);
            b_active = true;
        }

        /// <summary>
        /// Mirrors Summer for mornings: it stops at night or dusk and starts only in the morning of
        /// an active, dry summer.
        /// </summary>
        public void Update(EnvironmentController _env)
        {
            if (ps == null)
            {
                return;
            }
            
            if (b_active)
            {
                if (_env.currentSeason != EnvironmentController_Base.Season.Summer || !_env.b_season_active || _env.rain.b_active)
                {
                    Stop();
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Night || _env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentSeason == EnvironmentController_Base.Season.Summer && _env.b_season_active && !_env.rain.b_active && _env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning)
                {
                    Play();
                }
            }
        }

        /// <summary>
        /// Same tinting as the other handlers, with an extra guard for a missing particle system.
        /// </summary>
        public void UpdateColor(EnvironmentController _env)
        {
            if (ps == null)
            {
                return;
            }
            
            if (!b_active)
            {
                return;
            }
            if (rend == null)
            {
                rend = ps.GetComponent<UIUnityRenderer>();
            }

            rend.material.SetColor(_env._id_Panel, _env.sky.currentBlend);
        }
    }

    /// <summary>
    /// Autumn particles follow the same rules as Spring, keyed to the autumn season.
    /// </summary>
    [System.Serializable]
    public class Autumn
    {
        public ParticleSystem ps;
        public Range_Int range_rate;
        public Range_Int range_rate_smaller;
        [Space(20)]
        public bool b_smaller;
        public bool b_active;

        private UIUnityRenderer rend;

        public void Stop()
        {
            SetSmaller(false);
            ps.Stop(true);
            b_active = false;
            b_smaller = false;
        }

        public void Play(bool _b_smaller)
        {
            SetSmaller(_b_smaller);
            ps.Play(true);
            b_active = true;
            b_smaller = _b_smaller;
        }

        public void SetSmaller(bool _b)
        {
        }

        /// <summary>
        /// Example: an active autumn reaching Night with the season still active passes the first
        /// three tests and is stopped by the last.
        /// </summary>
        public void Update(EnvironmentController _env)
        {
            if (b_active)
            {
                if (_env.currentSeason != EnvironmentController_Base.Season.Autumn || !_env.b_season_active)
                {
                    Stop();
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning && b_smaller)
                {
                    SetSmaller(false);
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk && !b_smaller)
                {
                    SetSmaller(true);
                }
                else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Night)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentSeason == EnvironmentController_Base.Season.Autumn && _env.b_season_active)
                {
                    if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Morning)
                    {
                        Play(false);
                    }
                    else if (_env.currentTimeOfDay == EnvironmentController.TimeOfDay.Dusk)
                    {
                        Play(true);
                    }
                }
            }
        }

        public void UpdateColor(EnvironmentController _env)
        {
            if (!b_active)
            {
                return;
            }

            if (rend == null)
            {
                rend = ps.GetComponent<UIUnityRenderer>();
            }

            rend.material.SetColor(_env._id_Panel, _env.sky.currentBlend);
        }
    }

    /// <summary>
    /// Winter particles run through every time of day while an active winter lasts.
    /// </summary>
    [System.Serializable]
    public class Winter
    {
        public ParticleSystem ps;
        [Space(20)]
        public bool b_active;
        /// <summary>
        /// When set, Update returns at once, so season changes neither start nor stop winter;
        /// StopAllEffects still stops it.
        /// </summary>
        public bool b_disable;

        private UIUnityRenderer rend;

        public void Stop()
        {
            ps.Stop(true);
            b_active = false;
        }

        public void Play()
        {
            ps.Play(true);
            b_active = true;
        }

        public void Update(EnvironmentController _env)
        {
            if (b_disable)
            {
                return;
            }

            if (b_active)
            {
                if (_env.currentSeason != EnvironmentController_Base.Season.Winter || !_env.b_season_active)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentSeason == EnvironmentController_Base.Season.Winter && _env.b_season_active)
                {
                    Play();
                }
            }
        }

        public void UpdateColor(EnvironmentController _env)
        {
            if (!b_active)
            {
                return;
            }

            if (rend == null)
            {
                rend = ps.GetComponent<UIUnityRenderer>();
            }

            rend.material.SetColor(_env._id_Panel, _env.sky.currentBlend);
        }
    }
    #endregion

    /// <summary>
    /// Rain follows currentWeather alone, except that it never runs in winter, whether or not the
    /// winter season is active.
    /// </summary>
    [System.Serializable]
    public class Rain
    {
        public ParticleSystem ps;
        public float f_chance = 0.1f;
        [Space(20)]
        public bool b_active;

        private UIUnityRenderer rend;

        public void Stop()
        {
            ps.Stop(true);
            b_active = false;
        }

        public void Play()
        {
            ps.Play(true);
            b_active = true;
        }

        /// <summary>
        /// Starts and stops under exactly opposite conditions, so the rain state is settled within
        /// one call.
        /// </summary>
        public void Update(EnvironmentController _env)
        {
            if (b_active)
            {
                if (_env.currentWeather != EnvironmentController_Base.Weather.Raining || _env.currentSeason == EnvironmentController.Season.Winter)
                {
                    Stop();
                }
            }
            else
            {
                if (_env.currentWeather == EnvironmentController_Base.Weather.Raining && _env.currentSeason != EnvironmentController.Season.Winter)
                {
                    Play();
                }
            }
        }

        public void UpdateColor(EnvironmentController _env)
        {
            if (!b_active)
            {
                return;
            }

            if (rend == null)
            {
                rend = ps.GetComponent<UIUnityRenderer>();
            }

            rend.material.SetColor(_env._id_Panel, _env.sky.currentBlend);
        }
    }

    /// <summary>
    /// Star particles run at night unless an active winter or rain is present.
    /// </summary>
    [System.Serializable]
    public class Star
    {
        public ParticleSystem ps;
        [Space(20)]
        public bool b_active;

        public void Stop()
        {
            ps.Stop(true);
            b_active = false;
        }

        public void Play()
        {
            ps.Play(true);
            b_active = true;
        }

        public void Update(EnvironmentController _env)
        {
            if (b_active)
            {
                // && binds tighter than ||, so this reads: not night, or an active winter, or
                // rain. Example: a night in an inactive winter without rain keeps the stars
                // playing.
                if (_env.currentTimeOfDay != TimeOfDay.Night || _env.currentSeason == Season.Winter && _env.b_season_active || _env.rain.b_active)
                {
                    Stop();
                }
            }
            else
            {
                // Starts under the negation of the three stop conditions, checked inside the night
                // test.
                if (_env.currentTimeOfDay == TimeOfDay.Night)
                {
                    if (!(_env.currentSeason == Season.Winter && _env.b_season_active) && !_env.rain.b_active)
                    {
                        Play();
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class Day
    {
        public AudioSource sfx;
        [Space(20)]
        public bool b_active;
        public float f_inSpeed = 5;
        public float f_outSpeed = 2;

        public void Update(EnvironmentController _env, bool _playing)
        {
        }

        public void Stop()
        {
            b_active = false;
        }
    }

    /// <summary>
    /// Ambient sound for spring nights, faded in and out instead of being started and stopped.
    /// </summary>
    [System.Serializable]
    public class Night
    {
        public AudioSource sfx;
        [Space(20)]
        public bool b_active;
        public float f_inSpeed = 5;
        public float f_outSpeed = 2;

        /// <summary>
        /// _playing false forces a fade-out. The flag turns on only at night in spring and ignores
        /// b_season_active.
        /// </summary>
        public void Update(EnvironmentController _env, bool _playing)
        {
            if (_playing)
            {
                if (b_active)
                {
                    if (_env.currentTimeOfDay != TimeOfDay.Night || _env.currentSeason != EnvironmentController.Season.Spring)
                    {
                        b_active = false;
                    }
                }
                else
                {
                    if (_env.currentTimeOfDay == TimeOfDay.Night && _env.currentSeason == EnvironmentController.Season.Spring)
                    {
                        b_active = true;
                    }
                }
            }
            else
            {
                b_active = false;
            }

            // Mute follows the global sound setting on every call; the volume keeps ramping while
            // muted.
            sfx.mute = !AudioController.IsSoundOn;
            
            if (b_active)
            {
                // Each call adds deltaTime / f_inSpeed until the volume reaches
                // AudioSet.volume_SFX. With f_inSpeed 5, going from 0 to 1 takes about 5 seconds.
                if (sfx.volume < AudioSet.volume_SFX)
                {
                    sfx.volume += Time.deltaTime / f_inSpeed;
                }
            }
            else
            {
                // With f_outSpeed 2, a full volume of 1 fades to 0 in about 2 seconds.
                if (sfx.volume > 0)
                {
                    sfx.volume -= Time.deltaTime / f_outSpeed;
                }
            }
        }

        /// <summary>
        /// Only clears the flag; the volume then fades out over later Update calls.
        /// </summary>
        public void Stop()
        {
            b_active = false;
        }
    }
}
