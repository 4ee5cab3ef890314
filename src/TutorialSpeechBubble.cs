/*
 * Variant that ignores keys and closes only when the bubble itself is clicked after closeDelay
 * runs out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class TutorialSpeechBubble : TutorialPopup, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        if(this.closeDelay <= 0)
        {
            this.Close();
        }
    }
    protected override void Update()
    {
        // Only counts down; closing is left to OnPointerClick.
        this.closeDelay -= Time.deltaTime;
    }
}
