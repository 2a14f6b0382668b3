// Stand-in for UnityEngine.EventSystems: the selected object, event data, the pointer and select
// handler interfaces, and EventTrigger. No pointer input exists: the player calls the handlers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static GameObject _selected;

        /// <summary>The enabled EventSystem of the scene, if it holds one.</summary>
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject => _selected;
        public void SetSelectedGameObject(GameObject selected) => Select(selected);

        private void OnEnable() => current = this;
        private void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>
        /// Deselects the selected object's selectables, then calls every ISelectHandler on the new one;
        /// a handler's exception is logged, as in the engine. Works with or without an EventSystem.
        /// </summary>
        internal static void Select(GameObject selected)
        {
            if (_selected == selected) return;
            var old = _selected;
            _selected = selected;
            if (old != null)
                foreach (var s in old.GetComponents<Selectable>()) Engine_Loop.Guard(s.OnDeselected);
            if (selected == null) return;
            var data = new BaseEventData(current);
            foreach (var h in selected.GetComponents<ISelectHandler>()) Engine_Loop.Guard(() => h.OnSelect(data));
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>Calls the callbacks of its entries whose eventID matches the pointer event it gets.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry : ICloneable
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
            object ICloneable.Clone() => new Entry { eventID = eventID, callback = (TriggerEvent)callback.Clone() };
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
    }
}
