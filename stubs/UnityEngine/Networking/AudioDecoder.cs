// Part of the UnityEngine.Networking stand-in: turns downloaded WAV, OGG Vorbis and MP3 bytes into AudioClips
// (WAV: PCM 8/16/24/32-bit and IEEE float; OGG through the NVorbis package, MP3 through NLayer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity has no such class: it decodes audio natively through FMOD, while here every sample is
    /// decoded in managed code during the download handler's Receive, before the clip exists.
    /// </summary>
    internal static class AudioDecoder
    {
        internal static AudioClip Wav(byte[] bytes, string name)
        {
            if (bytes.Length < 12 || Tag(bytes, 0) != "RIFF" || Tag(bytes, 8) != "WAVE") throw new InvalidDataException("not a RIFF/WAVE file");
            int format = 0, channels = 0, rate = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Tag(bytes, pos);
                long size = BitConverter.ToUInt32(bytes, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    if (size < 16) throw new InvalidDataException("short fmt chunk");
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToUInt16(bytes, body + 2);
                    rate = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                    if (format == 0xFFFE && size >= 26) format = BitConverter.ToUInt16(bytes, body + 24);
                }
                else if (id == "data")
                {
                    if (channels <= 0 || rate <= 0) throw new InvalidDataException("data before fmt");
                    long count = Math.Min(size, bytes.Length - body);
                    return Pcm(bytes, body, (int)count, format, channels, rate, bits, name);
                }
                pos = (int)Math.Min(int.MaxValue, body + size + (size & 1));
            }
            throw new InvalidDataException("no data chunk");
        }

        static AudioClip Pcm(byte[] b, int start, int count, int format, int channels, int rate, int bits, string name)
        {
            int width = bits / 8;
            if (width <= 0 || (format == 1 && width > 4) || (format == 3 && width != 4 && width != 8) || (format != 1 && format != 3))
                throw new InvalidDataException("unsupported WAV encoding (format " + format + ", " + bits + " bits)");
            int frames = count / (width * channels);
            if (frames <= 0) throw new InvalidDataException("empty WAV data");
            var data = new float[frames * channels];
            for (int i = 0, p = start; i < data.Length; i++, p += width)
            {
                if (format == 3) data[i] = width == 4 ? BitConverter.ToSingle(b, p) : (float)BitConverter.ToDouble(b, p);
                else if (width == 1) data[i] = (b[p] - 128) / 128f;
                else if (width == 2) data[i] = BitConverter.ToInt16(b, p) / 32768f;
                else if (width == 3) data[i] = ((b[p] << 8 | b[p + 1] << 16 | b[p + 2] << 24) >> 8) / 8388608f;
                else data[i] = (float)(BitConverter.ToInt32(b, p) / 2147483648.0);
            }
            return AudioClip.FromInterleaved(name, data, channels, rate);
        }

        static string Tag(byte[] b, int at) { return Encoding.ASCII.GetString(b, at, 4); }

        internal static AudioClip Ogg(byte[] bytes, string name)
        {
            using (var reader = new NVorbis.VorbisReader(new MemoryStream(bytes), true))
                return Stream(reader.ReadSamples, reader.Channels, reader.SampleRate, name, "Vorbis");
        }

        internal static AudioClip Mp3(byte[] bytes, string name)
        {
            using (var reader = new NLayer.MpegFile(new MemoryStream(bytes)))
                return Stream(reader.ReadSamples, reader.Channels, reader.SampleRate, name, "MPEG");
        }

        /// <summary>Reads a decoder's interleaved samples to the end into one clip.</summary>
        static AudioClip Stream(Func<float[], int, int, int> readSamples, int channels, int rate, string name, string kind)
        {
            if (channels <= 0 || rate <= 0) throw new InvalidDataException("no " + kind + " stream");
            var all = new List<float>(4096);
            var buffer = new float[4096 * channels];
            int read;
            while ((read = readSamples(buffer, 0, buffer.Length)) > 0)
                for (int i = 0; i < read; i++) all.Add(buffer[i]);
            if (all.Count < channels) throw new InvalidDataException("empty " + kind + " stream");
            return AudioClip.FromInterleaved(name, all.ToArray(), channels, rate);
        }
    }
}
