/*
 * Decodes a whole MP3 held in memory with NLayer's MpegFile, gathering its float samples in
 * 4096-sample reads until ReadSamples returns zero, then copies them all into one non-streamed
 * AudioClip.
 */
using System.Collections.Generic;
using System.IO;
using NLayer;
using UnityEngine;

/// <summary>
/// Decodes MP3 files, which the engine cannot stream, into an AudioClip.
/// </summary>
public static class NAudioPlayer
{
    public static AudioClip FromMp3Data(byte[] data)
    {
        using (MpegFile mp3 = new MpegFile(new MemoryStream(data)))
        {
            List<float> samples = new List<float>();
            float[] buffer = new float[4096];
            int read;
            while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    samples.Add(buffer[i]);
                }
            }

            // Samples come interleaved, so the clip length per channel is Count divided by
            // Channels: 88200 stereo samples give 44100 frames.
            AudioClip clip = AudioClip.Create("mp3", samples.Count / mp3.Channels, mp3.Channels, mp3.SampleRate, false);
            clip.SetData(samples.ToArray(), 0);
            return clip;
        }
    }
}
