// Stand-in for UnityEngine.Animator (headless engine stub: records triggers and bools, and plays the animation events the scene gives a clip).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is animated. The scene builder may give a clip (named after the trigger that starts it, or the
    /// defaultState) its animation events: AddClipEvent(clip, seconds, method). SetTrigger on a clip with events
    /// starts it, and each event then calls the method on the MonoBehaviours of this GameObject that many
    /// seconds later (scaled time times speed, while the Animator is enabled and its object active), as Unity's
    /// animation events do. A trigger without events is only recorded. Deactivating the object or disabling the
    /// Animator drops the clip, as Unity rewinds the Animator then.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable] class ClipEvent { public string clip; public float time; public string method; }
        [Serializable] class ClipLoop { public string clip; public float length; }
        [Serializable] class BoolParameter { public string name; public bool value; }

        // Settings and records: fields, so Instantiate copies them.
        List<ClipEvent> clipEvents = new List<ClipEvent>();
        List<ClipLoop> clipLoops = new List<ClipLoop>();
        List<BoolParameter> bools = new List<BoolParameter>();
        List<string> triggers = new List<string>();
        string entryClip;

        public float speed { get; set; } = 1f;

        /// <summary>Every trigger set, in order (for tests).</summary>
        public IList<string> firedTriggers { get { return triggers.AsReadOnly(); } }
        /// <summary>The bools set so far and their current values (for tests).</summary>
        public IDictionary<string, bool> boolValues { get { return bools.ToDictionary(b => b.name, b => b.value); } }

        /// <summary>The clip that plays (its events fire) whenever the Animator becomes enabled on an active object.</summary>
        public string defaultState
        {
            get { return entryClip; }
            set { entryClip = value; Schedule(Run); }
        }

        /// <summary>Gives a clip an animation event: `method` is called `time` seconds into the clip.</summary>
        public void AddClipEvent(string clip, float time, string method)
        {
            clipEvents.Add(new ClipEvent { clip = clip, time = time, method = method });
        }

        /// <summary>Makes a clip loop every `length` seconds (its events fire again each time) until another clip starts.</summary>
        public void SetClipLoop(string clip, float length)
        {
            clipLoops.RemoveAll(l => l.clip == clip);
            if (length > 0f) clipLoops.Add(new ClipLoop { clip = clip, length = length });
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (!clipEvents.Any(e => e.clip == name) || !Live) return;
            Playback p = Run;
            p.live = true;
            Begin(p, name);
        }

        /// <summary>Triggers are consumed at once here, so there is nothing left to reset.</summary>
        public void ResetTrigger(string name) { }

        public void SetBool(string name, bool value)
        {
            BoolParameter b = bools.FirstOrDefault(x => x.name == name);
            if (b == null) bools.Add(new BoolParameter { name = name, value = value });
            else b.value = value;
        }

        public bool GetBool(string name)
        {
            BoolParameter b = bools.FirstOrDefault(x => x.name == name);
            return b != null && b.value;
        }

        // ---- Playback: kept outside the fields, so an Instantiate'd copy starts fresh as in Unity.
        class Playback
        {
            public string clip;
            public List<ClipEvent> events;
            public int next, startFrame;
            public float time;
            public bool live, polling;
        }
        static readonly ConditionalWeakTable<Animator, Playback> runs = new ConditionalWeakTable<Animator, Playback>();
        Playback Run { get { return runs.GetValue(this, a => new Playback()); } }

        internal override void OnAdded() { runs.AddOrUpdate(this, new Playback()); Schedule(Run); }

        bool Live { get { return !destroyed && owner != null && !owner.destroyed && enabled && owner.activeInHierarchy && owner.InScene; } }

        void Begin(Playback p, string clip)
        {
            p.clip = clip;
            p.events = clipEvents.Where(e => e.clip == clip).OrderBy(e => e.time).ToList();
            p.next = 0;
            p.time = 0f;
            p.startFrame = Time.frameCount;
            Schedule(p);
        }

        // The Engine sends an Animator no Update, so it checks its clip at the end of every frame while it has
        // one (or a defaultState to start when it becomes active).
        void Schedule(Playback p)
        {
            if (p.polling) return;
            p.polling = true;
            Engine.AtEndOfFrame(Poll);
        }

        void Poll()
        {
            Playback p = Run;
            p.polling = false;
            if (destroyed || owner == null || owner.destroyed) return;
            if (!Live)
            {
                p.live = false;
                p.clip = null;
            }
            else if (!p.live)
            {
                p.live = true;
                if (!string.IsNullOrEmpty(entryClip)) Begin(p, entryClip);
            }
            else if (p.clip != null && Time.frameCount > p.startFrame) p.time += Time.deltaTime * speed;
            Fire(p);
            if (p.clip != null || !string.IsNullOrEmpty(entryClip)) Schedule(p);
        }

        void Fire(Playback p)
        {
            while (p.clip != null)
            {
                if (!Live) { p.clip = null; return; }
                if (p.next < p.events.Count && p.events[p.next].time <= p.time + 1e-5f)
                {
                    Send(p.events[p.next++].method);
                    continue;
                }
                if (p.next < p.events.Count) return;
                ClipLoop loop = clipLoops.FirstOrDefault(l => l.clip == p.clip);
                if (loop == null) { p.clip = null; return; }
                if (p.time < loop.length - 1e-5f) return;
                p.time -= loop.length;
                p.next = 0;
            }
        }

        // An animation event reaches every MonoBehaviour on the Animator's object that has the method.
        void Send(string method)
        {
            bool received = false;
            foreach (Component c in owner.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                if (Engine.FindMethod(c.GetType(), method, 0) == null && Engine.FindMethod(c.GetType(), method, 1) == null) continue;
                received = true;
                Engine.CallMethod(c, method, null);
            }
            if (!received) Debug.LogError("'" + owner.name + "' AnimationEvent '" + method + "' has no receiver! Are you missing a component?");
        }
    }
}
