// Stand-in for the Unity engine: AudioClip (holds samples), AudioSource (records started clips), AudioListener.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = Array.Empty<float>();

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                data = new float[Math.Max(0, lengthSamples * channels)],
            };

        public bool SetData(float[] source, int offsetSamples)
        {
            if (source == null) return false;
            int start = offsetSamples * channels, n = Math.Min(source.Length, data.Length - start);
            if (n <= 0) return false;
            Array.Copy(source, 0, data, start, n);
            return true;
        }

        public bool GetData(float[] target, int offsetSamples)
        {
            if (target == null) return false;
            int start = offsetSamples * channels, n = Math.Min(target.Length, data.Length - start);
            if (n <= 0) return false;
            Array.Copy(data, start, target, 0, n);
            return true;
        }

        internal static string Label(AudioClip c) => string.IsNullOrEmpty(c.name) ? "(unnamed)" : c.name;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        // Playing until the clip's length (at this pitch, in real time) has passed, unless looping.
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null || !isActiveAndEnabled) return false;
                if (loop) return true;
                float p = Math.Abs(pitch);
                return p > 0f && Time.unscaledTime - startedAt < clip.length / p;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            startedAt = Time.unscaledTime;
            StandIn.Sounds.Add(AudioClip.Label(clip));
        }

        public void Stop() { playing = false; }

        /// <summary>
        /// volumeScale is ignored here; Unity scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            StandIn.Sounds.Add(AudioClip.Label(clip));
        }

        /// <summary>
        /// Only records the clip's name; position and volume are ignored here, whereas Unity plays
        /// the clip from a temporary GameObject placed at the position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip != null) StandIn.Sounds.Add(AudioClip.Label(clip));
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float masterVolume = 1f;
        public static float volume { get => masterVolume; set => masterVolume = Mathf.Clamp01(value); }
    }
}
