// Stand-in for Steamworks.CSteamID: a plain serializable 64-bit user id (it is written into the save file).
using System;

namespace Steamworks
{
    [Serializable]
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object obj) { return obj is CSteamID && Equals((CSteamID)obj); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override string ToString() { return m_SteamID.ToString(); }
    }
}
