/*
 * Runs the song-selection menu. On a fresh launch it shows a timed loading panel while saves sync
 * from Steam or a fresh save loads; otherwise it loads the current save and starts music at once.
 * Community levels are parsed from the levels folder's text files into easy, medium and hard
 * lists. GenerateLevelButtons rebuilds the buttons for one difficulty, lighting stars from saved
 * scores and disabling levels that are empty or whose song file is missing. Save-load and save
 * events refresh the static unlock counters until a scene transition removes the handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using System.IO;
using UnityEngine.EventSystems;

public class SongsArray : MonoBehaviour 
{
	[Header("References")]
    [SerializeField] EventSystem eventSystem = null;
    [SerializeField] public NowPlaying nowPlaying = null;
    [SerializeField] SteamProfile steamProfile = null;
    [SerializeField] MainMenuScript mainMenuScript = null;
    public SteamSync steamSync;
	public Image loadingSongsPanel;
	public Image loadingSongsImage;
	public Color starLit;
	public Color starUnlit;
	public Transform songButtonsSizeFitter;
	public Transform songButton;
    [SerializeField] Animator[] EntryAnimButtons = null;
	
	[Header("Lists")]
	public Color[] difficultyColors;
	public Color disabledColor;
    [Space(5)]
    [Header("TabLevelNumbers")]
    public Text easyLvlCount;
    public Text mediumLvlCount;
    public Text hardLvlCount;
    /// <summary>
    /// These are statics shared across scenes; the three counters are copied from the current save
    /// data each time a save is loaded or written.
    /// </summary>
    public static Level currentLevel;
	public static int clearedSongs;
	public static int totalStars;
	public static int perfectSongs;

	Coroutine AnimSongButtonsCoroutine;
    /// <summary>
    /// Buttons made by the last GenerateLevelButtons call; the next call destroys them before
    /// building new ones.
    /// </summary>
    List<Button> activeButtons = new List<Button>();
    List<Level> lvlsCommunityEasy = new List<Level>();
    List<Level> lvlsCommunityMedium = new List<Level>();
    List<Level> lvlsCommunityHard = new List<Level>();

	void SetUnlockCounters()
	{
		// The counters are set first, so they are current when Unlock and SetSteamStats run.
		clearedSongs = Global.currentSaveData.clearedTotal;
		perfectSongs = Global.currentSaveData.perfects;
		totalStars = Global.currentSaveData.stars;
		mainMenuScript.Unlock();
		steamProfile.SetSteamStats();
	}

	void Unsubscribe()
	{
		SaveLoad.gameLoaded -= SetUnlockCounters;
		SaveLoad.gameSaved -= SetUnlockCounters;
		// The handler removes itself as well, so all three subscriptions made in Start end at the
		// transition.
		TransitionManager.OnTransitionStart -= Unsubscribe;
	}
	
	void Start()
	{
        currentLevel = new Level();

        // Asignar nombre y steamID al perfil
        steamProfile.SetSteamProfile();

		SaveLoad.gameLoaded += SetUnlockCounters;
		SaveLoad.gameSaved += SetUnlockCounters;
		TransitionManager.OnTransitionStart += Unsubscribe;

		// Within the first five seconds after the application starts, this counts as the first
		// entry to the menu and gets the loading panel and save sync. Later entries load the
		// current save and start music immediately.
		if (UnityEngine.Time.time <= 5)
		{
			//loadinPanel
			loadingSongsPanel.gameObject.SetActive(true);
			loadingSongsImage.gameObject.SetActive(true);
			loadingSongsImage.fillAmount = 0;
			StartCoroutine(FakeLoad());
			
			if (SteamManager.Initialized && SteamAPI.Init())
			{
				steamSync.CloudSync();	
			}
			else
			{
				Debug.Log("Steam not inicialized, loading fresh SaveData");
				// Setting syncEnded lets FakeLoad's wait loop finish without a cloud sync.
				SteamSync.syncEnded = true;
				SaveLoad.LoadChanges(Global.freshSaveData);
			}
		}
		else
		{
			eventSystem.sendNavigationEvents = true;
			SaveLoad.LoadChanges(Global.currentSaveData);
			nowPlaying.PlayRandom();
		}
        RefreshComunityLevelsLists();
    }

    void OnGUI()
    {
        GUI.Label(new Rect(5, Screen.height - 20, 300, 30), "Version: " + Application.version);
    }

    List<FileInfo> TxtFileInfos()
    {
        // Only the folder's top level is listed, and the extension test is case-sensitive, so a
        // file ending in .TXT is skipped.
        DirectoryInfo DirInf = new DirectoryInfo(Global.levelsPath);
        FileInfo[] tempTxtArray = DirInf.GetFiles();
        List<FileInfo> txtFiles = new List<FileInfo>();
        foreach (FileInfo f in tempTxtArray)
        {
            if (f.Extension == ".txt")
            {
                txtFiles.Add(f);
            }
        }
        return txtFiles;
    }
    
    List<FileInfo> SongFileInfos()
    {
        DirectoryInfo DirInf = new DirectoryInfo(Global.musicPath);
        FileInfo[] allFiles = DirInf.GetFiles();
        List<FileInfo> songFiles = new List<FileInfo>();
        Dictionary<string, FileInfo> repeatedFiles = new Dictionary<string, FileInfo>();
        // Three passes keep one file per base name, preferring .wav over .ogg and .ogg over .mp3;
        // given song.wav and song.mp3, only song.wav is returned. Removing the last four
        // characters strips the dot and the three-letter extension.
        foreach (FileInfo f in allFiles)
        {
            if (f.Extension == ".wav")
            {
                repeatedFiles.Add(f.Name.Remove(f.Name.Length - 4, 4), f);
            }
        }
        foreach (FileInfo f in allFiles)
        {
            if (f.Extension == ".ogg" && !repeatedFiles.ContainsKey(f.Name.Remove(f.Name.Length - 4, 4)))
            {
                repeatedFiles.Add(f.Name.Remove(f.Name.Length - 4, 4), f);
            }
        }
        foreach (FileInfo f in allFiles)
        {
            if (f.Extension == ".mp3" && !repeatedFiles.ContainsKey(f.Name.Remove(f.Name.Length - 4, 4)))
            {
                repeatedFiles.Add(f.Name.Remove(f.Name.Length - 4, 4), f);
            }      
        }
        foreach(KeyValuePair<string, FileInfo> kvp in repeatedFiles)
        {
            songFiles.Add(kvp.Value);
        }

        return songFiles;
    }

	IEnumerator FakeLoad()
	{
		// The panel catches UI raycasts during the load, so the menu behind it cannot be clicked.
		loadingSongsPanel.raycastTarget = true;
		int count = 0;
		// Integer Random.Range excludes the upper bound, so the bar fills in 9 to 14 steps of 0.1
		// seconds each.
		int total = Random.Range(09, 15);

		for (int index = 0; index < total; index++)
		{
			count++;
			loadingSongsImage.fillAmount = (float)count / (float)total;
			yield return new WaitForSeconds(Random.Range(0.10f, 0.10f));
		}

		foreach (Animator a in EntryAnimButtons)
		{
			if (a.transform.parent.gameObject.activeSelf)
			{
				a.SetTrigger("Exit");
			}
		}
		
		float spd = 0;
		float timeElapsed = 0f;
		// Waits until the sync has ended and at least two seconds have passed. The spinner speeds
		// up by 800 degrees per second each second, up to 5000, which takes about 6.25 seconds;
		// after the two-second minimum it turns at about 1600 degrees per second or more.
		while (!SteamSync.syncEnded || timeElapsed < 2f)
		{
			timeElapsed += Time.deltaTime;
			if (spd < 5000)
			{
				spd += 800 * Time.deltaTime;
				yield return null;
			}
			else
			{
				yield return null;
			}
			loadingSongsImage.transform.Rotate(new Vector3(0, 0, -spd * Time.deltaTime));
		}

		// Music and the entry animation start only after the localized text for the saved language
		// reports ready; the spinner keeps turning while it loads.
		LocalizationManager.instance.LoadLocalizedText(PlayerPrefs.GetInt("languagePref"));
		while (!LocalizationManager.instance.GetIsReady())
		{
			yield return null;
			loadingSongsImage.transform.Rotate(new Vector3(0, 0, -spd * Time.deltaTime));
		}
		
		nowPlaying.PlayRandom();

		loadingSongsPanel.CrossFadeAlpha(0, 2, true);
		loadingSongsImage.CrossFadeAlpha(0, 1, true);
		// Clearing raycastTarget lets clicks through while the panel is still fading out.
		loadingSongsPanel.raycastTarget = false;
		eventSystem.sendNavigationEvents = true;
		StartCoroutine(ButtonsEnter());

		// The fading image keeps spinning for 300 more frames, a count of frames rather than
		// seconds.
		for (int index = 0; index < 300; index++) 
		{
			loadingSongsImage.transform.Rotate(new Vector3(0, 0, -spd * Time.deltaTime));
			yield return null;
		}
	}

	IEnumerator ButtonsEnter()
	{
		// Buttons under an inactive parent are skipped without a delay, so only the visible ones
		// are staggered by 0.1 seconds.
		foreach (Animator anim in EntryAnimButtons)
		{
			if (anim.transform.parent.gameObject.activeSelf)
			{
				anim.SetTrigger("Enter");
                yield return new WaitForSeconds(0.10f);
            }
		}
	}

    public void RefreshComunityLevelsLists()
    {
        lvlsCommunityEasy.Clear();
        lvlsCommunityMedium.Clear();
        lvlsCommunityHard.Clear();

        List<FileInfo> TxtFiles = TxtFileInfos();

        // Each file is parsed by LevelLogic.ImportLevel. Exceptions it throws are caught, and that
        // file is left out with a warning.
        for (int txtIndex = 0; txtIndex < TxtFiles.Count; txtIndex++)
        {
            // The path is joined by plain concatenation, so Global.levelsPath must already end
            // with a separator.
            string fileDir = Global.levelsPath + TxtFiles[txtIndex].Name;
            string lines = File.ReadAllText(fileDir);

            Level newLvl = new Level();

            try
            {
                newLvl = LevelLogic.ImportLevel(TxtFiles[txtIndex].Name, lines);
            }
            catch
            {
                newLvl = null;
                Debug.LogWarning("Error reading level: " + TxtFiles[txtIndex].Name);
            }

            if(newLvl != null)
            {
                if (newLvl.difficulty == LevelDifficulty._easy)
                {
                    lvlsCommunityEasy.Add(newLvl);
                }
                else if (newLvl.difficulty == LevelDifficulty._medium)
                {
                    lvlsCommunityMedium.Add(newLvl);
                }
                else
                {
                    lvlsCommunityHard.Add(newLvl);
                }
            }
        }
    }

    public void GenerateLevelButtons(LevelDifficulty difficulty)
    {
        List<Level> lvlsCommunity = new List<Level>();
        Color uiColor = new Color();
        // An unknown difficulty keeps an empty list, so no buttons are built, but the tab counters
        // below are still refreshed. difficultyColors needs at least three entries.
        switch (difficulty)
        {
            case LevelDifficulty._easy:
                lvlsCommunity = lvlsCommunityEasy;
                uiColor = difficultyColors[0];
                break;
            case LevelDifficulty._medium:
                lvlsCommunity = lvlsCommunityMedium;
                uiColor = difficultyColors[1];
                break;
            case LevelDifficulty._hard:
                lvlsCommunity = lvlsCommunityHard;
                uiColor = difficultyColors[2];
                break;
            default:
                uiColor = difficultyColors[0];
                break;
        }

        int lvlCount = 0;

        int easyCount = lvlsCommunityEasy.Count;
        // D2 pads to at least two digits: 5 shows as 05, and 123 as 123.
        easyLvlCount.text = easyCount.ToString("D2");
        int mediumCount = lvlsCommunityMedium.Count;
        mediumLvlCount.text = mediumCount.ToString("D2");
        int hardCount = lvlsCommunityHard.Count;
        hardLvlCount.text = hardCount.ToString("D2");
        lvlCount = easyCount + mediumCount + hardCount;

        // The download hint appears only when no community level exists at all, the easy tab is
        // being built, and no other notification is showing.
        if(lvlCount == 0 && difficulty == LevelDifficulty._easy && NotificationManager.Instance.activeNotifications.Count == 0)
        {
            NotificationManager.Instance.Notify(NotifColors._purple, NotifSprites._discord,
                          "Download new levels from our Discord server!", 3, 1);       
        }

        // The animation coroutine enumerates activeButtons, so it is stopped before the list is
        // cleared; a list changed during a foreach throws on the next step.
        if (AnimSongButtonsCoroutine != null)
        {
            StopCoroutine(AnimSongButtonsCoroutine);
        }

        foreach(Button b in activeButtons)
        {
            Destroy(b.gameObject);
        }
        activeButtons.Clear();

        for (int i = 0; i < lvlsCommunity.Count; i++)
        {
            // Each button is a copy of the songButton template placed under the size fitter. It
            // must carry SongButtonCommunity, Button and Image components, and its first child
            // needs an Image.
            Transform newSong = Instantiate(songButton, songButtonsSizeFitter);
            SongButtonCommunity newSB = newSong.GetComponent<SongButtonCommunity>();
            Button newButton = newSB.GetComponent<Button>();

            activeButtons.Add(newButton);

            newSB.GetComponent<Image>().color = uiColor;
            newSB.transform.GetChild(0).GetComponent<Image>().color = uiColor;

            newSB.levelTitle.text = lvlsCommunity[i].title;
            newSB.levelAuthor.text = lvlsCommunity[i].author;
            newSB.songDuration.text = lvlsCommunity[i].songDuration;

            // A variable declared inside the loop is captured, so each listener gets its own
            // level. Setting type changes the shared Level object held in the list.
            Level level = lvlsCommunity[i];
            level.type = LevelType._community;
            newSong.GetComponent<Button>().onClick.AddListener(() => SongButtonCommunityListner(level));

            int comScore = 0;
            // Scores are looked up by level hash; a level with no saved score counts as 0 and
            // shows no stars.
            if (Global.currentSaveData.comHashTable.ContainsKey(lvlsCommunity[i].hash))
            {
                comScore = (int)Global.currentSaveData.comHashTable[lvlsCommunity[i].hash];
            }
            

            // Stars light from the top threshold down: a score of at least scoreStars2 but below
            // scoreStars3 lights the first two and leaves the third unlit.
            if (comScore >= Global.scoreStars3)
            {
                newSB.stars[0].color = starLit;
                newSB.stars[1].color = starLit;
                newSB.stars[2].color = starLit;
            }
            else if (comScore >= Global.scoreStars2)
            {
                newSB.stars[0].color = starLit;
                newSB.stars[1].color = starLit;
                newSB.stars[2].color = starUnlit;
            }
            else if (comScore >= Global.scoreStars1)
            {
                newSB.stars[0].color = starLit;
                newSB.stars[1].color = starUnlit;
                newSB.stars[2].color = starUnlit;
            }
            else
            {
                newSB.stars[0].color = starUnlit;
                newSB.stars[1].color = starUnlit;
                newSB.stars[2].color = starUnlit;
            }

            // A level with no pulses keeps its button, but it shows a red localized empty-level
            // title and cannot be clicked.
            if(lvlsCommunity[i].pulseList.Count <= 0)
            {
                newSB.levelTitle.text = "<color=red>" + LocalizationManager.instance.GetLocalizedValue("level_empty") + "</color>";
                newButton.interactable = false;
            }

            bool findSong = false;
            // The music folder is rescanned for every level and matched by exact file name,
            // extension included. Because SongFileInfos keeps one file per base name, a level
            // naming song.mp3 counts as missing when song.wav is also present.
            foreach (FileInfo f in SongFileInfos())
            {
                if (f.Name == lvlsCommunity[i].songFile)
                {
                    findSong = true;
                    break;
                }
            }
            if (!findSong)
            {
                Debug.LogWarning("Community SongButton Generation Error: Song not found!");
                newButton.interactable = false;
            }
        }

        MenuSFX.Instance.SetMute(true);

        // The first interactable button is selected while MenuSFX is muted; when no button is
        // interactable, nothing is selected.
        if (activeButtons.Count > 0)
        {
            for (int i = 0; i < activeButtons.Count; i++)
            {
                if (activeButtons[i].interactable)
                {
                    activeButtons[i].Select();
                    break;
                }
            }
        }

        MenuSFX.Instance.SetMute(false);

        AnimSongButtonsCoroutine = StartCoroutine(AnimSongButtons());
    }

    /// <summary>
    /// Plays each button's Enter trigger 0.05 seconds apart; every button copy needs an Animator.
    /// </summary>
    IEnumerator AnimSongButtons()
    {
        foreach(Button b in activeButtons)
        {
            b.GetComponent<Animator>().SetTrigger("Enter");
            yield return new WaitForSeconds(0.05f);
        }
    }

    void SongButtonCommunityListner(Level level)
    {
        mainMenuScript.ButtonCommunity(level);
    }
}
