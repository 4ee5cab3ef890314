/*
 * Guides the move to another lake. On the main view the finger points up at the lake button;
 * elsewhere it points toward the view button. Start also blocks bosses and chests and subscribes
 * to the lake confirmation panel and the grid's lake-changed event. Opening the panel moves the
 * finger to its move button and, the first time only, shows a text popup. Closing the panel sends
 * the finger back to the lake button. A lake change re-allows bosses and chests and sets
 * stateCompleted.
 */
using UnityEngine;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    /// <summary>
    /// Step that guides the player through the lake confirmation panel to move to another lake.
    /// </summary>
    public class TutorialStateTwentysecond : TutorialState
    {
        /// <summary>
        /// Public and starting true, so the help popup appears only on the first panel open in this
        /// step.
        /// </summary>
        public bool firstMapOpen = true;

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ChangeLake;
            stateName = "ChangeLake";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            messageLocalizationKey = "Tutorial_Description_22";
            titleLocalizationKey = "Tutorial_Title_22";

            // When off Main, Start calls HandleViewChanged directly, so the finger points toward
            // Main without waiting for a camera move.
            if (Globals.Instance.CameraMovement.currentView == tutorialView)
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.mainPanel.lakeButton.transform, FingerSpriteMover.PointingDirection.Up);
            else
                HandleViewChanged(Globals.Instance.CameraMovement.currentView);

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);

            UIManager.Instance.hud.lakeConfirmation.PanelOpenedEvent += new LakeConfirmationPanel.PanelOpened(PanelOpened);
            Globals.Instance.GridManager.LakeChangedEvent += new GridManager.LakeChanged(LakeChanged);
        }
        private void LakeChanged(int newLake)
        {
            // Bosses and chests, blocked in Start, are turned back on once the player changes
            // lake.
            Globals.Instance.EventManager.EventTimers.AllowBosses(true);
            Globals.Instance.EventManager.EventTimers.AllowChests(true);

            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler added in Start.
            UIManager.Instance.hud.lakeConfirmation.PanelOpenedEvent -= new LakeConfirmationPanel.PanelOpened(PanelOpened);
            Globals.Instance.GridManager.LakeChangedEvent -= new GridManager.LakeChanged(LakeChanged);

            base.OnDisable();
        }
        private void PanelOpened(bool opened)
        {
            if (opened)
            {
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.hud.lakeConfirmation.moveButton, FingerSpriteMover.PointingDirection.Down);

                if (firstMapOpen)
                {
                    Debug.Log("First open");
                    tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();
                    tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                    firstMapOpen = false;
                }
            }
            else
            {
                // If the panel closes without a move, the finger goes back to the lake button.
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.mainPanel.lakeButton.transform, FingerSpriteMover.PointingDirection.Up);
            }
        }    
        /// <summary>
        /// On Main this always targets the lake button, even while the confirmation panel is open.
        /// </summary>
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            else
            {
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.mainPanel.lakeButton.transform, FingerSpriteMover.PointingDirection.Up);
            }
        }
    }
}
