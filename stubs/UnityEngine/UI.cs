// Stand-in for Unity's uGUI package (UnityEngine.UI): graphics, images, buttons, toggles, scroll rects and layout groups
// keep their values; buttons and toggles answer pointer clicks; the graphic raycaster reports the object under the pointer.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_PressedSprite;

        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private SpriteState m_SpriteState;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }

        // As Unity: interactable, and no CanvasGroup above it turns interaction off.
        public bool IsInteractable()
        {
            // Checks every CanvasGroup up to the root; Unity stops climbing at a group with
            // ignoreParentGroups set.
            foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>(true))
            {
                if (!g.interactable)
                {
                    return false;
                }
            }
            return m_Interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// Answers any pointer button; Unity's Button acts only on the left one. Toggle below does
        /// the same.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity { get; set; }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        // Reports the object under the pointer (EventSystem.PointerTarget) when it is active and lies under this
        // raycaster's object (its canvas); there is no layout here to hit-test anything else.
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject target = EventSystem.PointerTarget;
            if (target != null && target.activeInHierarchy && target.transform.IsChildOf(transform))
            {
                resultAppendList.Add(new RaycastResult { gameObject = target });
            }
        }
    }
}
