// Stand-in for Unity's audio (engine): sources keep clip, volume and play state (a clip of length 0 ends on the next frame); nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
        public int samples { get { return (int)(length * frequency); } }
        /// <summary>
        /// Channels and frequency are fixed here, and Create ignores its channels and stream
        /// arguments; Unity reports the clip's own values.
        /// </summary>
        public int channels { get { return 2; } }
        public int frequency { get { return 44100; } }
        public bool LoadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency }; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        double m_startTime; int m_startFrame;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float time
        {
            get { if (!isPlaying) return 0f; float t = (float)(Time.s_unscaled - m_startTime) * pitch; return clip != null && clip.length > 0 && loop ? t % clip.length : t; }
            set { m_startTime = Time.s_unscaled - value; }
        }
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop && clip != null) return true;
                float len = clip != null ? clip.length : 0f;
                if (len <= 0f) return Time.frameCount <= m_startFrame;
                return (Time.s_unscaled - m_startTime) * pitch < len;
            }
        }
        public void Play() { m_playing = true; m_paused = false; m_startTime = Time.s_unscaled; m_startFrame = Time.frameCount; }
        /// <summary>
        /// The delay is ignored and play starts at once, where Unity waits that many samples first.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); m_startTime += delay; }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Pause() { m_paused = true; }
        public void UnPause() { m_paused = false; }
        /// <summary>
        /// Nothing plays here, where Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
