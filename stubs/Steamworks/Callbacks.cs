// Stand-in for the Steamworks result code and the callback structs the scripts read.
namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }

    public struct UserStatsReceived_t { public EResult m_eResult; public CSteamID m_steamIDUser; }

    public struct UserStatsStored_t { public EResult m_eResult; }

    public struct UserAchievementStored_t
    {
        public string m_rgchAchievementName;
        public uint m_nCurProgress, m_nMaxProgress;
    }

    public struct GameOverlayActivated_t { public byte m_bActive; }

    public struct AvatarImageLoaded_t { public CSteamID m_steamID; public int m_iImage; }
}
