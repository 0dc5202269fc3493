// Stand-in for UnityEngine.SceneManagement: scenes are built by builders that the host registers by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Registers the code that builds a scene's objects (the host's part of the player).</summary>
        public static void Register(string name, Action builder)
        {
            builders[name] = builder;
        }

        public static Scene GetActiveScene() { return active; }

        /// <summary>Unloads the scene's objects and builds the named one now.</summary>
        public static void LoadScene(string name)
        {
            Action builder;
            if (!builders.TryGetValue(name, out builder)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            Scene previous = active;
            Engine.UnloadScene();
            active = new Scene { name = name };
            Engine.Build(builder);
            if (activeSceneChanged != null) activeSceneChanged(previous, active);
        }

        /// <summary>Loads over the next frames: progress stops at 0.9 until allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        internal static void Update()
        {
            foreach (var p in pending.ToArray())
            {
                p.Value.progress = 0.9f;
                if (!p.Value.allowSceneActivation) continue;
                pending.Remove(p);
                LoadScene(p.Key);
                p.Value.Complete();
            }
        }

        internal static void Reset() { pending.Clear(); active = new Scene(); activeSceneChanged = null; }
    }
}
