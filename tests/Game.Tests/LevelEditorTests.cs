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
        const string LevelText =
            "Title: Night Drive\nAuthor: Ana\nSongFile: drive.wav\nSongName: Drive\nSongArtist: The Band\nDuration: 0:20\n" +
            "BeatDelay: 2\nBeatOffset: 15\nBPM: 120\nDificulty: Hard\nCaveSpeed: 35\nCaveTypes: 1\nCaveParticles: 0/2\nEnemiesSpawn:\n" +
            "3 1a 5c\n7 9m";

        static LevelEditorManager ed;

        static T F<T>(string field) { return (T)ed.Get(field); }
        static Level Level { get { return F<Level>("level"); } }

        /// <summary>Clicks a button as the player can: only an active, interactable one.</summary>
        static void Click(Button b)
        {
            Assert.True(b.isActiveAndEnabled && b.IsInteractable(), b.name + " can't be clicked");
            b.onClick.Invoke();
        }
        static void Click(string field) { Click(F<Button>(field)); }

        /// <summary>A silent 8-bit mono WAV written by hand into Music/.</summary>
        static void Wav(string name, float seconds)
        {
            int rate = 1000, n = (int)(seconds * rate);
            using (var w = new BinaryWriter(File.Create(Global.musicPath + name)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + n); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate); w.Write((short)1); w.Write((short)8);
                w.Write("data".ToCharArray()); w.Write(n); w.Write(Enumerable.Repeat((byte)128, n).ToArray());
            }
        }

        /// <summary>A fresh start (language loaded, as the menu does), then the editor scene.</summary>
        static void Open()
        {
            World.Start();
            LocalizationManager.instance.LoadLocalizedText(0);
            Wav("drive.wav", 20f);
            SceneManager.LoadScene("LevelEditor");
            Engine.Step();
            ed = Object.FindObjectOfType<LevelEditorManager>();
        }

        static List<string> Rows()
        {
            return F<Transform>("OpenFileButtonContainer").Cast<Transform>().Select(t => t.GetComponentInChildren<InputField>().text).ToList();
        }

        /// <summary>Picks a file's row in the open-file panel.</summary>
        static void Pick(string file)
        {
            Engine.Step();
            Transform row = F<Transform>("OpenFileButtonContainer").Cast<Transform>().First(t => t.GetComponentInChildren<InputField>().text.EndsWith(file));
            Click(row.GetComponent<Button>());
        }

        static void LoadSong(string file)
        {
            Click("loadSongButton");
            Pick(file);
            World.RunUntil(() => F<Text>("loadSongPathText").text == file && Level.song != null, 2f);
        }

        static void Sync(string bpm, string delay, string offset)
        {
            Click("syncButton");
            F<InputField>("BPMInput").SubmitText(bpm);
            F<InputField>("beatDelayInput").SubmitText(delay);
            F<InputField>("beatOffsetInput").SubmitText(offset);
        }

        /// <summary>New level, the 20 s song, sync at the given values, Continue: the timeline.</summary>
        static void Timeline(string bpm, string delay, string offset)
        {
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
            File.WriteAllText(Global.musicPath + "notes.txt", "");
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
            Wav("long.wav", 600f);
            Click("newLevelButton");

            LoadSong("tone.ogg");
            Assert.Equal(3f, Level.song.length, 2);
            LoadSong("tone.mp3");
            Assert.InRange(Level.song.length, 3f, 3.2f);
            AudioClip mp3 = Level.song;

            Click("loadSongButton");
            Pick("long.wav");
            World.RunUntil(() => F<Text>("loadSongPathText").text == "The song is too long (10 minutes at most)", 2f);
            Assert.Same(mp3, Level.song);

            Click("loadSongButton");
            Engine.Step();
            Click(F<GameObject>("openFilePanel").transform.Find("Exit").GetComponent<Button>());
            Engine.RunSeconds(0.2f);
            Assert.Same(mp3, Level.song);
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
            Assert.Equal(new[] { "broken.txt", "drive.txt" }, Rows().OrderBy(r => r));
            Pick("broken.txt");
            World.RunUntil(() => F<Text>("loadLevelPathText").text == "The level could not be read", 1f);
            Assert.Equal(Color.red, F<Text>("loadLevelPathText").color);

            Click("loadLevelButton");
            Pick("drive.txt");
            World.RunUntil(() => Level.song != null, 2f);
            Assert.Equal("drive.txt", F<Text>("loadLevelPathText").text);
            Assert.Equal("Night Drive", Level.title);
            Assert.Equal("drive.wav", F<Text>("loadSongPathText").text);
            Assert.Equal(20f, Level.song.length, 2);

            Click("syncButton");
            Assert.Equal("120", F<InputField>("BPMInput").text);
            Assert.Equal("2", F<InputField>("beatDelayInput").text);
            Assert.Equal("15", F<InputField>("beatOffsetInput").text);
            Assert.True(F<Button>("SongDetailsContinue").IsInteractable());
            World.NoErrors();
        }

        static Button Child(string panelField, string name)
        {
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
            Assert.True(next.IsInteractable());

            // While typing, a value out of range (or no number) locks Continue; ending the edit clamps it.
            foreach (var typed in new[] { (bpm, "39", "120"), (bpm, "251", "120"), (bpm, "fast", "120"), (delay, "61", "1"), (offset, "1000", "0") })
            {
                typed.Item1.text = typed.Item2;
                Assert.False(next.IsInteractable(), typed.Item2);
                typed.Item1.text = typed.Item3;
                Assert.True(next.IsInteractable());
            }
            bpm.SubmitText("300");
            Assert.Equal("250", bpm.text);
            bpm.SubmitText("120");

            // The preview plays the song with the metronome: a click and a red flash on each beat (1 s, 1.5 s, 2 s).
            AudioSource clicks = F<MetronomePro>("metronome").metronomeAudioSource;
            Click(Child("songDetailsMenu", "Play"));
            Engine.RunSeconds(1.01f);
            Assert.Single(clicks.oneShots);
            Assert.Equal(Color.red, F<Text>("metronomeImg").color);
            Engine.RunSeconds(1.05f);
            Assert.Equal(3, clicks.oneShots.Count);
            Assert.Equal(Color.white, F<Text>("metronomeImg").color);
            Click(Child("songDetailsMenu", "Stop"));
            Engine.RunSeconds(1f);
            Assert.Equal(3, clicks.oneShots.Count);
            Assert.False(F<MetronomePro>("metronome").GetComponent<AudioSource>().isPlaying);

            // Tap tempo: Space every half second shows 120; two quiet seconds reset it.
            for (int i = 0; i < 5; i++)
            {
                Input.PressKey(KeyCode.Space);
                Engine.RunSeconds(0.5f);
                Input.ReleaseKey(KeyCode.Space);
            }
            Assert.Equal("120", F<Text>("tapButtonText").text);
            Engine.RunSeconds(2.5f);
            Assert.Equal("Tap", F<Text>("tapButtonText").text);
            World.NoErrors();
        }
    }
}
