using UnityEngine;

using TMPro;

namespace ClickerFishing.UI
{
    /// <summary>
    /// Base for shop sections; shopBase lets a section move sections below it when its height
    /// changes.
    /// </summary>
    public class ShopCategoryHolder : MonoBehaviour
    {
        // Holds base class for shop sections
        public TextMeshProUGUI title;
        public ShopPopup shopBase;

        /// <summary>
        /// Looks the component up on every access rather than caching it.
        /// </summary>
        public RectTransform RTransform { get { return GetComponent<RectTransform>(); } }
    } // class ShopCategoryHolder
} // namespace ClickerFishing.UI
