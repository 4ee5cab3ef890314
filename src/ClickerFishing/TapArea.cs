/*
 * Turns pointer presses on a UI area into taps. OnPointerDown forwards to the InputManager's
 * main-view or lake-view handler according to type and does nothing for Null. The InputManager is
 * cached from Globals in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class TapArea : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
    {
        public enum AreaType
        {
            Null,
            Main,
            Lake
        }

        #region Variables

        public AreaType type;

        private InputManager _inputManager;

        #endregion

        #region Unity Methods

        /// <summary>
        /// Required by IPointerClickHandler; taps are handled on press instead.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {

        }

        public void OnPointerDown(PointerEventData eventData)
        {
            switch(type)
            {
                case AreaType.Main:
                    _inputManager.MainViewTap();
                    break;
                case AreaType.Lake:
                    _inputManager.LakeViewTap();
                    break;
            }
        }

        private void Start()
        {
            _inputManager = Globals.Instance.InputManager;
        }

        #endregion
    }
}
