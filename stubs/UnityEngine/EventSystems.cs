// Stand-in for Unity's uGUI event system (UnityEngine.EventSystems): pointer handler interfaces, pointer event data, and the
// EventSystem that hands the host's pointer events to the UI object it names, bubbling up the parents as Unity does.
using System;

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
        // The object under the pointer and the pointer's screen position while the host's gesture lasts: set by Down,
        // moved by the drag calls, cleared by Up.
        public static GameObject PointerTarget { get; set; }
        public static Vector2 PointerPosition { get; set; }

        // Each call hands one pointer event to target's handlers of its kind, or to the nearest parent's (as Unity's bubbling).
        public static void Down(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IPointerDownHandler>(target, screenPosition, (h, e) => h.OnPointerDown(e));
        }

        public static void Up(GameObject target, Vector2 screenPosition)
        {
            Send<IPointerUpHandler>(target, screenPosition, (h, e) => h.OnPointerUp(e));
            Point(null, screenPosition);
        }

        public static void Click(GameObject target, Vector2 screenPosition)
        {
            Send<IPointerClickHandler>(target, screenPosition, (h, e) => h.OnPointerClick(e));
        }

        public static void BeginDrag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IBeginDragHandler>(target, screenPosition, (h, e) => h.OnBeginDrag(e));
        }

        public static void Drag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IDragHandler>(target, screenPosition, (h, e) => h.OnDrag(e));
        }

        public static void EndDrag(GameObject target, Vector2 screenPosition)
        {
            Point(target, screenPosition);
            Send<IEndDragHandler>(target, screenPosition, (h, e) => h.OnEndDrag(e));
        }

        static void Point(GameObject target, Vector2 screenPosition)
        {
            PointerTarget = target;
            PointerPosition = screenPosition;
        }

        // Calls every active, enabled handler of type T on the first object from target up its parents that has one.
        static void Send<T>(GameObject target, Vector2 screenPosition, Action<T, PointerEventData> call)
        {
            var data = new PointerEventData(null) { position = screenPosition };
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                T[] handlers = Array.FindAll(t.GetComponents<T>(), h => h is Behaviour b ? b.isActiveAndEnabled : t.gameObject.activeInHierarchy);
                if (handlers.Length > 0)
                {
                    foreach (T h in handlers)
                    {
                        // As in Unity, a handler's exception is logged and the input goes on.
                        try
                        {
                            call(h, data);
                        }
                        catch (Exception e)
                        {
                            Engine.LogException(e);
                        }
                    }
                    return;
                }
            }
        }
    }
}
