// Stand-in for UnityEngine.EventSystems.EventSystem (headless engine stub): the current selection and its OnSelect/OnDeselect.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity's EventSystem, this stub has no Update and no input modules, so it raises no
    /// pointer or navigation events by itself.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public bool sendNavigationEvents = true;
        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        /// <summary>The first enabled EventSystem, as in Unity.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
                m_CurrentSelected = selected;
                Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        /// <summary>As ExecuteEvents.Execute: every handler on an active object whose behaviour is active and enabled.</summary>
        internal static void Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (T handler in target.GetComponents<T>())
            {
                var b = handler as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                T h = handler;
                Engine.Safely(() => call(h));
            }
        }
    }
}
