// Stand-in for Steamworks.SteamUserStats: stats and achievements per name, stored in Steam/stats.txt under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly List<string> newlyAchieved = new List<string>();
        static string loadedFrom; // the persistentDataPath whose stats are in memory

        /// <summary>
        /// Stats and achievements are kept in this local text file, where Steam keeps them on its
        /// servers.
        /// </summary>
        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Steam", "stats.txt"); } }
        static bool Loaded { get { return loadedFrom != null && loadedFrom == Application.persistentDataPath; } }

        internal static void Unload() { loadedFrom = null; stats.Clear(); achieved.Clear(); newlyAchieved.Clear(); }

        static void Load()
        {
            Unload();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split(' ');
                    int v;
                    if (p.Length == 3 && p[0] == "stat" && int.TryParse(p[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) stats[p[1]] = v;
                    else if (p.Length == 2 && p[0] == "achv") achieved.Add(p[1]);
                }
            loadedFrom = Application.persistentDataPath;
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var lines = new List<string>();
            foreach (var s in stats) lines.Add("stat " + s.Key + " " + s.Value.ToString(CultureInfo.InvariantCulture));
            foreach (string a in achieved) lines.Add("achv " + a);
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Reads the stored stats (once per data folder) and raises UserStatsReceived_t.</summary>
        public static bool RequestCurrentStats()
        {
            if (!Loaded) Load();
            SteamAPI.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.GetSteamID() });
            return true;
        }

        /// <summary>False before RequestCurrentStats; then true, with 0 for a stat never set.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!Loaded || string.IsNullOrEmpty(pchName)) return false;
            // Any name reads as a stat here, and one never set gives 0, while Steam gives false
            // for a stat the app does not define.
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!Loaded || string.IsNullOrEmpty(pchName) || pchName.Contains(" ")) return false;
            // Any name without a space is accepted and created, while Steam rejects a stat the app
            // does not define.
            stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!Loaded || string.IsNullOrEmpty(pchName)) return false;
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!Loaded || string.IsNullOrEmpty(pchName) || pchName.Contains(" ")) return false;
            // An unknown name is created as a new achievement here, while Steam gives false for
            // one the app does not define.
            if (achieved.Add(pchName)) newlyAchieved.Add(pchName);
            return true;
        }

        /// <summary>Writes the stats file; raises UserStatsStored_t and a UserAchievementStored_t per achievement newly set.</summary>
        public static bool StoreStats()
        {
            if (!Loaded) return false;
            Save();
            SteamAPI.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            foreach (string a in newlyAchieved) SteamAPI.Post(new UserAchievementStored_t { m_rgchAchievementName = a });
            newlyAchieved.Clear();
            return true;
        }

        /// <summary>Clears the stats (and the achievements when asked) and writes the file at once.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!Loaded) Load();
            stats.Clear();
            if (bAchievementsToo) { achieved.Clear(); newlyAchieved.Clear(); }
            Save();
            return true;
        }
    }
}
