// Stand-in for UnityEngine.AudioClip: decoded samples held in memory (interleaved floats, -1..1).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];

        /// <summary>Sample frames per channel.</summary>
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored here, so every clip keeps all its samples in memory,
            // whereas Unity treats a clip created with stream true as a streamed clip.
            if (name == null) throw new NullReferenceException();
            if (channels <= 0) throw new ArgumentException("Number of channels passed to AudioClip.Create must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            var clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            clip.data = new float[(long)lengthSamples * channels];
            return clip;
        }

        /// <summary>Writes interleaved samples from offsetSamples (frames) on, wrapping at the clip's end.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new NullReferenceException();
            if (offsetSamples < 0 || offsetSamples >= samples) { Debug.LogError("AudioClip.SetData failed; invalid offsetSamples"); return false; }
            int total = this.data.Length, start = offsetSamples * channels;
            for (int i = 0; i < data.Length && i < total; i++) this.data[(start + i) % total] = data[i];
            return true;
        }

        /// <summary>Reads interleaved samples from offsetSamples (frames) on, wrapping at the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new NullReferenceException();
            if (offsetSamples < 0 || offsetSamples >= samples) { Debug.LogError("AudioClip.GetData failed; invalid offsetSamples"); return false; }
            int total = this.data.Length, start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(start + i) % total];
            return true;
        }

        /// <summary>One channel's sample at a frame (0 outside the clip).</summary>
        internal float Sample(long frame, int channel)
        {
            if (frame < 0 || frame >= samples) return 0f;
            return data[frame * channels + Math.Min(Math.Max(channel, 0), channels - 1)];
        }

        internal static AudioClip FromInterleaved(string name, float[] interleaved, int channels, int frequency)
        {
            var clip = new AudioClip { samples = interleaved.Length / channels, channels = channels, frequency = frequency, data = interleaved };
            clip.name = name;
            return clip;
        }
    }
}
