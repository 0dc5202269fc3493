// Test helper: a fresh start of the game in a new data folder, as the host does it, with the
// engine, the stand-ins and the game's static state back to where a new process would have them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class World
    {
        static List<KeyValuePair<FieldInfo, object>> statics;

        /// <summary>Boots the game in a new data folder and returns the folder.</summary>
        public static string Start()
        {
            Engine.Reset();
            Steamworks.SteamClientSettings.Reset();
            RestoreGameStatics();
            Debug.echo = false;
            UnityEngine.Random.InitState(1);
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Host.Boot.Start(folder);
            return folder;
        }

        /// <summary>The game's statics as a new process has them (recorded once, then put back).</summary>
        static void RestoreGameStatics()
        {
            if (statics == null)
            {
                statics = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type t in typeof(Global).Assembly.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
                return;
            }
            foreach (var pair in statics)
            {
                pair.Key.SetValue(null, pair.Value);
                if (pair.Value is IDictionary) ((IDictionary)pair.Value).Clear();
                else if (pair.Value is IList && !((IList)pair.Value).IsFixedSize) ((IList)pair.Value).Clear();
            }
        }

        /// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
        public static void RunUntil(Func<bool> condition, float seconds)
        {
            Assert.True(Engine.RunUntil(condition, (int)(seconds / Engine.frameStep)), "condition not reached in " + seconds + " s");
        }

        /// <summary>Writes a 16-bit mono WAV file of a 440 Hz tone.</summary>
        public static void Wav(string path, float seconds, int rate)
        {
            int n = (int)(rate * seconds);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + 2 * n); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(2 * n);
                for (int i = 0; i < n; i++) w.Write((short)(12000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
        }

        public static void NoErrors()
        {
            Assert.True(Debug.errorCount == 0, string.Join("\n", Debug.history.FindAll(l => l.StartsWith("Error") || l.StartsWith("Exception"))));
        }
    }
}
