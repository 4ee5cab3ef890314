/*
 * Holds the image and text references shared by boss and rare fish gallery cards, plus the catch
 * count that each subclass's Init fills.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ClickerFishing.UI
{
    public class GalleryElementBase : MonoBehaviour
    {
        public Image fishImage;
        public Image plateImage;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI amountCaughtText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI catchDateText;
        public TextMeshProUGUI locationText;

        protected int amountCaught;
    }
}
