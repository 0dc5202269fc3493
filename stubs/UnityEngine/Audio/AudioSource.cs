// Stand-in for UnityEngine.AudioSource: no sound is made; the play position follows unscaled time
// (times pitch) while playing, PlayOneShot calls are recorded, and the spectrum comes from the clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Hamming }

    public enum AudioType { MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>A PlayOneShot call: the clip, the volume it played at (volume * volumeScale) and when (unscaled time).</summary>
        public struct OneShot
        {
            public AudioClip clip;
            public float volume;
            public float time;
        }

        AudioClip currentClip;
        float currentPitch = 1f;
        bool playing, paused;
        float position;        // seconds into the clip at the mark
        float markedAt;        // Time.unscaledTime at the mark

        public float volume = 1f;
        public bool loop;
        public bool mute;
        /// <summary>Every PlayOneShot made by this source, in order (for the tests).</summary>
        public List<OneShot> oneShots = new List<OneShot>();

        public AudioClip clip
        {
            get { return currentClip; }
            set
            {
                if (ReferenceEquals(currentClip, value)) return;
                Stop();
                currentClip = value;
            }
        }

        public float pitch
        {
            get { return currentPitch; }
            set { Mark(); currentPitch = value; }
        }

        public bool isPlaying { get { Mark(); return playing; } }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get { Mark(); return position; }
            set
            {
                Mark();
                if (currentClip == null) return;
                position = Mathf.Clamp(value, 0f, currentClip.length);
            }
        }

        /// <summary>Brings the position up to now; ends the playback at the clip's end unless it loops.</summary>
        void Mark()
        {
            float now = Time.unscaledTime;
            if (playing)
            {
                if (owner == null || destroyed || !isActiveAndEnabled || currentClip == null) { Halt(); return; }
                position += (now - markedAt) * currentPitch;
                float len = currentClip.length;
                if (position >= len || position < 0f)
                {
                    if (loop && len > 0f) { position %= len; if (position < 0f) position += len; }
                    else Halt();
                }
            }
            markedAt = now;
        }

        void Halt() { playing = false; paused = false; position = 0f; markedAt = Time.unscaledTime; }

        bool CanPlay()
        {
            if (owner != null && !destroyed && owner.InScene && isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        /// <summary>Plays the clip from the current position (where Pause or time left it); a playing source restarts from the start.</summary>
        public void Play()
        {
            Mark();
            if (!CanPlay() || currentClip == null) return;
            if (playing && !paused) position = 0f;
            if (position >= currentClip.length) position = 0f;
            playing = true;
            paused = false;
            markedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            Mark();
            if (playing) { playing = false; paused = true; }
        }

        public void UnPause()
        {
            Mark();
            if (!paused || currentClip == null) return;
            paused = false;
            playing = true;
        }

        public void Stop() { Mark(); Halt(); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            oneShots.Add(new OneShot { clip = clip, volume = volume * volumeScale, time = Time.unscaledTime });
        }

        /// <summary>
        /// The magnitude spectrum of what the source is outputting: the 2N samples before the play position,
        /// windowed, through an FFT; N bins from 0 Hz to half the clip's frequency, scaled by the volume.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            if (samples == null) throw new ArgumentNullException("samples");
            int n = samples.Length;
            if (n < 64 || n > 8192 || (n & (n - 1)) != 0)
                throw new ArgumentException("Length of destination array must be a power of 2 between 64 and 8192.");
            Array.Clear(samples, 0, n);
            if (!isPlaying || mute || currentClip == null) return;
            AudioClip c = currentClip;
            int size = 2 * n;
            var re = new double[size];
            var im = new double[size];
            long end = (long)(time * c.frequency);
            long first = end - size;
            double windowSum = 0;
            for (int i = 0; i < size; i++)
            {
                long frame = first + i;
                if (loop && c.samples > 0) frame = ((frame % c.samples) + c.samples) % c.samples;
                double w = Window(window, i, size);
                windowSum += w;
                re[i] = c.Sample(frame, channel) * w;
            }
            Spectrum.Fft(re, im);
            double scale = volume * 2.0 / windowSum;
            for (int k = 0; k < n; k++)
                samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) * scale);
        }

        static double Window(FFTWindow window, int i, int size)
        {
            return window == FFTWindow.Hamming ? 0.54 - 0.46 * Math.Cos(2 * Math.PI * i / (size - 1)) : 1.0;
        }
    }

    /// <summary>Part of the audio stand-in: an in-place radix-2 FFT.</summary>
    internal static class Spectrum
    {
        internal static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                double wr = Math.Cos(ang), wi = Math.Sin(ang);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double xr = re[b] * cr - im[b] * ci, xi = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - xr; im[b] = im[a] - xi;
                        re[a] += xr; im[a] += xi;
                        double ncr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr;
                        cr = ncr;
                    }
                }
            }
        }
    }
}
