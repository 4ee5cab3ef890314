// Stand-in for Unity's uGUI event system (UnityEngine.EventSystems): pointer handler interfaces, pointer event data, and the
// EventSystem that hands the host's pointer gestures to the UI object it names, bubbling up the parents as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        static GameObject pressed;
        static GameObject dragged;

        // The object under the pointer and the pointer's screen position while the host's gesture lasts (cleared on Up).
        public static GameObject PointerTarget { get; set; }
        public static Vector2 PointerPosition { get; set; }

        // Press, release and click: the release goes to the pressed object, and the click follows when the pointer is
        // released over the same click handler without a drag in between.
        public static void Down(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            dragged = null;
            GameObject handler = Send<IPointerDownHandler>(target, screenPosition, (h, e) => h.OnPointerDown(e));
            pressed = handler ?? Handler<IPointerClickHandler>(target);
        }

        public static void Up(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            GameObject wasPressed = pressed;
            pressed = null;
            Send<IPointerUpHandler>(wasPressed, screenPosition, (h, e) => h.OnPointerUp(e));
            GameObject clicked = Handler<IPointerClickHandler>(target);
            if (clicked != null && clicked == wasPressed && dragged == null)
            {
                Send<IPointerClickHandler>(clicked, screenPosition, (h, e) => h.OnPointerClick(e));
            }
            dragged = null;
            PointerTarget = null;
        }

        public static void Click(GameObject target, Vector2 screenPosition)
        {
            Down(target, screenPosition);
            Up(target, screenPosition);
        }

        // Drags: BeginDrag picks the drag handler under the target; Drag and EndDrag go to it wherever the pointer is.
        public static void BeginDrag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            dragged = Send<IBeginDragHandler>(target, screenPosition, (h, e) => h.OnBeginDrag(e)) ?? Handler<IDragHandler>(target);
        }

        public static void Drag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IDragHandler>(dragged, screenPosition, (h, e) => h.OnDrag(e));
        }

        public static void EndDrag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IEndDragHandler>(dragged, screenPosition, (h, e) => h.OnEndDrag(e));
        }

        // The first object from target up its parents with an active, enabled handler of type T.
        static GameObject Handler<T>(GameObject target)
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && Array.Exists(t.GetComponents<T>(), h => !(h is Behaviour b) || b.isActiveAndEnabled))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static void Point(GameObject target, Vector2 screenPosition)
        {
            PointerTarget = target;
            PointerPosition = screenPosition;
        }

        static GameObject Send<T>(GameObject target, Vector2 screenPosition, Action<T, PointerEventData> call)
        {
            GameObject go = Handler<T>(target);
            if (go != null)
            {
                var data = new PointerEventData(null) { position = screenPosition };
                foreach (T h in go.GetComponents<T>())
                {
                    if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    {
                        call(h, data);
                    }
                }
            }
            return go;
        }
    }
}
