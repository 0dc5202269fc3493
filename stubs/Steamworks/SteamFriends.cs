// Stand-in for Steamworks.SteamUser, SteamFriends and SteamUtils: the local user's id, name, rich presence and a blank avatar.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(SteamClientSettings.userId); }
    }

    public static class SteamFriends
    {
        /// <summary>The rich presence set so far (key to value).</summary>
        public static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();

        public static string GetPersonaName() { return SteamClientSettings.personaName; }

        /// <summary>An empty value removes the key, as in Steam.</summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            if (string.IsNullOrEmpty(pchKey)) return false;
            if (string.IsNullOrEmpty(pchValue)) richPresence.Remove(pchKey);
            else richPresence[pchKey] = pchValue;
            return true;
        }

        /// <summary>The avatar's image handle; AvatarImageLoaded_t follows, as when Steam finishes loading it.</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
        {
            SteamAPI.Post(new AvatarImageLoaded_t { m_steamID = steamIDFriend, m_iImage = SteamUtils.AvatarImage });
            return SteamUtils.AvatarImage;
        }
    }

    public static class SteamUtils
    {
        internal const int AvatarImage = 1;
        const uint AvatarSize = 184;

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            bool known = iImage == AvatarImage;
            pnWidth = pnHeight = known ? AvatarSize : 0;
            return known;
        }

        /// <summary>Fills the buffer with the blank (opaque white) 184x184 RGBA avatar.</summary>
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            int size = (int)(4 * AvatarSize * AvatarSize);
            if (iImage != AvatarImage || pubDest == null || nDestBufferSize < size || pubDest.Length < size) return false;
            for (int i = 0; i < size; i++) pubDest[i] = 255;
            return true;
        }
    }
}
