using DG.Tweening;
using UnityEngine;

/// <summary>
/// Music and sound switches (kept in PlayerData) and the two AudioSources that play them: one
/// "Audio" object made on first use that survives scene loads.
/// </summary>
public static class AudioController
{
    static AudioSource as_music;
    static AudioSource as_sfx;

    public static bool IsMusicOn
    {
        get { return PlayerData.Instance.b_music; }
    }

    public static bool IsSoundOn
    {
        get { return PlayerData.Instance.b_sfx; }
    }

    static void init()
    {
        if (as_music != null)
            return;
        GameObject go = new GameObject("Audio");
        Object.DontDestroyOnLoad(go);
        as_music = go.AddComponent<AudioSource>();
        as_music.loop = true;
        as_sfx = go.AddComponent<AudioSource>();
        as_music.mute = !IsMusicOn;
        as_sfx.mute = !IsSoundOn;
    }

    public static AudioSource sfxSource
    {
        get { init(); return as_sfx; }
    }

    public static void ToggleMusic()
    {
        PlayerData.Instance.b_music = !PlayerData.Instance.b_music;
        PlayerData.SaveAndWrite();
        init();
        as_music.mute = !IsMusicOn;
    }

    public static void ToggleSFX()
    {
        PlayerData.Instance.b_sfx = !PlayerData.Instance.b_sfx;
        PlayerData.SaveAndWrite();
        init();
        as_sfx.mute = !IsSoundOn;
    }

    /// <summary>
    /// Switches the music to the clip, fading it in over a second; a clip already playing goes on.
    /// </summary>
    public static void FadeInMusic(AudioClip _clip, float _duration = 1f)
    {
        init();
        if (as_music.clip == _clip && as_music.isPlaying)
            return;
        as_music.clip = _clip;
        as_music.volume = 0f;
        as_music.Play();
        DOTween.To((float _v) => { as_music.volume = _v; }, 0f, 1f, _duration);
    }
}
