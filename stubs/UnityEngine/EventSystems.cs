// Plain stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem (which pointers the host put over the UI), PointerEventData and the pointer handlers. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        private static readonly HashSet<int> overUI = new HashSet<int>();

        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return overUI.Contains(pointerId);
        }

        // Host: marks a pointer (touch fingerId) as over (or off) a UI element.
        public static void SetPointerOverUI(int pointerId, bool over)
        {
            if (over)
            {
                overUI.Add(pointerId);
            }
            else
            {
                overUI.Remove(pointerId);
            }
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }

        internal static void Reset()
        {
            current = null;
            overUI.Clear();
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
