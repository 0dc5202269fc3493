/*
 * Wraps Steam user stats and achievements for the game as a singleton that persists across scenes.
 * When Steam is initialized, it registers the stats callbacks and requests the current stats at
 * startup. Getters return null when the Steam call fails, and setters queue an upload through
 * StoreStats. That upload waits a second and is guarded by isStoring, so a burst of changes sends
 * one StoreStats request.
 */
using System.Collections;
using Steamworks;
using UnityEngine;


public class SteamStats : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; callers such as SkinScript reach the stats through it.
    /// </summary>
    public static SteamStats Instance { get; private set; }

    #region callbacks
    /// <summary>
    /// Kept in fields so the Steamworks.NET callback registrations stay referenced for as long as
    /// this object exists.
    /// </summary>
    private Callback<UserStatsReceived_t> userStatsRecived;
    private Callback<UserStatsStored_t>   userStatsStored;
    private Callback<UserAchievementStored_t>   userAchvStored;
    #endregion
    
    /// <summary>
    /// True from the moment a store is queued until Steam reports the result, or at once if
    /// StoreStats returns false.
    /// </summary>
    private bool isStoring;

    private void Awake()
    {
        //Singleton
        if (Instance == null)
        {
            // Keeps the first instance across scene loads; any later copy destroys its own
            // GameObject.
            DontDestroyOnLoad(transform);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    void OnEnable()
    {
        // Callbacks are registered only when Steam is running; otherwise none of the On...
        // handlers will run.
        if (SteamManager.Initialized && SteamAPI.Init())
        {
            //Set Callbacks
            Debug.Log("Stat Callbacks Set");
            userStatsRecived = Callback<UserStatsReceived_t>.Create(OnUserStatsRecived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchvStored = Callback<UserAchievementStored_t>.Create(OnUserAchvStored);
        }
    }

    private void Start()
    {
        if (SteamManager.Initialized && SteamAPI.Init())
        {
            //Launch the basic functions to retireve the user stats
            RetrieveStats();
        }
    }

    /// <summary>
    /// Retrieves stats from Steam.
    /// This will cause an update.
    /// </summary>
    public void RetrieveStats()
    {
        Debug.Log("Retrieving Stats Called ==>");
        // Asynchronous: the answer arrives later through OnUserStatsRecived.
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// This is called when an update is called. (RetrieveStats)
    /// </summary>
    private void OnUserStatsRecived(UserStatsReceived_t result)
    {
        if (result.m_eResult == EResult.k_EResultFail)
        {
            Debug.LogWarning("Stats Recived Callback <== " + result.m_eResult + ": Fail or user have no stats");
        }
        else
        {
            Debug.Log("Stats Recived Callback <== " + result.m_eResult + ": If k_EREsultOK then it's retrived");
        }
    }

    /// <summary>
    /// Clears the flag so the next StoreStats call sends again; a store call that fails, and so
    /// brings no callback, clears it at once.
    /// </summary>
    private void OnUserStatsStored(UserStatsStored_t result)
    {
        isStoring = false;
        if (result.m_eResult == EResult.k_EResultFail)
        {
            Debug.LogWarning("Stats Stored Callback <== " + result.m_eResult + ": Storation failed");
        }
        else
        {
            Debug.Log("Stats Stored Callback <== " + result.m_eResult + ": If k_EREsultOK then it's stored");
        }
    }

    private void OnUserAchvStored(UserAchievementStored_t result)
    {
        Debug.Log("Achv Stored Callback <== " + result.m_rgchAchievementName + ": " +result.m_nCurProgress +"/"+ result.m_nMaxProgress);
    }

    /// <summary>
    /// Stores all stats.
    /// </summary>
    public void StoreStats()
    {
        StartCoroutine(StoreStatsCorou());
    }

    /// <summary>
    /// Calls that arrive while isStoring is set are dropped. For example, a SetAchv followed by a
    /// SetStat within the one-second wait ends in a single upload of both changes.
    /// </summary>
    IEnumerator StoreStatsCorou()
    {
        if (!isStoring) {
            isStoring = true;
            // Real time, so a paused Time.timeScale doesn't hold the upload back.
            yield return new WaitForSecondsRealtime(1f);
            Debug.Log("Storing Stats Called ==>");
            isStoring = SteamUserStats.StoreStats();
        }
    }
    
    /// <summary>
    /// Returns null rather than 0 on failure so callers can tell "no answer" from a zero stat.
    /// </summary>
    public int? GetStat(SteamEnumStats stat)
    {
        
            int data;
            // The Steam API name is the enum member's name, so the member names must match the
            // names configured on Steam.
            if (SteamUserStats.GetStat(stat.ToString(), out data))
            {
                Debug.Log("Get Stat "+ stat +": " + data);
                return data;
            }
            else
            {
                Debug.LogWarning("Get Stat call unsuccessful");
                return null;
                
            }
    }

    public bool? GetAchv(SteamEnumAchv achv)
    {
        
        bool data;
        if (SteamUserStats.GetAchievement(achv.ToString(), out data))
        {
            Debug.Log("Get Achv "+ achv +": " + data);
            return data;
        }
        else
        {
            Debug.LogWarning("Get Achv call unsuccessful");
            return null;
                
        }
    }

    /// <summary>
    /// Sets a stat.
    /// Stores the stats when the stat was set.
    /// </summary>
    /// <param name="stat">Stat name. </param>
    /// <param name="value">Value to Set.</param>
    /// <returns>Whether the stat was set.</returns>
    public bool SetStat(SteamEnumStats stat, int value)
    {
        bool success = SteamUserStats.SetStat(stat.ToString(), value);

        if (success)
        {
            Debug.Log("SetStat "+ stat + " with value "+value+ " was successful");
            StoreStats();
        }
        else
        {
            Debug.LogWarning("SetStat "+ stat + " with value "+value+ " was unsuccessful");
        }
        return success;
        
    }

    /// <summary>
    /// Marks the achievement unlocked locally and, on success, queues an upload through StoreStats.
    /// </summary>
    public bool SetAchv(SteamEnumAchv achv)
    {
        bool success = SteamUserStats.SetAchievement(achv.ToString());
        if (success)
        {
            Debug.Log("SetAchievement "+ achv +" was successful");
            StoreStats();
        }
        else
        {
            Debug.Log("SetAchievement "+ achv +" was unsuccessful");
        }
        return success;
    }

    /// <summary>
    /// Uses a query for the basic achievement as a probe; only whether the call succeeds matters,
    /// and the returned flag is ignored.
    /// </summary>
    public bool CheckConnection()
    {
        bool data;
        if (SteamUserStats.GetAchievement(SteamEnumAchv.API_achv_basic.ToString(), out data))
        {
            return true;
        }
        return false;
    }
}
