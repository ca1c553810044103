/*
 * Holds the environment state that all effects share: season, whether the season's effects are on,
 * time of day, weather and a list of configured effect entries. While the game is playing, or no
 * GameController exists, Update maps sky.current to a time of day through timeZone each frame. On
 * a change it rerolls the weather, advances the season and rerolls b_season_active on a new
 * morning, then refreshes the effects. Colors are refreshed on every such frame. Entries start and
 * stop themselves by checking their Condition list through MeetCondition. Begin runs on a new
 * game, on a load, or from Start when there is no GameController.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentController_Base : MonoBehaviour
{
    public UIGradientAnimation sky;
    [Space(20)]
    public Weather currentWeather;
    [Space(20)]
    public TimeOfDay currentTimeOfDay;
    [Space(30)]
    public Season currentSeason;
    /// <summary>
    /// Rolled each morning against f_seasonChance, and forced true when there is no GameController.
    /// </summary>
    public bool b_season_active;

    /// <summary>
    /// Set in Awake and used by every SetColor call, so it must be cached before any color update.
    /// </summary>
    protected int _id_Panel;
    /// <summary>
    /// Makes StopAllEffects run once when play stops, not on every paused frame.
    /// </summary>
    protected bool b_stopped;

    [Space(50)]
    public TimeZoneRange timeZone;

    public float f_seasonChance = 0.25f;
    public float f_rainChance = 0.1f;

    [Space(50)]
    public List<Components> l_entries = new List<Components>();

    /// <summary>
    /// Assigned in Awake and OnEnable and cleared in OnDestroy.
    /// </summary>
    public static EnvironmentController_Base Instance { get; private set; }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so one of the four seasons is chosen. Init
    /// is never a range result, so the next Update sees any matched time as a change and rolls the
    /// weather and refreshes the effects. If sky.current matches no range, GetTime returns Init and
    /// nothing changes.
    /// </summary>
    void Begin()
    {
        currentSeason = (Season)Random.Range(0, 4);
        currentTimeOfDay = TimeOfDay.Init;
        StopAllEffects();

        if (GameController.Instance == null || (GameController.Instance.IsPlaying && GameController.Instance.m_mode == GameMode.Play))
        {
            UpdateEffects();
        }
    }

    public virtual void UpdateEffects()
    {
        for (int a = 0; a < l_entries.Count; a++)
        {
            l_entries[a].Update(this);
        }
    }

    public virtual void UpdateColors()
    {
        for (int a = 0; a < l_entries.Count; a++)
        {
            l_entries[a].UpdateColor(this);
        }
    }

    public virtual void StopAllEffects()
    {
        for (int a = 0; a < l_entries.Count; a++)
        {
            l_entries[a].Stop();
        }
    }

    #region CONDITIONS
    /// <summary>
    /// Starts true, so a term without a case passes. The time terms read sky.current directly, not
    /// currentTimeOfDay. reverse negates the result; for example, {Night, reverse} in the morning
    /// gives false, then true.
    /// </summary>
    public bool MeetCondition(Condition _cond)
    {
        bool b = true;
        switch (_cond.term)
        {
            case Condition_Term.Autumn:
                b = currentSeason == Season.Autumn;
                break;

            case Condition_Term.Dusk:
                b = timeZone.range_dusk.IsBetween(sky.current);
                break;

            case Condition_Term.Morning:
                b = timeZone.range_morning.IsBetween(sky.current) || timeZone.range_morning_after_night.IsBetween(sky.current);
                break;

            case Condition_Term.Night:
                b = timeZone.range_night.IsBetween(sky.current);
                break;

            case Condition_Term.Raining:
                b = currentWeather == Weather.Raining;
                break;

            case Condition_Term.Spring:
                b = currentSeason == Season.Spring;
                break;

            case Condition_Term.Summer:
                b = currentSeason == Season.Summer;
                break;

            case Condition_Term.Winter:
                b = currentSeason == Season.Winter;
                break;

            case Condition_Term.Daytime:
                b = timeZone.range_morning.IsBetween(sky.current) || timeZone.range_dusk.IsBetween(sky.current) || timeZone.range_morning_after_night.IsBetween(sky.current);
                break;
        }

        if (_cond.reverse)
        {
            return !b;
        }

        return b;
    }
    #endregion

    /// <summary>
    /// True as soon as any entry's particle system holds at least one live particle; an empty list
    /// gives false.
    /// </summary>
    public virtual bool HasAnyFrameNonCappingActiveParticles()
    {
        for (int a = 0; a < l_entries.Count; a++)
        {
            for (int b = 0; b < l_entries[a].l_ps.Count; b++)
            {
                if (l_entries[a].l_ps[b].particleCount > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both start events call Begin, and the loaded progress is ignored. removeListeners must
    /// unsubscribe the same handlers.
    /// </summary>
    public void addListeners()
    {
        GameController.OnGameStart_New += _onInit;
        GameController.OnGameStart_LoadFromProgress += _onInitFromProgress;
    }

    public void removeListeners()
    {
        GameController.OnGameStart_New -= _onInit;
        GameController.OnGameStart_LoadFromProgress -= _onInitFromProgress;
    }

    void _onInit()
    {
        Begin();
    }

    void _onInitFromProgress(Progress _progress)
    {
        Begin();
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        _id_Panel = Shader.PropertyToID("_Panel");
    }

    private void Start()
    {
        addListeners();

        // Without a GameController no start event arrives, so Begin runs directly.
        if (GameController.Instance == null)
        {
            Begin();
        }
    }

    private void OnDestroy()
    {
        removeListeners();
        Instance = null;
    }

    private void OnEnable()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameController.Instance == null || (GameController.Instance.IsPlaying && GameController.Instance.m_mode == GameMode.Play))
        {
            TimeOfDay nn = timeZone.GetTime(sky.current, currentTimeOfDay);

            if (currentTimeOfDay != nn)
            {
                currentTimeOfDay = nn;
                // Rerolled on every time-of-day change; with f_rainChance 0.1, about one change in
                // ten brings rain.
                currentWeather = Random.value < f_rainChance ? Weather.Raining : Weather.Normal;

                if (currentTimeOfDay == TimeOfDay.Morning)
                {
                    // Cycles the seasons: Winter (3) + 1 wraps to 0, Spring.
                    currentSeason = (Season)(((int)currentSeason + 1) % 4);

                    b_season_active = Random.value < f_seasonChance;

                    if (GameController.Instance == null)
                    {
                        b_season_active = true;
                    }
                }

                UpdateEffects();
            }

            UpdateColors();
            b_stopped = false;
        }
        else
        {
            if (!b_stopped)
            {
                b_stopped = true;
                StopAllEffects();
            }
        }
        
        // Without a GameController, effects are also re-evaluated every frame, not only on
        // time-of-day changes.
        if (GameController.Instance == null)
        {
            UpdateEffects();
        }
    }

    /// <summary>
    /// Advances the season at once, whatever the time of day, then rolls the weather and the season
    /// flag and refreshes everything. Unlike Update, it has no always-active fallback when there is
    /// no GameController.
    /// </summary>
    public void NextSeason()
    {
        currentTimeOfDay = timeZone.GetTime(sky.current, currentTimeOfDay);
        currentWeather = Random.value < f_rainChance ? Weather.Raining : Weather.Normal;

        currentSeason = (Season)(((int)currentSeason + 1) % 4);

        b_season_active = Random.value < f_seasonChance;
        UpdateEffects();
        UpdateColors();
    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
    
    [System.Serializable]
    public class TimeZoneRange
    {
        public Range_Float range_morning;
        public Range_Float range_dusk;
        public Range_Float range_night;
        public Range_Float range_morning_after_night;

        /// <summary>
        /// Ranges are checked in order: morning, dusk, night, then morning_after_night, and the
        /// first match wins if they overlap. With no match it returns _default, so passing the
        /// current value keeps the time across gaps.
        /// </summary>
        public TimeOfDay GetTime(float _f, TimeOfDay _default)
        {
            if (range_morning.IsBetween(_f))
            {
                return TimeOfDay.Morning;
            }

            if (range_dusk.IsBetween(_f))
            {
                return TimeOfDay.Dusk;
            }

            if (range_night.IsBetween(_f))
            {
                return TimeOfDay.Night;
            }

            if (range_morning_after_night.IsBetween(_f))
            {
                return TimeOfDay.Morning;
            }

            return _default;
        }
    }

    [System.Serializable]
    public class Condition
    {
        public Condition_Term term;
        public bool reverse;
    }

    [System.Serializable]
    public class Components
    {
        public List<ParticleSystem> l_ps = new List<ParticleSystem>();
        public bool b_updateColor;
        public List<Condition> l_conditions = new List<Condition>();
        private bool b_active;

        private List<UIUnityRenderer> l_rend;

        public void Stop()
        {
            for (int a = 0; a < l_ps.Count; a++)
            {
                l_ps[a].Stop(true);
            }
            b_active = false;
        }

        public void Play()
        {
            for (int a = 0; a < l_ps.Count; a++)
            {
                l_ps[a].Play(true);
            }
            b_active = true;
        }

        /// <summary>
        /// An active entry stops at the first failing condition. An inactive entry plays only if
        /// every condition passes, so an empty condition list always plays.
        /// </summary>
        public void Update(EnvironmentController_Base _env)
        {
            if (b_active)
            {
                for (int a = 0; a < l_conditions.Count; a++)
                {
                    if (!_env.MeetCondition(l_conditions[a]))
                    {
                        Stop();
                        break;
                    }
                }
            }
            else
            {
                bool b = true;

                for (int a = 0; a < l_conditions.Count; a++)
                {
                    if (!_env.MeetCondition(l_conditions[a]))
                    {
                        b = false;
                        break;
                    }
                }

                if (b)
                {
                    Play();
                }
            }
        }

        /// <summary>
        /// Renderers are gathered once and particle systems without one are skipped. The cache is
        /// not rebuilt if l_ps changes later.
        /// </summary>
        public void UpdateColor(EnvironmentController_Base _env)
        {
            if (!b_active || !b_updateColor) return;

            if (l_rend == null)
            {
                l_rend = new List<UIUnityRenderer>();

                for (int a = 0; a < l_ps.Count; a++)
                {
                    UIUnityRenderer r = l_ps[a].GetComponent<UIUnityRenderer>();

                    if (r != null)
                    {
                        l_rend.Add(r);
                    }
                }
            }

            for(int a = 0; a < l_rend.Count; a++)
            {
                l_rend[a].material.SetColor(_env._id_Panel, _env.sky.currentBlend);
            }
        }
    }

    public enum Condition_Term
    {
        Raining, Morning, Dusk, Night, Spring, Summer, Autumn, Winter, Daytime
    }

    public enum Season
    {
        Spring, Summer, Autumn, Winter
    }

    public enum Weather
    {
        Normal, Raining
    }

    public enum TimeOfDay
    {
        Morning, Dusk, Night, Init
    }
}
