using System.Collections;
using System.IO;
using UnityEngine;

public class Global : MonoBehaviour {

    // the instance to this singleton class
    public static Global Instance { get; private set; }

    // path where users save data to
    public static string persistentFolder;
    public static string saveFile;
    public static string saveFilePath;

    public static string versionCheckerFilePath;

    // score required to get certain star rankings

    public static float scoreStarsPerfect = 1000000f;
    /// <summary>
    /// These thresholds run downward from the perfect score of 1000000, and each is below the one
    /// above it.
    /// </summary>
    public static float scoreStars3 = 900000f;
    public static float scoreStars2 = 750000f;
    public static float scoreStars1 = 500000f;

    // file paths
    public static string languagesPath;
    public static string levelsPath;
    public static string musicPath;

    // seed that is default if no entry found
    public static SaveData freshSaveData;

    // seed that can be used as a backup if anything goes wrong and for values smaller than static default
    public static SaveData currentSaveData;

    public static Steamworks.CSteamID userID;

    #region Startup
    /// <summary>
    /// Called when script is loaded.
    /// </summary>
    private void Awake()
    {
        // Only the first instance survives scene loads, and any later copy destroys its own
        // object.
        if (Instance == null)
        {
            DontDestroyOnLoad(transform);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called after awake.
    /// </summary>
    private void OnEnable()
    {
        // A later copy, which Awake is destroying, leaves the statics of the first one as they are.
        if (Instance != this) { return; }

        Debug.Log("Globals Set");

        // Runs on every enable of the first instance, so the paths and saves are reset each time.
        // SetGlobals must run first because CheckDirectories reads the paths it sets.
        SetGlobals();
        CheckDirectories();
    }

    /// <summary>
    /// Set static global values.
    /// </summary>
    private void SetGlobals()
    {

        // Because of short-circuiting, SteamAPI.Init is only called once SteamManager reports it
        // is initialized.
        if (SteamManager.Initialized && Steamworks.SteamAPI.Init())
        {
            userID = Steamworks.SteamUser.GetSteamID();
        }
        else
        {
            // An ID of 0 means no store account was read.
            userID.m_SteamID = 0;
        }

        saveFile = "SaveFile.bsav";

        persistentFolder = Application.persistentDataPath;

        saveFilePath = persistentFolder + "/" + saveFile;

        versionCheckerFilePath = persistentFolder + "/LastVersion.txt";

        // get path to main Beats! folder.
        languagesPath = (Directory.GetParent(Application.dataPath)) + "/Lang/";
        levelsPath = (Directory.GetParent(Application.dataPath)) + "/Levels/";
        musicPath = (Directory.GetParent(Application.dataPath)) + "/Music/";

        Hashtable communityBest = new Hashtable();
        Hashtable officialBest = new Hashtable();
        // Both saves are built from the same two Hashtable objects.
        freshSaveData = new SaveData(communityBest, officialBest, SkinName.Classic, SkinName.Classic, SkinName.Classic, 0, 0, 0, 0, 0, 0, userID, string.Empty);
        currentSaveData = new SaveData(communityBest, officialBest, SkinName.Classic, SkinName.Classic, SkinName.Classic, 0, 0, 0, 0, 0, 0, userID, string.Empty);
    }

    /// <summary>
    /// Check if directories exist. Create them if they don't.
    /// </summary>
    private void CheckDirectories()
    {
        // Only the level and music folders are created here. The language folder is not.
        if (!Directory.Exists(levelsPath))
        {
            Directory.CreateDirectory(levelsPath);
        }

        if (!Directory.Exists(musicPath))
        {
            Directory.CreateDirectory(musicPath);
        }
    }
    #endregion
}
