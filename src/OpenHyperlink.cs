/*
 * Opens the link ID of the TextMeshPro link under the mouse, via the main camera, when the text is
 * clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlink : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI text = null;

    private void Awake()
    {
        if (text == null)
        {
            // Falls back to the text component on this object when none is assigned.
            text = GetComponent<TextMeshProUGUI>();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, Camera.main);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
