/*
 * Points the player at the ascension button and completes the first time the ascension panel
 * opens. Start starts the finger from the current view and subscribes to the panel. Every view
 * change re-points the finger at the same button, whatever the view. Unlike most steps here,
 * bosses and chests are left untouched.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyseventh : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Retire;
            stateName = "Retire";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            UIManager.Instance.hud.ascension.PanelOpenedEvent += PanelOpened;
        }

        protected override void OnDisable()
        {
            UIManager.Instance.hud.ascension.PanelOpenedEvent -= PanelOpened;

            base.OnDisable();
        }
        private void PanelOpened(bool opened)
        {
            // A close notice does nothing; only an open sets stateCompleted.
            if (opened)
            {
                stateCompleted = true;
            }
        }
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.mainPanel.ascensionButton.transform, FingerSpriteMover.PointingDirection.Down);
        }    
    }
}
