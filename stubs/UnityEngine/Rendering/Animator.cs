// Stand-in for UnityEngine.Animator (headless engine stub: records triggers and bools, and plays the animation events the scene gives a clip).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is animated. The scene builder may give a clip (named after the trigger that starts it) its
    /// animation events: AddClipEvent(clip, seconds, method). SetTrigger on a clip with events starts it, and each
    /// event then calls the method on the MonoBehaviours of this GameObject that many seconds later (scaled
    /// time, while the Animator is enabled and its object active), as Unity's animation events do. Deactivating
    /// the object or disabling the Animator drops the clip, as Unity rewinds the Animator then.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable] class ClipEvent { public string clip; public float time; public string method; }

        // Settings and records: fields, so Instantiate copies them.
        List<ClipEvent> clipEvents = new List<ClipEvent>();
        List<string> triggers = new List<string>();
        // The playing clip: not copied by Instantiate.
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] List<ClipEvent> pending;
        [NonSerialized] float clipTime;
        [NonSerialized] int startFrame;

        /// <summary>Every trigger set, in order (for tests).</summary>
        public IList<string> firedTriggers { get { return triggers.AsReadOnly(); } }

        /// <summary>Gives a clip an animation event: `method` is called `time` seconds into the clip.</summary>
        public void AddClipEvent(string clip, float time, string method)
        {
            clipEvents.Add(new ClipEvent { clip = clip, time = time, method = method });
        }

        public void SetBool(string name, bool value)
        {
            if (bools == null) bools = new Dictionary<string, bool>();
            bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            List<ClipEvent> events = clipEvents.Where(e => e.clip == name).OrderBy(e => e.time).ToList();
            if (events.Count == 0 || !Live) return;
            if (pending == null) Engine.AtEndOfFrame(Poll);
            pending = events;
            clipTime = 0f;
            startFrame = Time.frameCount;
        }

        bool Live { get { return !destroyed && !owner.destroyed && enabled && owner.activeInHierarchy && owner.InScene; } }

        // The Engine sends an Animator no Update, so it checks its clip at the end of every frame while it plays one.
        void Poll()
        {
            if (!Live) { pending = null; return; }
            if (Time.frameCount > startFrame) clipTime += Time.deltaTime;
            while (pending.Count > 0 && pending[0].time <= clipTime + 1e-5f)
            {
                string method = pending[0].method;
                pending.RemoveAt(0);
                Send(method);
                if (pending == null || !Live) { pending = null; return; }
            }
            if (pending.Count == 0) pending = null;
            else Engine.AtEndOfFrame(Poll);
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
