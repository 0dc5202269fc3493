// Jobs 15-21 and 23: the game scene ("GameScene") as the host builds it, driven through the frame loop.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starts the game scene on a level, as the menu hands it on.</summary>
    static class Play
    {
        public const string Header = "Title: Night Drive\nAuthor: Ana\nSongFile: {0}\nSongName: Drive\nSongArtist: The Band\nDuration: 0:20\nBeatDelay: {1}\n" +
            "BeatOffset: {2}\nBPM: 120\nDificulty: {3}\nCaveSpeed: 30\nCaveTypes: {4}\nCaveParticles: 0/2\nEnemiesSpawn:\n";

        public static Level Level(string pulses, LevelType type = LevelType._community, int ship = 0, string difficulty = "Medium",
            string song = "drive.wav", float delay = 0f, int offset = 0, string caves = "0/1")
        {
            World.Start();
            Wav(Path.Combine(Global.musicPath, "drive.wav"), 20f);
            Level level = LevelLogic.ImportLevel("drive.txt", string.Format(Header, song, delay, offset, difficulty, caves) + pulses);
            level.type = type;
            level.ship = ship;
            if (type != LevelType._community) level.song = Boot.Clip("bundled", 20f);
            SongsArray.currentLevel = level;
            LocalizationManager.instance.LoadLocalizedText(0);
            SceneManager.LoadScene("GameScene");
            return level;
        }

        /// <summary>A 16-bit mono WAV holding a 440 Hz tone.</summary>
        public static void Wav(string path, float seconds)
        {
            int rate = 8000, n = (int)(rate * seconds);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
                for (int i = 0; i < n; i++) w.Write((short)(Math.Sin(2 * Math.PI * 440 * i / rate) * 16000));
            }
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
        public static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }
        public static T Field<T>(object o, string field) { return (T)o.Get(field); }
        public static string Text(object o, string field) { return Field<Text>(o, field).text; }
        public static AudioSource Music { get { return GameObject.Find("MusicSource").GetComponent<AudioSource>(); } }
        public static void InputEnabled() { World.RunUntil(() => Field<bool>(Find<PlayerController>(), "inputEnabled"), 5f); }
    }

    public class GameSceneTests
    {
        [Fact]
        public void CommunityLevelsPlayWavAndMp3SongsOnTheMetronomeBeat()
        {
            Play.Level("8 5a", delay: 1f, offset: 250);
            int beats = 0;
            GameManager.beat1 += () => beats++;
            var metronome = Play.Find<MetronomePro>();
            Engine.RunSeconds(0.9f);
            Assert.False(Play.Music.isPlaying);
            World.RunUntil(() => Play.Music.isPlaying, 1f);
            Assert.Equal("drive", Play.Music.clip.name);
            Assert.Equal(20f, Play.Music.clip.length, 2);
            Assert.Equal(0.5, metronome.interval, 6);
            Assert.Equal(1.25, metronome.songTickTimes[0], 6);
            Assert.Equal(1.75, metronome.songTickTimes[1], 6);
            World.RunUntil(() => Play.Music.time > 3.3f, 5f);
            Assert.Equal(5, beats);
            Assert.Equal(5, metronome.CurrentTick);

            Play.Level("8 5a", song: "tone.mp3");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "tone.mp3"), Global.musicPath + "tone.mp3");
            World.RunUntil(() => Play.Music.isPlaying, 2f);
            Assert.Equal(22050, Play.Music.clip.frequency);
            Assert.InRange(Play.Music.clip.length, 1.9f, 2.2f);
            var data = new float[2000];
            Play.Music.clip.GetData(data, 11025);
            Assert.True(data.Max() > 0.3f);
            World.NoErrors();
        }
    }
}
