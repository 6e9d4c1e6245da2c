// Stand-in for UnityEngine (Unity engine) audio: AudioClip, AudioSource, AudioReverbZone, UnityEngine.Audio.AudioMixer. Silent: only the timing is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }

        // Plays from Play until Stop or, unless looping, until the clip's length of scaled time.
        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length);

        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                float t = Time.time - startTime;
                return loop && clip.length > 0f ? t % clip.length : t;
            }
        }

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;

        void OnDisable() => playing = false;
    }

    public class AudioReverbZone : Behaviour
    {
        public int room { get; set; } = -1000;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        // Host: a mixer is an asset in Unity; the host makes one and sets its exposed values.
        public AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
