// Stand-in for the Steamworks client (one local user; headless replacement): SteamAPI, the callback queue and the host's settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>What the host or a test sets: whether Steam is running and who the local user is.</summary>
    public static class SteamClientSettings
    {
        /// <summary>False makes SteamAPI.Init and SteamManager.Initialized false (the code takes its no-Steam paths).</summary>
        public static bool running = true;
        public static ulong userId = 76561198000000001UL;
        public static string personaName = "Player";


        /// <summary>Forgets what is held in memory: loaded stats, rich presence and callbacks not yet delivered.</summary>
        public static void Reset()
        {
            SteamAPI.pending.Clear();
            SteamUserStats.Unload();
            SteamFriends.richPresence.Clear();
        }
    }

    public static class SteamAPI
    {
        internal static readonly List<Action> pending = new List<Action>();

        public static bool Init() { return SteamClientSettings.running; }

        /// <summary>Delivers the queued callbacks to their handlers (SteamManager.Update calls it every frame).</summary>
        public static void RunCallbacks()
        {
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action a in batch) Engine.Safely(a);
        }

        internal static void Post<T>(T data) where T : struct
        {
            pending.Add(() => Callback<T>.Dispatch(data));
        }
    }

    /// <summary>A registered handler for callbacks of type T; every live handler gets each one.</summary>
    public sealed class Callback<T> where T : struct
    {
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly Action<T> handler;

        Callback(Action<T> handler) { this.handler = handler; }

        public static Callback<T> Create(Action<T> func)
        {
            var cb = new Callback<T>(func);
            registered.Add(cb);
            return cb;
        }

        /// <summary>Handlers whose component was destroyed are dropped (in Steam their Callback would be collected).</summary>
        static bool Dead(Callback<T> cb)
        {
            var o = cb.handler.Target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal static void Dispatch(T data)
        {
            registered.RemoveAll(Dead);
            foreach (Callback<T> cb in registered.ToArray()) Engine.Safely(() => cb.handler(data));
        }
    }
}
