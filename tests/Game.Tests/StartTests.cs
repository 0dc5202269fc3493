// Jobs 1-4 and 13: boot, save and load, level files, languages, Steam.
using System.Collections.Generic;
using System.IO;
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
    /// Covers what happens before and outside the menu: boot paths and the objects kept across
    /// scenes, the save file written locally and to the cloud folder and read back by cloud sync, a
    /// full level run through Program.Main, the level text format, language switching for labels,
    /// and Steam stats and the profile. Most tests begin with World.Start and its fresh data
    /// folder; the two parsing tests call LevelLogic directly. LevelText is one complete level file
    /// that the tests change with string replacements.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Fourteen header lines, ending with EnemiesSpawn:, then four pulse lines. Each pulse line
        /// is a time followed by lane-letter pairs. Night Drive's score hash is built from Title,
        /// SongName, SongArtist and Author.
        /// </summary>
        const string LevelText =
            "Title: Night Drive\nAuthor: Ana\nSongFile: drive.wav\nSongName: Drive\nSongArtist: The Band\nDuration: 1:30\n" +
            "BeatDelay: 2\nBeatOffset: 15\nBPM: 120\nDificulty: Hard\nCaveSpeed: 30\nCaveTypes: 0/1\nCaveParticles: 2\nEnemiesSpawn:\n" +
            "8 1a 5c\n12 9m\n16 2b 3d 4e 6f 7g 8h 9i\n20 1j 2k 3l";

        [Fact]
        public void BootSetsPathsAndKeepsPersistentObjectsAcrossScenes()
        {
            string folder = World.Start();

            // Both folder paths end in "/" and exist once boot has finished.
            Assert.Equal(Path.Combine(folder, "Levels") + "/", Global.levelsPath);
            Assert.Equal(Path.Combine(folder, "Music") + "/", Global.musicPath);
            Assert.True(Directory.Exists(Global.levelsPath) && Directory.Exists(Global.musicPath));
            Assert.Equal(Path.Combine(folder, "Persistent", "SaveFile.bsav"), Global.saveFilePath);
            Assert.Equal(0, Global.currentSaveData.clearedTotal);

            SceneManager.LoadScene("LevelEditor");
            SceneManager.LoadScene("MainMenu");
            // All four objects are still alive after two scene loads.
            Assert.True(Global.Instance && SteamStats.Instance && LocalizationManager.instance && TransitionManager.Instance);

            // A second copy in a scene goes and leaves the progress in memory alone.
            Engine.Step();
            Global.currentSaveData.clearedTotal = 2;
            // A second Global is destroyed by the next step. Unity's bool conversion of a
            // destroyed object is false, and the progress set just before stays at 2.
            Global copy = Inspector.Add<Global>("Global", null);
            Engine.Step();
            Assert.False(copy);
            Assert.Equal(2, Global.currentSaveData.clearedTotal);
        }

        [Fact]
        public void SaveWritesLocalAndCloudCopiesThatCloudSyncReadsBack()
        {
            World.Start();
            SaveData data = Global.currentSaveData;
            data.clearedTotal = 3;
            data.stars = 7;
            data.comHashTable["Night DriveDriveThe BandAna"] = 912345;
            data.activeSkinUfo = SkinName.Golden;

            Assert.True(SaveLoad.Save(data, Global.saveFilePath));
            Assert.True(File.Exists(Global.saveFilePath));
            // The cloud copy under SteamRemoteStorage.Folder matches the local file byte for byte.
            Assert.Equal(File.ReadAllBytes(Global.saveFilePath), File.ReadAllBytes(Path.Combine(SteamRemoteStorage.Folder, "SaveFile.bsav")));
            // Another path is a file of its own, here and in the cloud.
            byte[] main = File.ReadAllBytes(Global.saveFilePath);
            data.stars = 8;
            // Saving to another path leaves SaveFile.bsav unchanged both on disk and in the cloud.
            Assert.True(SaveLoad.Save(data, Path.Combine(Path.GetDirectoryName(Global.saveFilePath), "Slot2.bsav")));
            Assert.Equal(main, File.ReadAllBytes(Global.saveFilePath));
            Assert.Equal(main, File.ReadAllBytes(Path.Combine(SteamRemoteStorage.Folder, "SaveFile.bsav")));
            data.stars = 7;

            int loaded = 0;
            SaveLoad.gameLoaded += () => loaded++;
            // Empty progress in memory, so only CloudSync can bring the saved values back.
            Global.currentSaveData = new SaveData(new System.Collections.Hashtable(), new System.Collections.Hashtable(), SkinName.Classic, SkinName.Classic, SkinName.Classic, 0, 0, 0, 0, 0, 0, Global.userID, "");
            var sync = Inspector.Add<SteamSync>("SteamSync", null);
            sync.CloudSync();

            Assert.True(SteamSync.syncEnded);
            // One sync raises gameLoaded once and stamps the loaded data with the running
            // Application.version.
            Assert.Equal(1, loaded);
            Assert.Equal(3, Global.currentSaveData.clearedTotal);
            Assert.Equal(7, Global.currentSaveData.stars);
            Assert.Equal(912345, (int)Global.currentSaveData.comHashTable["Night DriveDriveThe BandAna"]);
            Assert.Equal(SkinName.Golden, Global.currentSaveData.activeSkinUfo);
            Assert.Equal(Application.version, Global.currentSaveData.version);

            // The local file serves when the cloud has none; with neither, the data is fresh.
            SteamRemoteStorage.FileDelete("SaveFile.bsav");
            // With no cloud copy, the local file is loaded instead.
            sync.CloudSync();
            Assert.Equal(3, Global.currentSaveData.clearedTotal);
            File.Delete(Global.saveFilePath);
            // With neither copy, the shared freshSaveData instance becomes current.
            sync.CloudSync();
            Assert.Same(Global.freshSaveData, Global.currentSaveData);
            Assert.Equal(0, Global.currentSaveData.clearedTotal);
        }

        [Fact]
        public void HostPlaysALevelWithTheStoredAircraftAndKeepsItsBestScoreInTheSave()
        {
            string folder = World.Start();
            // The stored aircraft 2 is what makes PlayerShip3 the ship in play.
            PlayerPrefs.SetInt("aircraft", 2);
            World.Wav(Path.Combine(folder, "Music", "drive.wav"), 8f, 8000);
            // Adding 14 keeps "EnemiesSpawn:\n" in the header. The duration is set to match the 8
            // s WAV and BeatDelay to 0.
            string header = LevelText.Substring(0, LevelText.IndexOf("EnemiesSpawn:\n") + 14).Replace("Duration: 1:30", "Duration: 0:08").Replace("BeatDelay: 2", "BeatDelay: 0");
            // Two pulses, at times 4 and 6, both as "5a" (lane 5, letter a).
            File.WriteAllText(Path.Combine(folder, "Levels", "drive.txt"), header + "4 5a\n6 5a");
            Engine.Reset();

            // The arguments are the data folder, the scene, a level path relative to that folder,
            // and the number of frames to run. A return value of 0 means the run succeeded.
            Assert.Equal(0, Program.Main(new[] { folder, "--scene", "GameScene", "--level", "Levels/drive.txt", "--frames", "1500" }));
            Assert.NotNull(Object.FindObjectOfType<PlayerShip3>());
            var saved = (SaveData)new BinaryFormatter().Deserialize(File.OpenRead(Path.Combine(folder, "Persistent", "SaveFile.bsav")));
            int best = (int)saved.comHashTable["Night DriveDriveThe BandAna"];
            // The run must leave a positive best score for Night Drive in the save file.
            Assert.True(best > 0);
        }

        [Fact]
        public void ImportAndExportLevelRoundTrip()
        {
            // CRLF line endings are accepted by the import.
            Level level = LevelLogic.ImportLevel("drive.txt", LevelText.Replace("\n", "\r\n"));

            Assert.Equal("Night Drive", level.title);
            Assert.Equal("The Band", level.songArtist);
            Assert.Equal(120f, level.songBPM);
            Assert.Equal(2f, level.songBeatDelay);
            Assert.Equal(15.0, level.songBeatOffset);
            Assert.Equal(LevelDifficulty._hard, level.difficulty);
            Assert.Equal(new List<int> { 0, 1 }, level.caveTypes);
            Assert.Equal("Night DriveDriveThe BandAna", level.hash);
            Assert.Equal(4, level.pulseList.Count);
            // A lane number and a letter make one pair: "8 1a 5c" gives (1,1) and (5,3), and "9m"
            // gives (9,13).
            Assert.Equal(new[] { new Vector2(1, 1), new Vector2(5, 3) }, level.pulseList[0].pptList);
            Assert.Equal(new Vector2(9, 13), level.pulseList[1].pptList[0]);
            Assert.Equal(7, level.pulseList[2].pptList.Count);

            string exported = LevelLogic.ExportLevel(level);
            // Export writes all nine lanes of every pulse, with x where a lane is empty.
            Assert.Contains("\n8 1a 2x 3x 4x 5c 6x 7x 8x 9x", exported);
            Level again = LevelLogic.ImportLevel("drive.txt", exported);
            // Exporting again after a re-import gives the same text.
            Assert.Equal(exported, LevelLogic.ExportLevel(again));
            Assert.Equal(level.pulseList.Count, again.pulseList.Count);
        }

        [Fact]
        public void LevelImportHandlesBadValuesAndLines()
        {
            string text = LevelText.Replace("BPM: 120", "BPM: 300").Replace("BeatDelay: 2", "BeatDelay: x").Replace("Dificulty: Hard", "Dificulty: ?")
                + "\nnot a pulse\n24 0a 1z 2c9 x\n";
            Level level = LevelLogic.ImportLevel("bad.txt", text);

            // BPM 300 and BeatDelay "x" both come back as -1, and an unknown difficulty falls back
            // to medium.
            Assert.Equal(-1f, level.songBPM);
            Assert.Equal(-1f, level.songBeatDelay);
            Assert.Equal(LevelDifficulty._medium, level.difficulty);
            Assert.Equal(5, level.pulseList.Count);
            Assert.Equal(new[] { new Vector2(2, 3) }, level.pulseList[4].pptList);

            // A header without the pulse line gives no pulses; fewer lines than the header, or a bad
            // cave speed, fail the import.
            string header = string.Join("\n", LevelText.Split('\n'), 0, 13);
            Assert.Empty(LevelLogic.ImportLevel("short.txt", header).pulseList);
            Assert.ThrowsAny<System.Exception>(() => LevelLogic.ImportLevel("shorter.txt", string.Join("\n", LevelText.Split('\n'), 0, 12)));
            Assert.ThrowsAny<System.Exception>(() => LevelLogic.ImportLevel("cave.txt", LevelText.Replace("CaveSpeed: 30", "CaveSpeed: fast")));
        }

        [Fact]
        public void LanguageChangeUpdatesLocalizedTextsAndUnknownKeysShowMissing()
        {
            World.Start();
            Text label = null, unknown = null;
            Engine.Build(() =>
            {
                label = Inspector.Add<Text>("Label", null);
                label.gameObject.AddComponent<LocalizedText>().key = "difficulty_hard";
                unknown = Inspector.Add<Text>("Unknown", null);
                unknown.gameObject.AddComponent<LocalizedText>().key = "no_such_key";
            });
            // Labels take their text on the next step after the language loads.
            LocalizationManager.instance.LoadLocalizedText(0);
            Engine.Step();
            Assert.Equal("Hard", label.text);

            // After this switch the label changes at once, and an unknown key shows missing_loc.
            LocalizationManager.instance.LoadLocalizedText(1);
            Assert.Equal("Difícil", label.text);
            Assert.Equal(1, LocalizationManager.instance.currentLanguage);
            Assert.Equal("missing_loc", unknown.text);

            // A label destroyed in its scene lets go of the language event.
            LocalizedText gone = unknown.GetComponent<LocalizedText>();
            Object.Destroy(unknown.gameObject);
            Engine.Step();
            // Once the label is destroyed, it no longer appears among the targets of
            // OnLanguageChange.
            Assert.DoesNotContain(LocalizationManager.OnLanguageChange.GetInvocationList(), d => ReferenceEquals(d.Target, gone));
            World.NoErrors();
        }

        [Fact]
        public void SteamStatsAndProfile()
        {
            World.Start();
            SteamClientSettings.personaName = "Ana";
            Engine.Step();

            // Stats and achievements read back in memory at once. The stats file may take up to 2
            // s to appear.
            Assert.True(SteamStats.Instance.SetStat(SteamEnumStats.API_clears, 5));
            Assert.True(SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_basic));
            Assert.Equal(5, SteamStats.Instance.GetStat(SteamEnumStats.API_clears));
            Assert.True(SteamStats.Instance.GetAchv(SteamEnumAchv.API_achv_basic));
            Assert.False(SteamStats.Instance.GetAchv(SteamEnumAchv.API_achv_destroyer));
            World.RunUntil(() => File.Exists(SteamUserStats.FilePath), 2f);
            Assert.Contains("API_clears 5", File.ReadAllText(SteamUserStats.FilePath));

            // A store that fails before the stats are received leaves later stores free to run.
            Engine.Step();
            // Reset leaves the client without received stats, so the store that follows fails. The
            // test then checks that later stores still reach the file.
            SteamClientSettings.Reset();
            SteamStats.Instance.StoreStats();
            Engine.RunSeconds(1.2f);
            SteamStats.Instance.RetrieveStats();
            SteamStats.Instance.SetStat(SteamEnumStats.API_clears, 6);
            World.RunUntil(() => File.ReadAllText(SteamUserStats.FilePath).Contains("API_clears 6"), 2f);

            LocalizationManager.instance.LoadLocalizedText(0);
            Global.currentSaveData.clearedTotal = 4;
            // The profile's clear count comes from these values rather than from a save file.
            SongsArray.clearedSongs = 4;
            SteamProfile profile = null;
            Engine.Build(() =>
            {
                profile = Inspector.Add<SteamProfile>("Profile", null);
                profile.Set("steamImage", Inspector.Add<Image>("Avatar", profile.transform));
                foreach (string t in new[] { "steamName", "clearedText", "perfectText", "starsText" })
                    profile.Set(t, Inspector.Add<Text>(t, profile.transform));
            });
            // The profile's fields are filled one second after SetSteamProfile, including a sprite
            // for the avatar.
            profile.SetSteamProfile();
            Engine.RunSeconds(1f);

            Assert.Equal("Ana", ((Text)profile.Get("steamName")).text);
            Assert.Equal("Cleared: 4", ((Text)profile.Get("clearedText")).text);
            Assert.NotNull(((Image)profile.Get("steamImage")).sprite);
            World.NoErrors();
        }
    }
}
