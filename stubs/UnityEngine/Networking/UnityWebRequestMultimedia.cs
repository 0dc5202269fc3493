// Stand-in for UnityEngine.Networking.UnityWebRequestMultimedia and DownloadHandlerAudioClip: the file's
// bytes are decoded into an AudioClip (WAV by a small reader here, OGG Vorbis through NVorbis, MP3 through NLayer).
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip(uri, audioType));
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        readonly AudioType type;
        AudioClip clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { uri = url; type = audioType; }

        /// <summary>The decoded clip; null when the data could not be decoded (the error was logged).</summary>
        public AudioClip audioClip { get { return clip; } }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (www == null) throw new ArgumentNullException("www");
            var handler = www.downloadHandler as DownloadHandlerAudioClip;
            // Unity also throws while the request is unfinished; this stub checks only the handler
            // type, so before completion it returns null.
            if (handler == null) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            return handler.audioClip;
        }

        internal override string Receive(byte[] bytes)
        {
            base.Receive(bytes);
            string name = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(uri ?? string.Empty));
            try
            {
                switch (type)
                {
                    case AudioType.WAV: clip = AudioDecoder.Wav(bytes, name); break;
                    case AudioType.OGGVORBIS: clip = AudioDecoder.Ogg(bytes, name); break;
                    case AudioType.MPEG: clip = AudioDecoder.Mp3(bytes, name); break;
                    // AIFF, which Unity can decode, fails here like every type but these three.
                    default: throw new InvalidDataException("Unsupported file or audio format.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error: Cannot create FMOD::Sound instance for clip \"" + name + "\" (FMOD error: Unsupported file or audio format. ) [" + e.Message + "]");
                clip = null;
                error = "Failed to decode audio";
                return error;
            }
            return null;
        }
    }
}
