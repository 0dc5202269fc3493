// Stand-in for Steamworks.SteamRemoteStorage: the Steam Cloud as files in SteamCloud/ under persistentDataPath.
using System;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        public static string Folder { get { return Path.Combine(Application.persistentDataPath, "SteamCloud"); } }

        /// <summary>The file's path in the cloud folder, or null for a name that would leave it.</summary>
        static string PathOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string root = Path.GetFullPath(Folder) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, name));
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            string path = PathOf(pchFile);
            if (path == null || pvData == null || cubData < 0 || cubData > pvData.Length) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var f = File.Create(path)) f.Write(pvData, 0, cubData);
            return true;
        }

        /// <summary>Reads up to cubDataToRead bytes into pvData; gives the count read (0 when the file is missing).</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            string path = PathOf(pchFile);
            if (path == null || pvData == null || !File.Exists(path)) return 0;
            byte[] bytes = File.ReadAllBytes(path);
            int n = Math.Min(bytes.Length, Math.Min(cubDataToRead, pvData.Length));
            if (n <= 0) return 0;
            Array.Copy(bytes, pvData, n);
            return n;
        }

        public static bool FileExists(string pchFile) { string p = PathOf(pchFile); return p != null && File.Exists(p); }

        public static int GetFileSize(string pchFile) { return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0; }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile)) return false;
            File.Delete(PathOf(pchFile));
            return true;
        }
    }
}
