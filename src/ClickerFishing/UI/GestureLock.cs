/*
 * Blocks game gestures while a UI element is being dragged. Drag start sets
 * InputManager.LockGestures and drag end clears it, using the InputManager found in the scene at
 * Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace ClickerFishing.UI
{
    public class GestureLock : MonoBehaviour, IEndDragHandler, IBeginDragHandler
    {
        private InputManager input;

        void Awake()
        {
            input = FindObjectOfType<InputManager>();
        }

        public void OnBeginDrag(PointerEventData eventData) {
            input.LockGestures = true;
        }

        public void OnEndDrag(PointerEventData eventData) {
            input.LockGestures = false;
        }
    }

}
