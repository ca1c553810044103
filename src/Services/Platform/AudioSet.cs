using UnityEngine;

/// <summary>
/// The game's sounds and music, each clip loaded by name from Resources.
/// </summary>
public static class AudioSet
{
    public static float volume_SFX = 1f;

    public static void playSFX(string _name)
    {
        if (!AudioController.IsSoundOn)
            return;
        AudioClip clip = Resources.Load<AudioClip>(_name);
        if (clip != null)
            AudioController.sfxSource.PlayOneShot(clip, volume_SFX);
    }

    public static void playGenericSFX()
    {
        playSFX("sfx_genericBtn");
    }

    /// <summary>
    /// "theme" is the music of the current theme, e.g. "theme_US"; other names are clips of their own.
    /// </summary>
    public static AudioClip getBGM(string _name)
    {
        if (_name == "theme" && ThemeController.Instance != null)
            _name += "_" + ThemeController.Instance.s_theme;
        return Resources.Load<AudioClip>(_name);
    }

    public static void playBGM(string _name, bool _fade = true)
    {
        AudioController.FadeInMusic(getBGM(_name), _fade ? 1f : 0f);
    }
}
