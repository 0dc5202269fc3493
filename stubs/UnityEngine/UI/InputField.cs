// Stand-in for UnityEngine.UI.InputField (headless engine stub): text with onValueChanged, focus, and onEndEdit when editing ends.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IDeselectHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = string.Empty;
        bool m_AllowInput;
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>A click starts editing: the field is selected and focused.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
            m_AllowInput = true;
        }

        /// <summary>Losing the selection ends editing (raises onEndEdit), as in Unity.</summary>
        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }

        protected override void OnDisable() { DeactivateInputField(); }

        void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>Device helper: the user types this text and presses Enter (onValueChanged if it changed, then onEndEdit).
        /// Does nothing on a field that is inactive or not interactable.</summary>
        public void SubmitText(string value)
        {
            if (!IsActive() || !IsInteractable()) return;
            text = value;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
