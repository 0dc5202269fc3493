// Stand-in for the Steamworks.NET SteamManager component (global namespace): reports Steam as running and pumps callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    /// <summary>True while SteamClientSettings.running (the default), whether or not a SteamManager object exists.</summary>
    public static bool Initialized { get { return SteamClientSettings.running; } }

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update() { SteamAPI.RunCallbacks(); }
}
