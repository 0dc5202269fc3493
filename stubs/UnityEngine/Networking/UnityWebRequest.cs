// Stand-in for UnityEngine.Networking's UnityWebRequest, its async operation and download handlers:
// only file:// URLs (and plain paths) are served, by reading the file; nothing goes over a network.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity's request also has method and responseCode, which are absent here, so a failure shows
    /// only through isNetworkError and error.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        bool sent, disposed;

        public UnityWebRequest(string url) { this.url = url; }
        internal UnityWebRequest(string url, DownloadHandler downloadHandler) : this(url) { this.downloadHandler = downloadHandler; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, new DownloadHandlerBuffer()); }

        /// <summary>Starts the request; it completes at the end of the current frame, as a real request never ends on the call.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ArgumentNullException("self", "The UnityWebRequest has already been disposed.");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            sent = true;
            var op = new UnityWebRequestAsyncOperation(this);
            Engine.AtEndOfFrame(() => { Complete(); op.Complete(); });
            return op;
        }

        void Complete()
        {
            if (disposed) return;
            byte[] bytes = null;
            string path = LocalPath(url);
            if (path != null)
            {
                try { bytes = File.ReadAllBytes(path); }
                catch (Exception) { bytes = null; }
            }
            isDone = true;
            // Any non-file URL and any missing or unreadable file get this same network error,
            // while Unity would fetch http and https URLs over the network.
            if (bytes == null)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
                return;
            }
            if (downloadHandler != null)
            {
                string problem = downloadHandler.Receive(bytes);
                if (problem != null) error = problem;
            }
        }

        /// <summary>The file a file:// URL (or a plain path) names; null for other schemes.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = url.Substring(7);
                if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring(9);
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);   // file:///C:/...
                if (!File.Exists(path))
                {
                    string unescaped = Uri.UnescapeDataString(path);
                    if (File.Exists(unescaped)) path = unescaped;
                }
                return path;
            }
            if (url.Contains("://")) return null;
            return path;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (downloadHandler != null) downloadHandler.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    /// <summary>
    /// Unity's DownloadHandler also has text; here only the raw bytes are kept.
    /// </summary>
    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;
        public byte[] data { get { return received; } }
        public string error { get; protected set; }

        /// <summary>Takes the downloaded bytes; returns an error message when they can't be used.</summary>
        internal virtual string Receive(byte[] bytes)
        {
            received = bytes;
            return null;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
