// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): sources keep their settings and a
// playback position on the unscaled clock, so isPlaying ends when the clip has run out; mixer
// snapshots record which one is active. Nothing is heard. Written from the game's calls, not from
// Unity's source.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // Play starts from `time` (0 unless set before Play; a source that was playing, paused or ran
    // out restarts at 0);
    // the position runs on Time.unscaledTime, pitch aside. A clip that is not looped stops at its
    // end; Stop rewinds; Pause keeps the position until UnPause.
    public class AudioSource : Behaviour
    {
        AudioClip source;
        float volumeLevel = 1f, offset, startedAt;
        bool started, paused;

        public AudioClip clip
        {
            get => source;
            set
            {
                if (ReferenceEquals(value, source)) return;
                Stop();
                source = value;
            }
        }

        public float volume { get => volumeLevel; set => volumeLevel = Math.Clamp(value, 0f, 1f); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => started && !paused && !Ended();

        public float time
        {
            get
            {
                if (source == null || (started && Ended())) return 0f;
                float t = Position();
                return loop && source.length > 0f ? t % source.length : t;
            }
            set
            {
                if (started && !paused && Ended()) started = false;
                offset = Math.Max(0f, value);
                startedAt = Time.unscaledTime;
            }
        }

        public void Play()
        {
            if (started) offset = 0f;
            started = true;
            paused = false;
            startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            started = paused = false;
            offset = 0f;
        }

        public void Pause()
        {
            if (!started || paused) return;
            offset = Position();
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Time.unscaledTime;
        }

        float Position() => started && !paused ? offset + (Time.unscaledTime - startedAt) : offset;

        bool Ended() => source == null || (!loop && Position() >= source.length);
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    // TransitionTo makes this snapshot the active one at once (the fade is not modelled).
    public class AudioMixerSnapshot : Object
    {
        public static AudioMixerSnapshot current { get; private set; }
        public static float lastTransitionTime { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            current = this;
            lastTransitionTime = timeToReach;
        }
    }
}
