/*
 * Fills a profile card with the Steam persona name, the player's avatar, and localized counts of
 * cleared songs, perfect songs and stars. SetSteamProfile drives the card: the stats are written
 * half a second later and rewritten on each language change until the next transition ends, while
 * a coroutine fetches the avatar. OnEnable registers the avatar-loaded callback. The coroutine
 * polls that callback's flag, then reads the image as RGBA bytes and turns it into a sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SteamProfile : MonoBehaviour
{
    [Header("Profile Card")]
    [SerializeField] private Image steamImage;
    [SerializeField] private Text steamName;
    [SerializeField] private Text clearedText;
    [SerializeField] private Text perfectText;
    [SerializeField] private Text starsText;

    private uint width, height;
    private Texture2D fetchedAvatar;
    private int avatarInt;

    /// <summary>
    /// The sprite is cut from this fixed 184 by 184 area, starting at the texture's lower-left
    /// corner and centred by the pivot.
    /// </summary>
    private Rect rect = new Rect(0, 0, 184, 184);
    private Vector2 pivot = new Vector2(0.5f, 0.5f);

    private Steamworks.Callback<Steamworks.AvatarImageLoaded_t> avatarRetrievedCallback;
    private bool avatarRetrieved = false;

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            if (Steamworks.SteamAPI.Init())
            {
                Debug.Log("SteamProfile Callbacks Set");
                avatarRetrievedCallback = Steamworks.Callback<Steamworks.AvatarImageLoaded_t>.Create(OnAvatarRetrieve);
            }
        }
    }

    public void SetSteamStats()
    {
        clearedText.text = LocalizationManager.instance.GetLocalizedValue("profile_cleared") + ": " + SongsArray.clearedSongs.ToString();
        perfectText.text = LocalizationManager.instance.GetLocalizedValue("profile_perfect") + ": " + SongsArray.perfectSongs.ToString();
        starsText.text = LocalizationManager.instance.GetLocalizedValue("profile_stars") + ": " + SongsArray.totalStars.ToString();
    }
    void UnsuscribeSetSteamStats()
    {
        LocalizationManager.OnLanguageChange -= SetSteamStats;
        // This handler also removes itself, so both subscriptions last for exactly one transition
        // end.
        TransitionManager.OnTransitionEnd -= UnsuscribeSetSteamStats;
    }

    public void SetSteamProfile()
    {
        Invoke("SetSteamStats", 0.5f);
        LocalizationManager.OnLanguageChange += SetSteamStats;
        TransitionManager.OnTransitionEnd += UnsuscribeSetSteamStats;

        if (SteamManager.Initialized)
        {
            if (Steamworks.SteamAPI.Init())
            {
                StartCoroutine(FetchProfileImage());

                //Set Steam Name
                steamName.text = Steamworks.SteamFriends.GetPersonaName();
            }
        }
    }

    void OnAvatarRetrieve(Steamworks.AvatarImageLoaded_t result)
    {
        avatarRetrieved = true;
    }

    private IEnumerator FetchProfileImage()
    {
        avatarInt = Steamworks.SteamFriends.GetLargeFriendAvatar(Steamworks.SteamUser.GetSteamID());

        bool retried = false;
        int attemps = 0;

        // Waits up to ten half-second steps, about 5 s of real time, for the callback flag. If the
        // flag is already set, the loop is skipped and the first handle is kept.
        while (!avatarRetrieved && attemps < 10)
        {
            retried = true;
            attemps += 1;

            yield return new WaitForSecondsRealtime(0.5f);
        }

        // After any wait, the handle is asked for again, so a handle that arrives late replaces
        // the first answer.
        if (retried)
        {
            avatarInt = Steamworks.SteamFriends.GetLargeFriendAvatar(Steamworks.SteamUser.GetSteamID());
        }

        //Set profile pic
        if (avatarInt > 0)
        {
            if (Steamworks.SteamUtils.GetImageSize(avatarInt, out width, out height))
            {
                // Four bytes per pixel, so a 184 by 184 avatar needs 135,424 bytes.
                byte[] buffer = new byte[4 * (int)width * (int)height];
                Steamworks.SteamUtils.GetImageRGBA(avatarInt, buffer, 4 * (int)width * (int)height);

                // Steam gives the rows top to bottom and the texture takes them bottom to top.
                byte[] flipped = new byte[buffer.Length];
                for (int row = 0; row < (int)height; row++)
                {
                    // Source row r lands at row height-1-r. With a height of 2, row 0 moves to
                    // offset 4·width and row 1 moves to offset 0.
                    System.Array.Copy(buffer, row * 4 * (int)width, flipped, ((int)height - 1 - row) * 4 * (int)width, 4 * (int)width);
                }

                fetchedAvatar = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
                fetchedAvatar.LoadRawTextureData(flipped);
                fetchedAvatar.Apply();

                steamImage.sprite = Sprite.Create(fetchedAvatar, rect, pivot);
                // A white tint shows the avatar in its own colours.
                steamImage.color = Color.white;
            }
        }
    }
}
