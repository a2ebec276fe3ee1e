// Stand-in for the Unity engine's UI: Button, Image, EventTrigger, and TextMesh Pro's text (written for this project).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Only AddListener and Invoke exist here; Unity's ButtonClickedEvent, a UnityEvent, also
        /// has RemoveListener and RemoveAllListeners.
        /// </summary>
        public class ButtonClickedEvent
        {
            private Action _listeners;
            public void AddListener(Action listener) => _listeners += listener;
            public void Invoke() => _listeners?.Invoke();
        }
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only PointerDown is defined here; Unity's EventTriggerType has many more events.
    /// </summary>
    public enum EventTriggerType
    {
        PointerDown
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public class EventTrigger : Behaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent
        {
            private Action<BaseEventData> _listeners;
            public void AddListener(Action<BaseEventData> listener) => _listeners += listener;
            public void Invoke(BaseEventData eventData) => _listeners?.Invoke(eventData);
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        /// <summary>The pointer-down that the host delivers when the pointer goes down on this object.</summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == EventTriggerType.PointerDown) entry.callback.Invoke(eventData);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
