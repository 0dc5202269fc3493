// Jobs 27-33: the level editor scene as the host builds it, driven through its wired UI and the keys.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LevelEditorTests
    {
        /// <summary>
        /// The level file every loading test starts from: one "Key: value" header per line, then
        /// under EnemiesSpawn one line per tick that starts with the tick number and goes on with
        /// lane-and-letter pairs. The broken copy swaps CaveSpeed's number for a word so that
        /// reading it fails.
        /// </summary>
        const string LevelText =
            "Title: Night Drive\nAuthor: Ana\nSongFile: drive.wav\nSongName: Drive\nSongArtist: The Band\nDuration: 0:20\n" +
            "BeatDelay: 2\nBeatOffset: 15\nBPM: 120\nDificulty: Hard\nCaveSpeed: 35\nCaveTypes: 1\nCaveParticles: 0/2\nEnemiesSpawn:\n" +
            "3 1a 5c\n7 9i";

        /// <summary>
        /// The scene's LevelEditorManager, which every helper reads through. It must be looked up
        /// again after any return to the editor scene, as the pause-menu test does, or helpers
        /// would read the editor object from before the game scene.
        /// </summary>
        static LevelEditorManager ed;

        /// <summary>
        /// Reads an editor field by name and casts it to T, so a T that does not match the field's
        /// type makes the test fail with an InvalidCastException rather than a false assertion.
        /// </summary>
        static T F<T>(string field) { return (T)ed.Get(field); }
        /// <summary>
        /// Re-read on every use, so a level replaced by loading a file or by coming back from the
        /// game is always the one asserted on.
        /// </summary>
        static Level Level { get { return F<Level>("level"); } }

        /// <summary>Clicks a button as the player can: only an active, interactable one.</summary>
        static void Click(Button b)
        {
            // Invoking onClick directly would fire listeners even on hidden or locked buttons;
            // checking both flags first makes a click the player couldn't make fail the test
            // instead.
            Assert.True(b.isActiveAndEnabled && b.IsInteractable(), b.name + " can't be clicked");
            b.onClick.Invoke();
        }
        /// <summary>
        /// Same rule as above, with the button looked up by the editor field's name.
        /// </summary>
        static void Click(string field) { Click(F<Button>(field)); }

        /// <summary>A silent 8-bit mono WAV written by hand into Music/.</summary>
        static void Wav(string name, float seconds) { World.Wav(Global.musicPath + name, seconds, 1000); }

        /// <summary>A fresh start (language loaded, as the menu does), then the editor scene.</summary>
        static void Open()
        {
            // Order matters: the world is reset, the language is loaded as the menu would, and the
            // 20 s drive.wav is written, all before the scene exists. Every test can then load
            // that song.
            World.Start();
            LocalizationManager.instance.LoadLocalizedText(0);
            Wav("drive.wav", 20f);
            // LoadScene only takes effect on the next frame, so one step is needed before
            // FindObjectOfType can see the new editor.
            SceneManager.LoadScene("LevelEditor");
            Engine.Step();
            ed = Object.FindObjectOfType<LevelEditorManager>();
        }

        static List<string> Rows()
        {
            // Returns each row's InputField text in child order. Rows carry a prefix before the
            // file name (".wav - drive.wav" in the first test), which is why Pick matches rows
            // with EndsWith.
            return F<Transform>("OpenFileButtonContainer").Cast<Transform>().Select(t => t.GetComponentInChildren<InputField>().text).ToList();
        }

        /// <summary>Picks a file's row in the open-file panel.</summary>
        static void Pick(string file)
        {
            // One frame first, so the rows built by the click that opened the panel exist. First
            // throws if no row ends with the name, failing the test at the pick.
            Engine.Step();
            Transform row = F<Transform>("OpenFileButtonContainer").Cast<Transform>().First(t => t.GetComponentInChildren<InputField>().text.EndsWith(file));
            Click(row.GetComponent<Button>());
        }

        static void LoadSong(string file)
        {
            // Waits up to 2 s for both the path label and the clip. Checking the label alone could
            // pass while the clip from an earlier load was still in place.
            Click("loadSongButton");
            Pick(file);
            World.RunUntil(() => F<Text>("loadSongPathText").text == file && Level.song != null, 2f);
        }

        static void Sync(string bpm, string delay, string offset)
        {
            // Opens the song-details menu, then submits BPM, delay and offset in that order. Each
            // SubmitText ends the edit, which is when the editor clamps a value, as the sync test
            // shows with 300 becoming 250.
            Click("syncButton");
            F<InputField>("BPMInput").SubmitText(bpm);
            F<InputField>("beatDelayInput").SubmitText(delay);
            F<InputField>("beatOffsetInput").SubmitText(offset);
        }

        /// <summary>New level, the 20 s song, sync at the given values, Continue: the timeline.</summary>
        static void Timeline(string bpm, string delay, string offset)
        {
            // Builds the whole editor state that the timeline tests need. The step after Continue
            // lets the tick row and tracker objects be created before anything counts them.
            Open();
            Click("newLevelButton");
            LoadSong("drive.wav");
            Sync(bpm, delay, offset);
            Click("SongDetailsContinue");
            Engine.Step();
        }

        [Fact]
        public void NewLevelAndLoadSongThroughTheOpenFilePanel()
        {
            Open();
            // An empty text file in Music/ checks that the open-file panel lists only songs: Rows
            // expects the wav alone.
            File.WriteAllText(Global.musicPath + "notes.txt", "");
            // Sync stays locked until a song is loaded, and unlocks below once the clip is set.
            Assert.False(F<Button>("syncButton").IsInteractable());

            Click("newLevelButton");
            Assert.Equal("New level", F<Text>("loadLevelPathText").text);
            Click("loadSongButton");
            Engine.Step();
            Assert.True(F<GameObject>("openFilePanel").activeSelf);
            Assert.Equal(new List<string> { ".wav - drive.wav" }, Rows());
            Pick("drive.wav");
            World.RunUntil(() => Level.song != null, 2f);

            Assert.False(F<GameObject>("openFilePanel").activeSelf);
            Assert.Equal("drive.wav", F<Text>("loadSongPathText").text);
            Assert.Equal("drive.wav", Level.songFile);
            // Precision 2 compares the clip length to two decimal places, so a length a few
            // samples off 20 s still passes.
            Assert.Equal(20f, Level.song.length, 2);
            Assert.True(F<Button>("syncButton").IsInteractable());
            World.NoErrors();
        }

        [Fact]
        public void SongsLoadFromOggAndMp3AndTooLongOrCancelledLoadsChangeNothing()
        {
            Open();
            foreach (string f in new[] { "tone.ogg", "tone.mp3" })
                File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Data", f), Global.musicPath + f);
            // 600 s is ten minutes; the editor refuses this file with the too-long message below
            // and keeps the previous clip.
            Wav("long.wav", 600f);
            Click("newLevelButton");

            LoadSong("tone.ogg");
            // The ogg fixture decodes to 3 s; the mp3 one is checked against a range that allows
            // its clip to come out slightly longer.
            Assert.Equal(3f, Level.song.length, 2);
            LoadSong("tone.mp3");
            Assert.InRange(Level.song.length, 3f, 3.2f);
            // Kept so that the refused load and the cancelled load can be checked with
            // Assert.Same: the same clip object must remain, not just one of equal length.
            AudioClip mp3 = Level.song;

            Click("loadSongButton");
            Pick("long.wav");
            World.RunUntil(() => F<Text>("loadSongPathText").text == "The song is too long (10 minutes at most)", 2f);
            Assert.Same(mp3, Level.song);

            Click("loadSongButton");
            Engine.Step();
            // The Exit button is found by its child name under the panel; Find returns null if
            // that name changes, and the test then fails with a null reference.
            Click(F<GameObject>("openFilePanel").transform.Find("Exit").GetComponent<Button>());
            Engine.RunSeconds(0.2f);
            Assert.Same(mp3, Level.song);
            // After the cancel, the top-left panel is shown again while the song stays the mp3.
            Assert.True(F<GameObject>("topLeftPanel").activeSelf);
            World.NoErrors();
        }

        [Fact]
        public void LoadLevelFileThroughTheOpenFilePanelWithItsSong()
        {
            Open();
            File.WriteAllText(Global.levelsPath + "drive.txt", LevelText);
            File.WriteAllText(Global.levelsPath + "broken.txt", LevelText.Replace("CaveSpeed: 35", "CaveSpeed: fast"));

            Click("loadLevelButton");
            Engine.Step();
            // Directory listing order isn't fixed, so the rows are sorted before comparing.
            Assert.Equal(new[] { "broken.txt", "drive.txt" }, Rows().OrderBy(r => r));
            Pick("broken.txt");
            // An unreadable file only changes the level label, to a red error message.
            World.RunUntil(() => F<Text>("loadLevelPathText").text == "The level could not be read", 1f);
            Assert.Equal(Color.red, F<Text>("loadLevelPathText").color);

            Click("loadLevelButton");
            Pick("drive.txt");
            // Loading a level also loads the song its SongFile names, so the wait is on the clip,
            // and the song label then shows drive.wav.
            World.RunUntil(() => Level.song != null, 2f);
            Assert.Equal("drive.txt", F<Text>("loadLevelPathText").text);
            Assert.Equal("Night Drive", Level.title);
            Assert.Equal("drive.wav", F<Text>("loadSongPathText").text);
            Assert.Equal(20f, Level.song.length, 2);

            Click("syncButton");
            // The sync menu is filled from the loaded file's BPM, BeatDelay and BeatOffset, and
            // Continue is already unlocked because all three are in range.
            Assert.Equal("120", F<InputField>("BPMInput").text);
            Assert.Equal("2", F<InputField>("beatDelayInput").text);
            Assert.Equal("15", F<InputField>("beatOffsetInput").text);
            Assert.True(F<Button>("SongDetailsContinue").IsInteractable());
            World.NoErrors();
        }

        static Button Child(string panelField, string name)
        {
            // Finds a button by child name under a panel held in an editor field; used for the
            // song-details Play and Stop.
            return F<GameObject>(panelField).transform.Find(name).GetComponent<Button>();
        }

        [Fact]
        public void SyncValidatesValuesPreviewsTheMetronomeAndTapsTheTempo()
        {
            Open();
            Click("newLevelButton");
            LoadSong("drive.wav");
            Sync("120", "1", "0");
            InputField bpm = F<InputField>("BPMInput"), delay = F<InputField>("beatDelayInput"), offset = F<InputField>("beatOffsetInput");
            Button next = F<Button>("SongDetailsContinue");
            // Values in range unlock Continue, which is the baseline every typed case below
            // returns to.
            Assert.True(next.IsInteractable());

            // While typing, a value out of range (or no number) locks Continue; ending the edit clamps it.
            foreach (var typed in new[] { (bpm, "39", "120"), (bpm, "251", "120"), (bpm, "fast", "120"), (delay, "61", "1"), (offset, "1000", "0") })
            {
                // Each tuple is field, bad text, good text. Setting text without submitting runs
                // only the live check: 39 and 251 sit one past each end of the BPM range, 61 is
                // past the delay range, and 1000 past the offset range.
                typed.Item1.text = typed.Item2;
                Assert.False(next.IsInteractable(), typed.Item2);
                typed.Item1.text = typed.Item3;
                Assert.True(next.IsInteractable());
            }
            // Submitting ends the edit, so 300 is clamped to the top of the range, 250.
            bpm.SubmitText("300");
            Assert.Equal("250", bpm.text);
            // Back to 120 BPM, so beats fall 0.5 s apart for the metronome and tap checks.
            bpm.SubmitText("120");

            // The preview plays the song with the metronome: a click and a red flash on each beat (1 s, 1.5 s, 2 s).
            AudioSource clicks = F<MetronomePro>("metronome").metronomeAudioSource;
            Click(Child("songDetailsMenu", "Play"));
            // With a 1 s delay the first beat is at 1 s. At 1.01 s exactly one click has played
            // and the flash is red.
            Engine.RunSeconds(1.01f);
            Assert.Single(clicks.oneShots);
            Assert.Equal(Color.red, F<Text>("metronomeImg").color);
            // At 2.06 s the beats at 1.5 s and 2 s have also clicked, giving 3 in all, and the
            // flash from the 2 s beat has already returned to white.
            Engine.RunSeconds(1.05f);
            Assert.Equal(3, clicks.oneShots.Count);
            Assert.Equal(Color.white, F<Text>("metronomeImg").color);
            // After Stop a further second adds no clicks, and the metronome's own AudioSource is
            // no longer playing.
            Click(Child("songDetailsMenu", "Stop"));
            Engine.RunSeconds(1f);
            Assert.Equal(3, clicks.oneShots.Count);
            Assert.False(F<MetronomePro>("metronome").GetComponent<AudioSource>().isPlaying);

            // Tap tempo: Space every half second shows 120; two quiet seconds reset it.
            for (int i = 0; i < 5; i++)
            {
                // Five presses 0.5 s apart give four half-second intervals: 60 / 0.5 = 120 BPM.
                Input.PressKey(KeyCode.Space);
                Engine.RunSeconds(0.5f);
                Input.ReleaseKey(KeyCode.Space);
            }
            Assert.Equal("120", F<Text>("tapButtonText").text);
            // 2.5 s without a press is longer than the two quiet seconds, so the label goes back
            // to "Tap".
            Engine.RunSeconds(2.5f);
            Assert.Equal("Tap", F<Text>("tapButtonText").text);
            World.NoErrors();
        }

        static int[] ActiveTicks()
        {
            // Tick numbers of the tracker objects active now, sorted so that the order of the
            // editor's list doesn't matter.
            return LevelEditorManager.tickPhysicActiveList.Select(t => t.GetComponent<TickPhysicPrefab>().tickNumber).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ContinueBuildsTheTimelineThatKeysSliderAndPlaybackMove()
        {
            // A 2 s delay is used here so the delay ticks show up in the row's child count.
            Timeline("120", "2", "0");

            // 20 s at 120 BPM after a 2 s delay: 36 ticks, after 4 delay ticks and the row's padding.
            Assert.Equal(36, LevelEditorManager.tickUIPrefabDic.Count);
            // The tracker dictionary has one entry per row tick. Worked: (20 s − 2 s) / 0.5 s per
            // beat = 36.
            Assert.Equal(36, LevelEditorManager.tickPhysicPrefabDic.Count);
            // The row holds 8 padding children on each side, 4 delay ticks (2 s at 0.5 s a beat)
            // and the 36 ticks.
            Assert.Equal(8 + 4 + 36 + 8, F<Transform>("tickContainer").childCount);
            // Tick numbering starts at 0, so the last of 36 is labelled 35.
            Assert.Equal("35", LevelEditorManager.tickUIPrefabDic[35].GetComponent<TickButtonPrefab>().tickNumberText.text);
            Assert.Equal(120f, Level.songBPM);
            Assert.Equal("0:20", Level.songDuration);
            Assert.False(F<GameObject>("songDetailsMenu").activeSelf);
            // After Continue the song-loading group is hidden, and the try button and slider take
            // its place.
            Assert.False(F<Button>("loadSongButton").transform.parent.gameObject.activeSelf);
            Assert.True(F<Button>("tryLevelButton").isActiveAndEnabled && F<Slider>("slider").isActiveAndEnabled);
            Assert.Equal("0", F<Text>("editorTickNumberText").text);

            // The arrow keys step the selection, and the row scrolls to keep it in sight; a click selects a tick.
            Input.SetAxis("HorizontalKeyboard", 1f);
            // One frame with the axis held moves the selection by exactly one tick.
            Engine.Step();
            Assert.Equal("1", F<Text>("editorTickNumberText").text);
            // Holding the axis keeps stepping; up to 5 s is allowed to reach tick 30 before the
            // key is let go.
            World.RunUntil(() => F<Text>("editorTickNumberText").text == "30", 5f);
            Input.SetAxis("HorizontalKeyboard", 0f);
            // The row then scrolls on its own until tick 30 is at x ≤ 830, and the slider follows
            // the row past its middle.
            World.RunUntil(() => LevelEditorManager.tickUIPrefabDic[30].position.x <= 830f, 20f);
            Assert.True(F<Slider>("slider").value > 0.5f);
            // A click on a row button selects that tick directly.
            Click(LevelEditorManager.tickUIPrefabDic[12].GetComponent<Button>());
            Assert.Equal("12", F<Text>("editorTickNumberText").text);

            // Dragging the slider to the middle moves the tracker there: the ticks at 10 s show, with the time.
            F<Slider>("slider").Press(0.5f);
            // Half of the 20 s song is 10 s. After a second only five trackers near that time are
            // active, and a tick far from it, such as 3, has its visual hidden.
            Engine.RunSeconds(1f);
            Assert.Equal("0:10", F<Text>("songTimeText").text);
            Assert.Equal(new[] { 11, 12, 13, 14, 15 }, ActiveTicks());
            Assert.True(LevelEditorManager.tickPhysicPrefabDic[13].GetComponent<TickPhysicPrefab>().visual.gameObject.activeSelf);
            Assert.False(LevelEditorManager.tickPhysicPrefabDic[3].GetComponent<TickPhysicPrefab>().visual.gameObject.activeSelf);

            // Dragging the row moves the slider with it (the row spans 2430 px from its start to tick 28).
            var row = F<Transform>("tickContainer").GetComponentInParent<ScrollRect>();
            // Dragging 600 px left moves the slider by 600/2430 of its range (0.5 + 0.247 ≈
            // 0.747); dragging back 600 px returns it to 0.5.
            row.Drag(new Vector2(-600f, 0f));
            Assert.Equal(0.5f + 600f / 2430f, F<Slider>("slider").value, 3);
            row.Drag(new Vector2(600f, 0f));
            Assert.Equal(0.5f, F<Slider>("slider").value, 3);

            // Space plays from there and pauses; the slider follows the song.
            Input.PressKey(KeyCode.Space);
            // About 2 s of play from 10 s gives roughly 12 s of 20, so the slider reads about 0.6
            // and the pause button has replaced the play button.
            Engine.RunSeconds(2.1f);
            Assert.True(F<GameObject>("pauseButton").activeSelf && !F<GameObject>("playButton").activeSelf);
            Assert.Equal(0.6f, F<Slider>("slider").value, 2);
            // After pausing, a further second leaves both the slider and the time label (0:12)
            // unchanged.
            Click(F<GameObject>("pauseButton").GetComponent<Button>());
            Engine.RunSeconds(1f);
            Assert.Equal(0.6f, F<Slider>("slider").value, 2);
            Assert.Equal("0:12", F<Text>("songTimeText").text);

            // A scrub while the song plays pauses it, and the position stays: the slider, then the row's wheel.
            Input.PressKey(KeyCode.Space);
            Engine.RunSeconds(0.5f);
            // Pressing the slider during play pauses the song (the play button shows again) and
            // leaves the slider where it was pressed.
            F<Slider>("slider").Press(0.2f);
            Engine.RunSeconds(1f);
            Assert.True(F<GameObject>("playButton").activeSelf);
            Assert.Equal(0.2f, F<Slider>("slider").value, 3);
            Input.PressKey(KeyCode.Space);
            Engine.RunSeconds(0.5f);
            // The row's scroll wheel pauses the same way. The value read right after the scroll
            // must still hold a second later, which shows the song isn't moving it.
            row.Scroll(new Vector2(-600f, 0f));
            float scrolled = F<Slider>("slider").value;
            Engine.RunSeconds(1f);
            Assert.True(F<GameObject>("playButton").activeSelf);
            Assert.Equal(scrolled, F<Slider>("slider").value, 3);
            World.NoErrors();
        }

        /// <summary>What tick t shows: each lane's sprite name on its row button ("-" for none), checked against its tracker marker.</summary>
        static string Shown(int t)
        {
            // IndexOf maps each lane image back to its index in the type sprites; index 0 is the
            // empty type, shown as "-".
            Sprite[] types = F<Sprite[]>("enemyTypeImages");
            var lanes = LevelEditorManager.tickUIPrefabDic[t].GetComponent<TickButtonPrefab>().images.Select(i => System.Array.IndexOf(types, i.sprite)).ToArray();
            Transform[] marker = LevelEditorManager.tickPhysicPrefabDic[t].GetComponent<TickPhysicPrefab>().positions;
            // For each of the 9 lanes, the tracker marker must have a child exactly when the row
            // button shows a type. This keeps the two views in step.
            for (int i = 0; i < 9; i++) Assert.Equal(lanes[i] > 0, marker[i].childCount > 0);
            return string.Concat(lanes.Select(n => n == 0 ? "-" : PulseLogic.EnemyTypeDict(n)));
        }

        /// <summary>
        /// Selects a tick the way the player does, by clicking its row button.
        /// </summary>
        static void Select(int tick) { Click(LevelEditorManager.tickUIPrefabDic[tick].GetComponent<Button>()); }
        static void Put(int type, int lane)
        {
            // Picks the type button named "EnemyType" plus the number next to the tick label, then
            // clicks the lane's image. Lanes are 1-based and the array is 0-based. The step lets
            // the tracker markers update.
            Click(F<Text>("editorTickNumberText").transform.parent.Find("EnemyType" + type).GetComponent<Button>());
            Click(F<Image[]>("editorTickImages")[lane - 1].GetComponent<Button>());
            Engine.Step();
        }

        static void Keys(params KeyCode[] keys)
        {
            // Every key is pressed before the single frame, so chords such as Ctrl+V are seen
            // together; all are released afterwards.
            foreach (KeyCode k in keys) Input.PressKey(k);
            Engine.Step();
            foreach (KeyCode k in keys) Input.ReleaseKey(k);
        }

        [Fact]
        public void EnemiesArePlacedReplacedRemovedClearedAndCopiedOnTicks()
        {
            // No delay here; only the enemy placement is of interest.
            Timeline("120", "0", "0");
            Select(4);
            Put(1, 1);
            Put(3, 5);
            // Type 1 on lane 1 and type 3 on lane 5 show as a and c.
            Assert.Equal("a---c----", Shown(4));
            // The editor's own lane 5 image (index 4) shows the type 3 sprite, and only the type 3
            // selector is highlighted.
            Assert.Equal(F<Sprite[]>("enemyTypeImages")[3], F<Image[]>("editorTickImages")[4].sprite);
            Assert.True(F<GameObject[]>("enemyTypeSelectors")[3].activeSelf && !F<GameObject[]>("enemyTypeSelectors")[1].activeSelf);

            Put(9, 5);                      // another type replaces
            Assert.Equal("a---i----", Shown(4));
            Put(9, 5);                      // the same type removes
            Put(0, 1);                       // the empty type removes and never adds
            // Type 0 on an already empty lane leaves it empty.
            Put(0, 2);
            Assert.Equal("---------", Shown(4));

            Keys(KeyCode.LeftControl, KeyCode.V);   // a paste before any copy writes an empty pulse
            Assert.Equal("---------", Shown(4));
            Put(2, 9);
            Put(4, 7);
            // Ctrl+C copies tick 4's pulse, now d on lane 7 and b on lane 9.
            Keys(KeyCode.LeftControl, KeyCode.C);
            Select(10);
            // The right Control key pastes as well.
            Keys(KeyCode.RightControl, KeyCode.V);
            Assert.Equal("------d-b", Shown(10));
            Put(1, 1);                       // the copy is its own
            // Adding to tick 10 leaves tick 4 as it was, so the paste did not share the pulse with
            // the tick it was copied from.
            Assert.Equal("------d-b", Shown(4));
            Assert.Equal("a-----d-b", Shown(10));

            // Delete empties the selected tick and every lane image in the editor panel.
            Keys(KeyCode.Delete);
            Assert.Equal("---------", Shown(10));
            Assert.Equal("---------", string.Concat(F<Image[]>("editorTickImages").Select(i => i.sprite == F<Sprite[]>("enemyTypeImages")[0] ? "-" : "x")));
            Select(4);
            // Selecting tick 4 again reloads its pulse into the editor images: lane 7 shows type
            // 4.
            Assert.Equal("------d-b", Shown(4));
            Assert.Equal(F<Sprite[]>("enemyTypeImages")[4], F<Image[]>("editorTickImages")[6].sprite);
            World.NoErrors();
        }

        static int Notified(string text)
        {
            // Counts active notifications with exactly this text; each refused save adds another,
            // so the count climbs from 1 to 2.
            return NotificationManager.Instance.activeNotifications.Count(n => n.GetComponentInChildren<Text>().text == text);
        }

        /// <summary>Opens the details panel and types the four texts (the panel ignores edits in its first frame, as it fills).</summary>
        static void Details(string title, string author, string song, string artist)
        {
            Click("setDetailsButton");
            Engine.Step();
            // The fields are submitted so each edit ends as the player's would.
            F<InputField>("levelDetailTitleInput").SubmitText(title);
            F<InputField>("levelDetailAuthorInput").SubmitText(author);
            F<InputField>("levelDetailSongNameInput").SubmitText(song);
            F<InputField>("levelDetailArtistInput").SubmitText(artist);
        }

        /// <summary>
        /// Flips a toggle by setting isOn, which always changes its value and so fires its change
        /// handlers.
        /// </summary>
        static void Tick(Toggle t) { t.isOn = !t.isOn; }

        [Fact]
        public void DetailsAreCheckedBeforeSavingAndWrittenIntoTheLevel()
        {
            const string refused = "Level Details are not filled! Please fill them to unlock this feature";
            Timeline("120", "2", "0");
            Select(3);
            Put(1, 1);
            // Before any details are set, quick save is refused with a notification and writes no
            // file.
            Click("quickSaveButton");
            Assert.Equal(1, Notified(refused));

            Details("Night Drive", "Ana", "Drive", "The Band");
            // The panel fills the song file, duration and BPM from the level; these are not typed.
            Assert.Equal("drive.wav", F<Text>("levelDetailSongFileName").text);
            Assert.Equal("0:20", F<Text>("levelDetailDuration").text);
            Assert.Equal("120", F<Text>("levelDetailBPMInput").text);
            // The four texts alone don't unlock saving, since no cave type or particle is chosen
            // yet.
            Assert.False(F<Button>("levelDetailSave").interactable);
            Click("levelDetailBack");
            Click("quickSaveButton");
            Assert.Equal(2, Notified(refused));
            // Both refusals left the levels folder empty.
            Assert.Empty(Directory.GetFiles(Global.levelsPath));

            // Cave types are one choice, particles several; difficulty and cave speed come from their controls.
            Click("setDetailsButton");
            Engine.Step();
            Toggle[] types = F<Toggle[]>("levelDetailCaveTypes"), particles = F<Toggle[]>("levelDetailCaveParticles");
            // The cave-type list opens through its button before its toggles are used.
            Click(F<Text>("levelDetailCaveTypesButtonText").GetComponentInParent<Button>());
            Tick(types[0]);
            Tick(types[1]);
            // Cave types are exclusive: turning on type 1 turns type 0 off.
            Assert.Equal(new[] { false, true }, types.Select(t => t.isOn));
            // Still locked until at least one particle is chosen.
            Assert.False(F<Button>("levelDetailSave").interactable);
            // Particles 0 and 2 may both be on, and they are saved as "0/2".
            Tick(particles[0]);
            Tick(particles[2]);
            // Dropdown value 2 is saved as "Dificulty: Hard". Slider 42 shows "Faster" and is
            // saved as CaveSpeed 42.
            F<Dropdown>("levelDetailDifficultyInput").value = 2;
            F<Slider>("levelDetailCaveSpeedSlider").value = 42f;
            Assert.Equal("Faster", F<Text>("levelDetailCaveSpeedDescription").text);
            Assert.True(F<Button>("levelDetailSave").interactable);
            // Emptying the title relocks Save; restoring it unlocks Save again.
            F<InputField>("levelDetailTitleInput").SubmitText("");
            Assert.False(F<Button>("levelDetailSave").interactable);
            F<InputField>("levelDetailTitleInput").SubmitText("Night Drive");
            Assert.True(F<Button>("levelDetailSave").interactable);
            Click("levelDetailBack");

            // The quick-save name is the title plus "_Quicksave.txt". The header keeps the sync
            // values, "EnemiesSpawn: " has a trailing space, and tick 3's line writes x for each
            // empty lane.
            Click("quickSaveButton");
            Engine.Step();
            Assert.Equal(new[] { "Title: Night Drive", "Author: Ana", "SongFile: drive.wav", "SongName: Drive", "SongArtist: The Band",
                "Duration: 0:20", "BeatDelay: 2", "BeatOffset: 0", "BPM: 120", "Dificulty: Hard", "CaveSpeed: 42", "CaveTypes: 1",
                "CaveParticles: 0/2", "EnemiesSpawn: ", "3 1a 2x 3x 4x 5x 6x 7x 8x 9x" },
                File.ReadAllText(Global.levelsPath + "Night Drive_Quicksave.txt").Split('\n'));
            World.NoErrors();
        }

        /// <summary>The save panel's row for a level file.</summary>
        static SaveFileButton Row(string file)
        {
            // Steps first so the save panel's rows exist. FirstOrDefault returns null when no row
            // matches, which the delete check relies on.
            Engine.Step();
            return F<Transform>("saveAsButtonContainer").GetComponentsInChildren<SaveFileButton>().FirstOrDefault(r => r.levelName.text == file);
        }

        static string Outcome()
        {
            // The newest outcome is the last child. GetChild throws if the container is still
            // empty.
            Transform outcomes = F<Transform>("saveOutcomeContainer");
            return outcomes.GetChild(outcomes.childCount - 1).GetComponentInChildren<Text>().text;
        }

        /// <summary>Answers the confirmation panel, which must be asking.</summary>
        static void Answer(string question, bool yes)
        {
            // The panel must be open with this exact question, and it must close after the answer.
            // The second step lets the chosen action show its result.
            Assert.True(F<GameObject>("checkStuffPanel").activeSelf);
            Assert.Equal(question, F<Text>("checkStuffQuestionText").text);
            Click(yes ? "checkStuffYesButton" : "checkStuffNoButton");
            Engine.Step();
            Assert.False(F<GameObject>("checkStuffPanel").activeSelf);
            Engine.Step();
        }

        [Fact]
        public void SaveAsAsksBeforeOverwritingQuickSavesAndDeletesAfterConfirmation()
        {
            Timeline("120", "2", "0");
            // Written after the scene is built, and still listed once the save panel opens, so the
            // panel reads the folder when it opens.
            File.WriteAllText(Global.levelsPath + "old.txt", LevelText);
            Select(3);
            Put(1, 1);
            Put(3, 5);
            Select(7);
            Put(9, 9);
            Details("Night Drive", "Ana", "Drive", "The Band");
            // One cave type and one particle are the least that unlock Save in the details panel.
            Tick(F<Toggle[]>("levelDetailCaveTypes")[0]);
            Tick(F<Toggle[]>("levelDetailCaveParticles")[1]);
            // Saving from details opens the save panel, with the title plus ".txt" as the default
            // name.
            Click("levelDetailSave");
            Assert.Equal("Night Drive.txt", F<InputField>("saveAsInput").text);
            Assert.NotNull(Row("old.txt"));

            string path = Global.levelsPath + "drive.txt";
            // A new name is saved without a question, and its row appears in the list.
            F<InputField>("saveAsInput").SubmitText("drive");
            Click("saveAsButton");
            Engine.Step();
            Assert.Equal("Level saved", Outcome());
            Assert.NotNull(Row("drive.txt"));
            // Saving a level records the contributor achievement.
            Assert.True(SteamStats.Instance.GetAchv(SteamEnumAchv.API_achv_contributor));

            // The file is changed on disk, so the No answer can be checked by its content being
            // unchanged.
            File.WriteAllText(path, "mine");
            Click("saveAsButton");
            Engine.Step();
            Answer("Overwrite it?", false);
            Assert.Equal("mine", File.ReadAllText(path));
            // The row's own save button asks the same question; Yes overwrites.
            Click(Row("drive.txt").saveButton);
            Engine.Step();
            Answer("Overwrite it?", true);
            Assert.Equal("Level overwritten", Outcome());

            // Back in the editor, quick save writes over the same file without asking, and no other whose name holds it.
            File.WriteAllText(Global.levelsPath + "old_drive.txt", "mine");
            // Two backs return from the save panel to the editor.
            Click(F<GameObject>("saveFilePanel").transform.Find("Back").GetComponent<Button>());
            Click("levelDetailBack");
            Select(9);
            Put(2, 2);
            // Quick save now goes to drive.txt, the last name saved, without the confirmation
            // panel. old_drive.txt, whose name contains drive, keeps its content.
            Click("quickSaveButton");
            Engine.Step();
            Assert.False(F<GameObject>("checkStuffPanel").activeSelf);
            Assert.Equal(1, Notified("<color=#33ff33ff>Level was saved successfully!\nName: </color>drive.txt"));
            Assert.Equal("mine", File.ReadAllText(Global.levelsPath + "old_drive.txt"));

            // The file imports back to the same level.
            Level again = LevelLogic.ImportLevel("drive.txt", File.ReadAllText(path));
            // Reading the saved file back gives the same texts and spawn ticks 3, 7 and 9. Each
            // pptList entry is (lane, type), so lane 1 type 1 and lane 5 type 3. Exporting both
            // levels must give the same text.
            Assert.Equal(new[] { "Night Drive", "Ana", "Drive", "The Band", "drive.wav" }, new[] { again.title, again.author, again.songName, again.songArtist, again.songFile });
            Assert.Equal(new[] { 3, 7, 9 }, again.pulseList.Select(p => p.spawnTick));
            Assert.Equal(new[] { new Vector2(1, 1), new Vector2(5, 3) }, again.pulseList[0].pptList);
            Assert.Equal(LevelLogic.ExportLevel(Level), LevelLogic.ExportLevel(again));

            // Deleting asks first.
            Click("setDetailsButton");
            // The save panel is opened again through details to reach the old.txt row.
            Engine.Step();
            Click("levelDetailSave");
            // Delete asks first. No keeps the file; Yes removes the file and its row, and reports
            // "Level deleted".
            Click(Row("old.txt").removeButton);
            Engine.Step();
            Answer("Delete it?", false);
            Assert.True(File.Exists(Global.levelsPath + "old.txt"));
            Click(Row("old.txt").removeButton);
            Engine.Step();
            Answer("Delete it?", true);
            Assert.False(File.Exists(Global.levelsPath + "old.txt"));
            Assert.Equal("Level deleted", Outcome());
            Assert.Null(Row("old.txt"));
            World.NoErrors();
        }

        [Fact]
        public void TryLevelPlaysTheEditorsLevelAndClipInTheGameAndThePauseMenuReturnsToIt()
        {
            Timeline("120", "2", "0");
            Details("Night Drive", "Ana", "Drive", "The Band");
            Tick(F<Toggle[]>("levelDetailCaveTypes")[1]);
            Tick(F<Toggle[]>("levelDetailCaveParticles")[0]);
            Click("levelDetailBack");
            // With no enemies, try is refused with a notification and no level is handed to the
            // game.
            Click("tryLevelButton");
            Assert.Equal(1, Notified("There are no enemies!"));
            Assert.Null(SongsArray.currentLevel);

            Select(5);
            Put(6, 4);
            // References are kept to check with Assert.Same that the game gets this level object
            // and this clip, not copies read from disk.
            Level level = Level;
            AudioClip clip = level.song;
            // Trying marks the level as an editor level and writes the quick-save file before the
            // scene changes.
            Click("tryLevelButton");
            Assert.Same(level, SongsArray.currentLevel);
            Assert.Equal(LevelType._levelEditor, level.type);
            Assert.Same(clip, level.song);
            Assert.Equal(new[] { 5 }, level.pulseList.Select(p => p.spawnTick));
            Assert.True(File.Exists(Global.levelsPath + "Night Drive_Quicksave.txt"));
            // Waits for both the scene name and the end of the transition, since the name can
            // change while the transition still runs.
            World.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene" && !TransitionManager.isTransitioning, 6f);

            // The game plays the editor's level and clip; its enemy comes on tick 5.
            Assert.Same(level, GameManager.actualLevel);
            // The first spawned enemy is the one put on lane 4 at tick 5.
            World.RunUntil(() => Play.Music.isPlaying && Play.Find<EnemiesSpawner>().currentEnemies.Count > 0, 8f);
            Assert.Same(clip, Play.Music.clip);
            Assert.Equal(4, Play.Find<EnemiesSpawner>().currentEnemies[0].GetComponent<Enemy>().lane);

            // Back to the editor from the pause menu: it opens on the handed level's ticks.
            Input.PressButton("Start");
            // The Start button opens the pause menu. Its return button isn't an editor field, so
            // it is found by name and invoked directly.
            World.RunUntil(() => PauseMenuManager.pause, 1f);
            GameObject.Find("ReturnToLevelEditor").GetComponent<Button>().onClick.Invoke();
            World.RunUntil(() => SceneManager.GetActiveScene().name == "LevelEditor" && !TransitionManager.isTransitioning, 6f);
            Engine.Step();
            // The editor scene was loaded again, so ed is found anew before any field is read.
            ed = Object.FindObjectOfType<LevelEditorManager>();
            // Coming back clears the handed level, while the editor keeps the same level object
            // and clip.
            Assert.Null(SongsArray.currentLevel);
            Assert.Same(level, Level);
            Assert.Same(clip, ed.GetComponent<AudioSource>().clip);
            Assert.Equal(36, LevelEditorManager.tickUIPrefabDic.Count);
            Assert.Equal("---f-----", Shown(5));
            Assert.True(F<Button>("tryLevelButton").isActiveAndEnabled && F<Slider>("slider").isActiveAndEnabled);
            // The editor reopens on the timeline: the tick row is rebuilt (36 ticks, tick 5
            // showing f), and sync and song loading stay hidden.
            Assert.False(F<Button>("syncButton").gameObject.activeSelf || F<Button>("loadSongButton").transform.parent.gameObject.activeSelf);
            Select(5);
            // The same type on the same lane removes the enemy, so the new quick save has no spawn
            // line for tick 5.
            Put(6, 4);
            Click("quickSaveButton");
            Engine.Step();
            Assert.DoesNotContain("\n5 ", File.ReadAllText(Global.levelsPath + "Night Drive_Quicksave.txt"));
            World.NoErrors();
        }
    }
}
