// Jobs 5-12 and 14: the main menu as the host builds it, driven through its wired UI and the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Drives the main menu scene end to end through its own controls. Each test boots a fresh
    /// world in a new data folder and lets a setup callback write level files, music and progress
    /// into it. Menu then saves that progress, loads the MainMenu scene and waits out the loading
    /// screen. The tests press the menu's toggles, buttons, sliders and input fields, advance
    /// frames with Engine.Step, Engine.RunSeconds or World.RunUntil, and read private fields by
    /// name through F and Child, so a renamed field fails only at run time. Every test calls
    /// World.NoErrors at some point.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Night Drive's level hash: its title, song name, artist and author run together. Saved
        /// scores in comHashTable are keyed by it, so changing any of those four values in
        /// LevelText breaks the score lookups.
        /// </summary>
        const string DriveHash = "Night DriveDriveThe BandAna";

        /// <summary>
        /// Only the title, song file, difficulty word and the pulse lines after EnemiesSpawn vary.
        /// Song name, artist and author stay Drive, The Band and Ana, so only the title "Night
        /// Drive" yields DriveHash. BPM 120, BeatDelay 0.5 and BeatOffset 20 are the values the
        /// metronome checks depend on.
        /// </summary>
        static string LevelText(string title, string song, string difficulty, string pulses)
        {
            return "Title: " + title + "\nAuthor: Ana\nSongFile: " + song + "\nSongName: Drive\nSongArtist: The Band\nDuration: 0:06\n" +
                "BeatDelay: 0.5\nBeatOffset: 20\nBPM: 120\nDificulty: " + difficulty + "\nCaveSpeed: 30\nCaveTypes: 0\nCaveParticles: 0\nEnemiesSpawn:\n" + pulses;
        }

        /// <summary>A 16-bit mono WAV of a 440 Hz tone.</summary>
        static void Wav(string path, float seconds) { World.Wav(path, seconds, 22050); }

        /// <summary>Boots, lets the setup write the data folder and the save, loads the menu and waits out its loading screen.</summary>
        static MainMenuScript Menu(Action<string> setup)
        {
            // World.Start hands back the new data folder, and setup writes into it before the menu
            // scene exists.
            string folder = World.Start();
            if (setup != null) setup(folder);
            // Saving after setup puts setup's changes to Global.currentSaveData into the save
            // file, not only into the copy in memory.
            SaveLoad.Save(Global.currentSaveData, Global.saveFilePath);
            SceneManager.LoadScene("MainMenu");
            var songs = Object.FindObjectOfType<SongsArray>();
            // The menu counts as ready once the loading panel's image stops catching raycasts,
            // with at most 5 seconds of frames allowed. songs is looked up right after LoadScene,
            // and the lambda reads that same instance on every frame.
            World.RunUntil(() => !songs.loadingSongsPanel.raycastTarget, 5f);
            return Object.FindObjectOfType<MainMenuScript>();
        }

        /// <summary>
        /// Reads the named field through the host's Get and casts it. The cast throws if the field
        /// holds another type, and a null value cast to a struct such as Color throws as well.
        /// </summary>
        static T F<T>(object owner, string field) { return (T)owner.Get(field); }

        /// <summary>A component on a named object under root, active or not.</summary>
        static T Child<T>(object owner, string panel, string name) where T : Component
        {
            // Passing true includes inactive children and the panel's own transform in the search.
            // First throws when no object has that name, and the first match wins when names
            // repeat. GetComponent returns null if the match has no T.
            return F<GameObject>(owner, panel).GetComponentsInChildren<Transform>(true).First(t => t.name == name).GetComponent<T>();
        }

        static SongButtonCommunity[] CommunityButtons(MainMenuScript menu)
        {
            // Passing true also counts buttons that sit on inactive objects, not only the ones
            // shown.
            return F<GameObject>(menu, "communityButtonsPanel").GetComponentsInChildren<SongButtonCommunity>(true);
        }

        /// <summary>The community list with Night Drive (its song in Music/: a WAV tone, or the MP3 test tone; 800,000 points saved), then its details.</summary>
        static MainMenuScript OpenNightDrive(string song = "drive.wav")
        {
            MainMenuScript menu = Menu(folder =>
            {
                // A name ending in .mp3 copies the prebuilt tone from the Data folder next to the
                // test binaries. Any other name gets a generated 6-second WAV, which matches the
                // level's Duration of 0:06.
                if (song.EndsWith(".mp3")) File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "tone.mp3"), Path.Combine(folder, "Music", song));
                else Wav(Path.Combine(folder, "Music", song), 6f);
                // The pulse text gives Night Drive three pulses over two lines, so the level is
                // neither empty nor disabled.
                File.WriteAllText(Path.Combine(folder, "Levels", "drive.txt"), LevelText("Night Drive", song, "Easy", "8 1a 5c\n12 9m"));
                // 800,000 points under DriveHash; the details panel later shows this as the best
                // score with two of three stars lit.
                Global.currentSaveData.comHashTable[DriveHash] = 800000;
                // Five clears are what make the community toggle show. The editor lock test shows
                // it hidden at four clears and shown at five.
                Global.currentSaveData.clearedTotal = 5;
            });
            // Turning the toggle on builds the community list from the level files.
            F<Toggle>(menu, "buttonCoLevels").isOn = true;
            // Single throws unless the list holds exactly one button, and clicking that button
            // opens Night Drive's details.
            CommunityButtons(menu).Single().GetComponent<Button>().onClick.Invoke();
            return menu;
        }

        [Fact]
        public void CommunityListShowsLevelsFromFilesWithStarsAndDisablesEmptyOrSonglessOnes()
        {
            // Captured inside setup so the test can empty the same folder later.
            string levels = null;
            MainMenuScript menu = Menu(folder =>
            {
                levels = Path.Combine(folder, "Levels");
                Wav(Path.Combine(folder, "Music", "drive.wav"), 1f);
                File.WriteAllText(Path.Combine(levels, "drive.txt"), LevelText("Night Drive", "drive.wav", "Easy", "8 1a 5c\n12 9m"));
                // Its song file is not in Music, so its button is disabled and a song-not-found
                // warning is logged.
                File.WriteAllText(Path.Combine(levels, "lost.txt"), LevelText("Lost", "gone.ogg", "Easy", "4 2b"));
                // A level with no pulse lines is listed as an empty level and stays disabled.
                File.WriteAllText(Path.Combine(levels, "blank.txt"), LevelText("Blank", "drive.wav", "Easy", ""));
                // Hard difficulty, so it appears only under the hard tab and in the hard count.
                File.WriteAllText(Path.Combine(levels, "steep.txt"), LevelText("Steep", "drive.wav", "Hard", "4 1a"));
                // A file that stops after its title cannot be read. Its name is logged and it gets
                // no button.
                File.WriteAllText(Path.Combine(levels, "broken.txt"), "Title: Broken\n");
                // Not a .txt file, so no button in either tab comes from it.
                File.WriteAllText(Path.Combine(levels, "notes.md"), "not a level");
                Global.currentSaveData.comHashTable[DriveHash] = 800000;
                Global.currentSaveData.clearedTotal = 5;
            });
            var songs = Object.FindObjectOfType<SongsArray>();
            Toggle community = F<Toggle>(menu, "buttonCoLevels");
            // Five clears make the toggle's parent active from the start.
            Assert.True(community.transform.parent.gameObject.activeSelf);
            community.isOn = true;
            Engine.Step();

            SongButtonCommunity[] easy = CommunityButtons(menu);
            // Three easy buttons: Night Drive, Lost and Blank. The counts are two-digit strings,
            // such as 3 shown as "03".
            Assert.Equal(3, easy.Length);
            Assert.Equal("03", songs.easyLvlCount.text);
            Assert.Equal("01", songs.hardLvlCount.text);
            SongButtonCommunity drive = easy.Single(b => b.levelTitle.text == "Night Drive");
            Assert.True(drive.GetComponent<Button>().interactable);
            Assert.Equal("Ana", drive.levelAuthor.text);
            // 800,000 saved points light the first two stars and leave the third unlit.
            Assert.Equal(new[] { songs.starLit, songs.starLit, songs.starUnlit }, drive.stars.Select(s => s.color));
            // The first child's image takes difficultyColors[0], the Easy color.
            Assert.Equal(songs.difficultyColors[0], drive.transform.GetChild(0).GetComponent<Image>().color);
            Assert.False(easy.Single(b => b.levelTitle.text == "Lost").GetComponent<Button>().interactable);
            // The empty level's title is replaced by a red rich-text label.
            Assert.False(easy.Single(b => b.levelTitle.text == "<color=red>Empty level</color>").GetComponent<Button>().interactable);
            // Both warnings are looked up in Debug.history exactly as logged, including the
            // prefix.
            Assert.Contains("Warning: Error reading level: broken.txt", Debug.history);
            Assert.Contains("Warning: Community SongButton Generation Error: Song not found!", Debug.history);

            // The hard tab rebuilds the list with only Steep.
            F<Button>(menu, "hardTab").onClick.Invoke();
            Engine.Step();
            Assert.Equal("Steep", CommunityButtons(menu).Single().levelTitle.text);

            // Reopened with no level files: an empty list and a pointer to where levels come from.
            community.isOn = false;
            // The files are deleted while the toggle is off, so turning it back on reads an empty
            // folder.
            foreach (string f in Directory.GetFiles(levels)) File.Delete(f);
            community.isOn = true;
            Engine.Step();
            Assert.Empty(CommunityButtons(menu));
            Assert.Equal("00", songs.easyLvlCount.text);
            // An empty list raises exactly one notification; Single fails if there are none or
            // several.
            Assert.Equal("Download new levels from our Discord server!", NotificationManager.Instance.activeNotifications.Single().GetComponentInChildren<Text>().text);
            World.NoErrors();
        }

        [Fact]
        public void OfficialListIsLockedByStarsAndShowsDetailsOfAnUnlockedLevel()
        {
            MainMenuScript menu = Menu(folder =>
            {
                // Four stars unlock the first two easy official levels but not the third.
                Global.currentSaveData.stars = 4;
                // A score of 950,000 for the first easy official level, which lights all three of
                // its stars.
                Global.currentSaveData.ofiHashTable["First FlightMorning EnginesHouse BandOfficial"] = 950000;
            });
            F<Toggle>(menu, "buttonLevels").isOn = true;
            GameObject easyPanel = F<GameObject>(menu, "ofiEasyButtonsPanel");
            SongButtonOfficial[] easy = easyPanel.GetComponentsInChildren<SongButtonOfficial>();
            Assert.True(easyPanel.activeSelf);
            Assert.Equal("03", Object.FindObjectOfType<SongsArray>().easyLvlCount.text);
            Assert.Equal(new[] { true, true, false }, easy.Select(b => b.unlocked));
            Assert.True(easy[0].stars.All(s => s.color == easy[0].starLit));
            Assert.True(easy[2].lockedPanel.activeSelf && !easy[2].unlockedPanel.activeSelf);

            easy[2].GetComponent<Button>().onClick.Invoke();
            Assert.True(F<GameObject>(menu, "levelDetailsLockedPanel").activeSelf);
            // Four stars held plus the two still needed means the third easy level needs six.
            Assert.Equal("2 Additional Stars Needed", F<Text>(menu, "levelDetailsLockedStarsNeeded").text);

            easy[1].GetComponent<Button>().onClick.Invoke();
            // Half a second lets the details panel open and the preview start.
            Engine.RunSeconds(0.5f);
            Assert.True(F<GameObject>(menu, "levelDetailsUnlockedPanel").activeSelf);
            Assert.Equal("Lane Runner", F<Text>(menu, "levelDetailsLevelName").text);
            Assert.Equal("Nine Lanes", F<Text>(menu, "levelDetailsSongName").text);
            // No score is saved for this level, so the best score reads 0.
            Assert.Equal("0", F<Text>(menu, "levelDetailsBestScore").text);
            Assert.Same(easy[1].song, SongsArray.currentLevel.song);
            Assert.Equal(LevelType._official, SongsArray.currentLevel.type);
            // The metronome takes this official level's BPM of 110.
            Assert.Equal(110.0, Object.FindObjectOfType<MetronomePro>().Bpm);

            F<Button>(menu, "hardTab").onClick.Invoke();
            Assert.True(F<GameObject>(menu, "ofiHardButtonsPanel").activeSelf && !easyPanel.activeSelf);
            // With four stars, no hard official level is unlocked.
            Assert.True(F<GameObject>(menu, "ofiHardButtonsPanel").GetComponentsInChildren<SongButtonOfficial>().All(b => !b.unlocked));
            World.NoErrors();
        }

        [Fact]
        public void CommunityLevelDetailsPlayItsSongFromMusicWithTheMetronomeAtItsBpm()
        {
            MainMenuScript menu = OpenNightDrive();
            var metronome = Object.FindObjectOfType<MetronomePro>();
            AudioSource source = metronome.songAudioSource;
            // The clip's name is the file name without its extension. The test waits up to a
            // second for it to play.
            World.RunUntil(() => source.isPlaying && source.clip.name == "drive", 1f);
            Engine.RunSeconds(0.2f);

            Assert.Equal("Night Drive", F<Text>(menu, "levelDetailsLevelName").text);
            // The length text comes straight from the level file's Duration line.
            Assert.Equal("0:06", F<Text>(menu, "levelDetailsSongLength").text);
            // N0 uses the current culture's group separator, so the expected text is built the
            // same way rather than written out.
            Assert.Equal(800000.ToString("N0"), F<Text>(menu, "levelDetailsBestScore").text);
            Assert.Equal(new[] { true, true, false }, F<Image[]>(menu, "levelDetailsStars").Select(s => s.color == F<Color>(menu, "levelDetailsStarsLit")));
            // The bars are read from a private list, and at least one must have grown taller from
            // the playing song.
            var bars = F<List<RectTransform>>(Object.FindObjectOfType<InfoPanelVerticalBarras>(), "verticalBarras");
            Assert.Contains(bars, b => b.sizeDelta.y > 0f);
            Assert.All(bars, b => Assert.Equal(0.5f, b.sizeDelta.x));
            Assert.Same(source.clip, SongsArray.currentLevel.song);
            Assert.Equal(120.0, metronome.Bpm);
            // 520 ms is BeatDelay 0.5 s taken as 500 ms plus BeatOffset 20. The first tick time is
            // the same offset in seconds, 0.52, compared to 6 decimal places.
            Assert.Equal(520.0, metronome.OffsetMS);
            Assert.Equal(0.52, metronome.songTickTimes[0], 6);

            int ticks = 0;
            metronome.onTick.AddListener(() => ticks++);
            Engine.RunSeconds(1.5f);
            // At 120 BPM a beat falls every 0.5 s, so 1.5 s holds about three ticks. The range 2
            // to 4 allows for where frame edges fall.
            Assert.InRange(ticks, 2, 4);
            // The tone raises the sound-wave cube of its band.
            Assert.Contains(F<List<Transform>>(Object.FindObjectOfType<MainMenuSoundWaves>(), "cubes"), c => c.localScale.y > 0.01f);
            World.NoErrors();

            // An official level chosen while the community song still loads keeps its own song.
            SongButtonOfficial first = F<GameObject>(menu, "ofiEasyButtonsPanel").GetComponentsInChildren<SongButtonOfficial>(true)[0];
            // The button comes from the official panel, which is not open, so it is found with
            // inactive objects included.
            first.DependencyCheck();
            // The community click and the official click happen in the same frame, before the
            // community song has loaded. After 0.5 s, both the current level and the playing clip
            // must be the official song.
            CommunityButtons(menu).Single().GetComponent<Button>().onClick.Invoke();
            first.GetComponent<Button>().onClick.Invoke();
            Engine.RunSeconds(0.5f);
            Assert.Same(first.song, SongsArray.currentLevel.song);
            Assert.Same(first.song, source.clip);
        }

        [Fact]
        public void AnMp3LevelsPreviewPlaysItsSongWithTheMetronomeAtItsBpm()
        {
            OpenNightDrive("drive.mp3");
            var metronome = Object.FindObjectOfType<MetronomePro>();
            AudioSource source = metronome.songAudioSource;
            // An MP3 gets up to 2 s to start, twice the time allowed for the WAV.
            World.RunUntil(() => source.isPlaying && source.clip.name == "drive", 2f);
            // The decoded clip reports 16,000 Hz, unlike the 22,050 Hz generated WAVs.
            Assert.Equal(16000, source.clip.frequency);
            Assert.Same(source.clip, SongsArray.currentLevel.song);
            Assert.Equal(120.0, metronome.Bpm);
            World.NoErrors();
        }

        [Fact]
        public void HowToOpensTheTutorialsThatPlayWithTheirCaptions()
        {
            // No setup: tutorials must be unlocked even with a fresh save.
            MainMenuScript menu = Menu(null);
            F<Toggle>(menu, "buttonHowTo").isOn = true;
            SongButtonOfficial tutorial = F<GameObject>(menu, "panelHowTo").GetComponentsInChildren<SongButtonOfficial>().Single(b => b.type == LevelType._tutorial_enemies);
            Assert.True(tutorial.unlocked);
            tutorial.GetComponent<Button>().onClick.Invoke();
            Engine.Step();
            // The Play button sits in the unlocked details panel, so it is found with inactive
            // children included.
            var play = Child<Button>(menu, "levelDetailsUnlockedPanel", "ButtonPlay");
            Assert.True(play.isActiveAndEnabled);
            play.onClick.Invoke();
            // Loading the game scene may take up to 3 s, and the first caption up to 10 s more.
            World.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 3f);
            Assert.Equal(LevelType._tutorial_enemies, SongsArray.currentLevel.type);
            var captions = Object.FindObjectOfType<CaptionSystem>();
            World.RunUntil(() => captions.active, 10f);
            Assert.Equal("Enemies", F<Text>(captions, "captionTitle").text);
            World.NoErrors();
        }

        [Fact]
        public void ChoosingALanguageChangesTheFixedLabelsAtOnceAndTheEditorOpensInIt()
        {
            MainMenuScript menu = OpenNightDrive();
            var caption = Child<Text>(menu, "levelDetailsUnlockedPanel", "DifficultyCaption");
            Assert.Equal("Difficulty", caption.text);
            F<Toggle>(menu, "buttonSettings").isOn = true;
            // Index 1 is the Spanish entry. The label changes in the same frame, with no step in
            // between.
            F<Dropdown>(menu, "languagesDropdown").value = 1;
            Assert.Equal("Dificultad", caption.text);

            // The level editor is opened through the transition manager, and its labels must come
            // up in Spanish too.
            TransitionManager.Instance.Transition("LevelEditor");
            World.RunUntil(() => SceneManager.GetActiveScene().name == "LevelEditor", 3f);
            Engine.Step();
            var editor = Object.FindObjectOfType<LevelEditorManager>();
            Assert.Equal("Pulsa", F<Text>(editor, "tapButtonText").text);
            Dropdown difficulty = F<Dropdown>(editor, "levelDetailDifficultyInput");
            // Both the difficulty options and the caption already shown are translated.
            Assert.Equal(new[] { "Fácil", "Media", "Difícil" }, difficulty.options.Select(o => o.text));
            Assert.Equal("Fácil", difficulty.captionText.text);
            World.NoErrors();
        }

        [Fact]
        public void PlayLevelTransitionsToTheGameSceneWithTheChosenLevel()
        {
            MainMenuScript menu = OpenNightDrive();
            Engine.RunSeconds(0.5f);
            World.NoErrors();
            Child<Button>(menu, "levelDetailsUnlockedPanel", "ButtonPlay").onClick.Invoke();

            // The transition starts within the click itself, with no frame in between.
            Assert.True(TransitionManager.isTransitioning);
            // The tip shown must be one of the three localized tips, tip_1 to tip_3.
            Assert.Contains(F<Text>(TransitionManager.Instance, "tipText").text, new[] { 1, 2, 3 }.Select(i => LocalizationManager.instance.GetLocalizedValue("tip_" + i)));
            World.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 3f);
            Assert.Equal("Night Drive", SongsArray.currentLevel.title);
            Assert.Equal(LevelType._community, SongsArray.currentLevel.type);
            Assert.Equal("drive", SongsArray.currentLevel.song.name);
            // No aircraft preference was stored, so ship 0 is used.
            Assert.Equal(0, SongsArray.currentLevel.ship);
            // The menu object is gone once the game scene is active.
            Assert.Null(Object.FindObjectOfType<MainMenuScript>());
            // Waits up to 4 s for the transition to finish inside the game scene.
            World.RunUntil(() => !TransitionManager.isTransitioning, 4f);
        }

        [Fact]
        public void SettingsWriteTheirPreferencesThatStartReadsBackAndResetDeletesTheSave()
        {
            MainMenuScript menu = Menu(null);
            F<Toggle>(menu, "buttonSettings").isOn = true;
            Assert.True(F<GameObject>(menu, "panelSettings").activeSelf);
            F<Slider>(menu, "masterVolumeSlider").value = 0.8f;
            F<Slider>(menu, "musicVolumeSlider").value = 0.3f;
            F<Slider>(menu, "effectsVolumeSlider").value = 0.6f;
            F<Toggle>(menu, "shipFireSound").isOn = false;
            F<Toggle>(menu, "depthPerceptionToggle").isOn = false;
            F<Toggle>(menu, "fullscreenToggle").isOn = false;
            Dropdown resolution = F<Dropdown>(menu, "resolutionDropdown");
            // Picks the list entry by its text, so this holds whatever order the resolutions are
            // listed in.
            resolution.value = resolution.options.FindIndex(o => o.text == "1280 x 720");
            F<Dropdown>(menu, "languagesDropdown").value = 1;
            // SubmitText only fills the field; nothing is applied until the Apply button is
            // pressed.
            F<InputField>(menu, "frameRateInputField").SubmitText("144");
            Child<Button>(menu, "panelSettings", "FrameRateApply").onClick.Invoke();
            // 0.8 s lets the settings apply and the song volume update.
            Engine.RunSeconds(0.8f);

            // Song volume is master times music, 0.8 × 0.3 = 0.24, checked to 4 decimal places.
            Assert.Equal(0.8f * 0.3f, Object.FindObjectOfType<MetronomePro>().songAudioSource.volume, 4);
            Assert.Equal(0.6f, PlayerPrefs.GetFloat("EffectsVolume"));
            // The two booleans are stored in different spellings: "false" for ship fire, and
            // .NET's "False" for fullscreen.
            Assert.Equal("false", PlayerPrefs.GetString("shipFireSound"));
            Assert.Equal("False", PlayerPrefs.GetString("fullscreen"));
            Assert.Equal(1280, Screen.width);
            Assert.Equal(1, LocalizationManager.instance.currentLanguage);
            Assert.Equal(144, Application.targetFrameRate);

            // Reloading the scene must read every value back from PlayerPrefs into the controls.
            SceneManager.LoadScene("MainMenu");
            Engine.Step();
            menu = Object.FindObjectOfType<MainMenuScript>();
            Assert.Equal(0.8f, F<Slider>(menu, "masterVolumeSlider").value);
            Assert.Equal(0.3f, F<Slider>(menu, "musicVolumeSlider").value);
            Assert.Equal(0.6f, F<Slider>(menu, "effectsVolumeSlider").value);
            Assert.False(F<Toggle>(menu, "shipFireSound").isOn || F<Toggle>(menu, "depthPerceptionToggle").isOn || F<Toggle>(menu, "fullscreenToggle").isOn);
            Assert.Equal("1280 x 720", F<Dropdown>(menu, "resolutionDropdown").captionText.text);
            Assert.Equal(1, F<Dropdown>(menu, "languagesDropdown").value);
            Assert.Equal("144", F<InputField>(menu, "frameRateInputField").text);

            // A cap that does not parse, or the unlock button, leaves the frame rate uncapped.
            F<Toggle>(menu, "buttonSettings").isOn = true;
            F<InputField>(menu, "frameRateInputField").SubmitText("fast");
            Child<Button>(menu, "panelSettings", "FrameRateApply").onClick.Invoke();
            // "fast" does not parse, so Apply stores -1 as the cap.
            Assert.Equal(-1, PlayerPrefs.GetInt("FrameRateCap"));
            F<InputField>(menu, "frameRateInputField").SubmitText("60");
            // Unlock ignores the typed 60, shows "-" in the field and sets the target frame rate
            // to -1.
            Child<Button>(menu, "panelSettings", "FrameRateUnlock").onClick.Invoke();
            Assert.Equal("-", F<InputField>(menu, "frameRateInputField").text);
            Assert.Equal(-1, Application.targetFrameRate);
            F<Toggle>(menu, "fullscreenToggle").isOn = true;
            Screen.SetResolution(1920, 1080, Screen.fullScreenMode, 60);

            Assert.True(File.Exists(Global.saveFilePath));
            // Reset deletes the local save and its cloud copy, clears preferences and asks the
            // engine to quit; 1.1 s gives it time to finish.
            Child<Button>(menu, "panelSettings", "ResetSaveFiles").onClick.Invoke();
            Engine.RunSeconds(1.1f);
            Assert.False(File.Exists(Global.saveFilePath) || SteamRemoteStorage.FileExists(Global.saveFile));
            Assert.False(PlayerPrefs.HasKey("MasterVolume"));
            Assert.True(Engine.quitRequested);
            World.NoErrors();
        }

        [Fact]
        public void AircraftUnlockFromTheSaveLockedShipIsRefusedAndAChosenSkinIsSaved()
        {
            MainMenuScript menu = Menu(folder =>
            {
                // Enough stars for the UFO but only one perfect, which is too few for the rocket.
                Global.currentSaveData.stars = 30;
                Global.currentSaveData.perfects = 1;
                Global.currentSaveData.clearedTotal = 3;
            });
            var skins = Object.FindObjectOfType<SkinScript>();
            Func<SkinButtonPrefab[]> buttons = () => F<Transform>(skins, "contentHolder").GetComponentsInChildren<SkinButtonPrefab>(true);
            F<Toggle>(menu, "buttonAircraftSelect").isOn = true;
            Engine.RunSeconds(1f);
            Assert.True(F<GameObject>(menu, "panelAircraftSelect").activeSelf);
            // The skin buttons are found with inactive objects included and are listed in display
            // order.
            Assert.Equal(new[] { "Classic", "Crimson", "Emerald", "Golden" }, buttons().Select(b => b.skinButtonName.text));
            Assert.Equal(new[] { true, true, false, false }, buttons().Select(b => b.skinButton.interactable));
            // One perfect held and one to go means Emerald needs two. Thirty stars held and ten to
            // go means Golden needs forty.
            Assert.Equal("Locked\n 1 perfect levels to go", buttons()[2].skinButtonLockText.text);
            Assert.Equal("Locked\n 10 stars to go", buttons()[3].skinButtonLockText.text);

            // The rocket needs 8 perfects: it shows the lock and Apply and Cancel are refused.
            Button apply = F<Button>(menu, "buttonAircraftSelectBack");
            F<Button>(menu, "aircraftButton_Rocket").onClick.Invoke();
            Engine.RunSeconds(1f);
            // The rocket turns the wheel to 240 degrees, checked to one decimal place.
            Assert.Equal(240f, F<Transform>(menu, "shipWheel").eulerAngles.y, 1);
            Assert.True(F<GameObject>(menu, "lockedPanel").activeSelf);
            Assert.Equal("Clear more levels to unlock this aircraft", F<GameObject>(menu, "lockedPanel").GetComponentInChildren<Text>().text);
            Assert.False(apply.interactable);
            // The aircraft preference stays 0 while a locked ship is shown.
            Assert.Equal(0, PlayerPrefs.GetInt("aircraft"));
            // Cancel does not close the panel while a locked ship is shown.
            Input.PressButton("Cancel");
            Engine.Step();
            Assert.True(F<GameObject>(menu, "panelAircraftSelect").activeSelf);

            // The UFO is unlocked by 30 stars; its Crimson skin is chosen and applied.
            F<Button>(menu, "aircraftButton_UFO").onClick.Invoke();
            Engine.RunSeconds(1f);
            Assert.True(apply.interactable);
            // Choosing the UFO, which is unlocked, stores aircraft 1 at once.
            Assert.Equal(1, PlayerPrefs.GetInt("aircraft"));
            buttons().Single(b => b.skinButtonName.text == "Crimson").skinButton.onClick.Invoke();
            Skineable ufo = F<Skineable>(skins, "ufo");
            Assert.Equal(SkinName.Crimson, ufo.currentSkin.skinName);
            // Picking Crimson changes the UFO's skin and turns its material red right away.
            Assert.Equal(Color.red, ufo.GetComponent<MeshRenderer>().material.color);
            apply.onClick.Invoke();
            Transform rotator = F<Transform[]>(menu, "shipRotators")[1];
            float before = rotator.eulerAngles.y;
            Engine.Step();
            // Adding 360 and taking the remainder keeps the turn positive across the wrap at 0
            // degrees, so going from 358 to 3 gives 5.
            Assert.InRange((rotator.eulerAngles.y - before + 360f) % 360f, 1f, 10f);
            Assert.False(F<GameObject>(menu, "panelAircraftSelect").activeSelf);
            // Applying the aircraft writes the chosen skin into the save file, which is read back
            // with BinaryFormatter.
            using (FileStream file = File.OpenRead(Global.saveFilePath))
                Assert.Equal(SkinName.Crimson, ((SaveData)new BinaryFormatter().Deserialize(file)).activeSkinUfo);
            World.NoErrors();
        }

        [Fact]
        public void MenuMusicPlaysRandomSongsOneAfterAnotherAndItsBeatsReachThePedestalAndLine()
        {
            MainMenuScript menu = Menu(null);
            var metronome = Object.FindObjectOfType<MetronomePro>();
            AudioSource source = metronome.songAudioSource;
            World.RunUntil(() => source.isPlaying, 0.5f);
            // The playing clip must be one of NowPlaying's songs, and that song's BPM drives the
            // metronome.
            BufferedSong song = Object.FindObjectOfType<NowPlaying>().playeableSongs.Single(s => s.song == source.clip);
            Assert.Equal(song.songBPM, metronome.Bpm);

            var light = Object.FindObjectOfType<Light>();
            var line = F<Animator>(Object.FindObjectOfType<BounceLine>(), "anim");
            int bounces = line.firedTriggers.Count;
            // A beat must push the light's intensity above 2.5 within 2 s and fire at least one
            // new trigger on the line's animator.
            World.RunUntil(() => light.intensity > 2.5f, 2f);
            Assert.True(line.firedTriggers.Count > bounces);
            Transform ship = F<Transform[]>(menu, "shipRotators")[0];
            float angle = ship.eulerAngles.y;
            Engine.Step();
            // The ship keeps turning from one frame to the next.
            Assert.NotEqual(angle, ship.eulerAngles.y);

            // Two seconds after the song ends, another one starts.
            World.RunUntil(() => !source.isPlaying, 13f);
            World.RunUntil(() => source.isPlaying, 3f);
            Assert.True(source.time < 0.1f);
            World.NoErrors();

            // A faded-out song leads on to no other.
            Object.FindObjectOfType<NowPlaying>().FadeOut(0.5f);
            // The clip's whole length plus 3 s passes after the fade without another song
            // starting.
            Engine.RunSeconds(source.clip.length + 3f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void BackInTheMenuTheSaveInMemoryAppliesAtOnceWithoutTheLoadingScreen()
        {
            Menu(folder => Global.currentSaveData.clearedTotal = 5);
            // Game time must pass 5 s before the reload.
            World.RunUntil(() => Time.time > 5f, 5f);
            // Changed in memory only, without saving, so the profile's "Stars: 31" can only come
            // from memory.
            Global.currentSaveData.stars = 31;
            SceneManager.LoadScene("MainMenu");
            Engine.RunSeconds(0.6f);

            // On the second load of the menu, the loading panel never shows.
            Assert.False(Object.FindObjectOfType<SongsArray>().loadingSongsPanel.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<MetronomePro>().songAudioSource.isPlaying);
            Assert.Equal("Stars: 31", F<Text>(Object.FindObjectOfType<SteamProfile>(), "starsText").text);
            Assert.True(F<Toggle>(Object.FindObjectOfType<MainMenuScript>(), "buttonCoLevels").transform.parent.gameObject.activeSelf);
            World.NoErrors();
        }

        [Fact]
        public void EditorIsLockedBelowFiveClearsAndOpensAtFive()
        {
            // With four clears the editor stays locked.
            MainMenuScript menu = Menu(folder => Global.currentSaveData.clearedTotal = 4);
            Toggle editor = F<Toggle>(menu, "buttonEditor");
            editor.isOn = true;
            // Two seconds in, the lock panel is open and no scene change has happened.
            Engine.RunSeconds(2f);
            Assert.True(F<GameObject>(menu, "panelEditor").activeSelf);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(F<Toggle>(menu, "buttonCoLevels").transform.parent.gameObject.activeSelf);
            Child<Button>(menu, "panelEditor", "Back").onClick.Invoke();
            // Back turns the toggle off and closes the lock panel together.
            Assert.False(editor.isOn || F<GameObject>(menu, "panelEditor").activeSelf);

            // A fifth clear is saved: the editor and the community list open up.
            Global.currentSaveData.clearedTotal = 5;
            // Saving alone, without reloading the menu, is enough for the community toggle to
            // appear.
            SaveLoad.Save(Global.currentSaveData, Global.saveFilePath);
            Assert.True(F<Toggle>(menu, "buttonCoLevels").transform.parent.gameObject.activeSelf);
            World.NoErrors();
            editor.isOn = true;
            // Once the editor is open, the toggle is made non-interactable at once, and the
            // LevelEditor scene loads within 3 s.
            Assert.False(editor.interactable);
            World.RunUntil(() => SceneManager.GetActiveScene().name == "LevelEditor", 3f);
        }

        [Fact]
        public void FeedbackFormSendsACardOrAsksForTheMissingFields()
        {
            MainMenuScript menu = Menu(null);
            var feedback = Object.FindObjectOfType<FeedbackManager>();
            var trello = Object.FindObjectOfType<Trello.TrelloSend>();
            GameObject panel = F<GameObject>(feedback, "feedbackPanel");
            F<GameObject>(menu, "buttonFeedback").GetComponent<Button>().onClick.Invoke();
            Assert.True(panel.activeSelf);
            F<InputField>(feedback, "feedbackSubject").SubmitText("More lanes");
            F<InputField>(feedback, "feedbackText").SubmitText("A fourth row would be fun.");
            // The suggestion toggle sends the card to the Suggestions list.
            F<Toggle>(feedback, "feedbackSuggestionToggle").isOn = true;
            Child<Button>(feedback, "feedbackPanel", "Send").onClick.Invoke();

            // Exactly one card is recorded. Its name is the subject, and the body text ends up in
            // the file at sent.path.
            Trello.TrelloSend.SentCard sent = trello.sentCards.Single();
            Assert.Equal("Suggestions", sent.listName);
            Assert.Equal("More lanes", sent.card.name);
            Assert.Contains("A fourth row would be fun.", File.ReadAllText(sent.path));
            // A successful send closes the panel and clears the fields.
            Assert.False(panel.activeSelf);
            Assert.Equal("", F<InputField>(feedback, "feedbackSubject").text);

            F<GameObject>(menu, "buttonFeedback").GetComponent<Button>().onClick.Invoke();
            // Only a subject is given and the text is left empty.
            F<InputField>(feedback, "feedbackSubject").SubmitText("Crash");
            Child<Button>(feedback, "feedbackPanel", "Send").onClick.Invoke();
            Engine.Step();
            // Nothing new is sent, the panel stays open, and a single notification asks for the
            // missing fields.
            Assert.Single(trello.sentCards);
            Assert.True(panel.activeSelf);
            Assert.Equal("Please Fill all fields.", NotificationManager.Instance.activeNotifications.Single().GetComponentInChildren<Text>().text);
            World.NoErrors();
        }
    }
}
