/*
 * Base tutorial popup that shows a message and an optional title. It blocks closing until
 * closeDelay seconds have passed, then closes on any key or mouse press, raising PopupClosedEvent
 * before destroying its GameObject.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
    public float closeDelay;
    public delegate void PopupClosed();
    public event PopupClosed PopupClosedEvent;
    public TextMeshProUGUI title;
    public TextMeshProUGUI message;

    public virtual void Open(string message, string title = "")
    {
        this.message.text = message;
        // An empty title leaves the current title text in place.
        if(title != string.Empty)
        {
            this.title.text = title;
        }
    }

    public virtual void Close()
    {
        if(PopupClosedEvent != null)
        {
            // Listeners run before the object is destroyed.
            PopupClosedEvent();
        }
        Destroy(this.gameObject);
    }

    protected virtual void Update()
    {
        if(this.closeDelay <= 0)
        {
            if (Input.anyKeyDown)
            {
                this.Close();
            }
        }
        else
        {
            this.closeDelay -= Time.deltaTime;
        }
    }

    public void UpdateText(string messageKey, string titleKey)
    {
        // Null fields and empty keys are skipped, so either text can be updated on its own.
        if (this.title != null && titleKey != string.Empty)
        {
            this.title.text = Language.Get(titleKey);
        }

        if (this.message != null && messageKey != string.Empty)
        {
            this.message.text = Language.Get(messageKey);
        }
    }

    public void SetSortingLayer(int order)
    {
        // Needs a Canvas on the same GameObject.
        Canvas canvas = GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "UI";
        canvas.sortingOrder = order;
    }
}
