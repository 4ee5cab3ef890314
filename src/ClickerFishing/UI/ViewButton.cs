/*
 * Navigation button that moves the camera to its target view and closes HUD popups, and does
 * nothing if that view is already current. It also switches between pressed and stored regular
 * looks and toggles the attached Button's interactivity.
 */
using ClickerFishing.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI {
public class ViewButton : MonoBehaviour, IButton {
    public Image image;
    public Sprite pressedSprite;
    public Color pressedColor;

    public CameraMovement.View targetView;

    private Sprite _regularSprite;
    private Color _regularColor;

    void Awake() {
        // The regular look is captured only when an image is assigned, yet SetPressed still needs
        // one.
        if(image != null) {
            _regularSprite = image.sprite;
            _regularColor = image.color;
        }
    }

    public void SetPressed(bool pressed) {
        if(pressed) {
            image.sprite = pressedSprite;
            image.color = pressedColor;
        } else {
            image.sprite = _regularSprite;
            image.color = _regularColor;
        }
    }

    public void SetInteractable(bool interactable) {
        GetComponent<Button>().interactable = interactable;
    }

    public void Alert() {
    }

    public void OnButtonPressed() {
        if(UIManager.Instance.camMovement.currentView != targetView) {
            UIManager.Instance.camMovement.SwitchView(targetView);
            UIManager.Instance.hud.ClosePopups();
        }
    }

    public void StopAlert() {
    }
}
}
