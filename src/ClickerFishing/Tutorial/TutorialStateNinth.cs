/*
 * Has the player buy the Autorod perk in the upgrades view, and completes when the perk manager
 * raises AutorodPurchasedEvent. Each arrival in the upgrades view opens a fresh text popup, and
 * closing it points the finger at the Autorod entry's purchase button. Leaving the view stops the
 * finger's coroutines and points it at the view button.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateNinth : TutorialState
    {
        public TutorialStateNinth()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseAutorod;
            stateName = "PurchaseAutorod";
            tutorialView = CameraMovement.View.Upgrades;

            Globals.Instance.Player.PerkManager.AutorodPurchasedEvent += HandleAutorodPurchased;

            base.Start();

            tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
            // These keys are read by HandleViewChanged when it opens the popup.
            messageLocalizationKey = "Tutorial_Description_09";
            titleLocalizationKey = "Tutorial_Title_09";

            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        private void ShowFingerSprite()
        {
            tutorialManager.fingerSprite.PointAtTransform(GetStartPos(), FingerSpriteMover.PointingDirection.Down, true);
            // Unsubscribing lets each popup instance trigger this only once.
            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleAutorodPurchased()
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.Player.PerkManager.AutorodPurchasedEvent -= HandleAutorodPurchased;

            base.OnDisable();
        }

        /// <summary>
        /// Returns the purchase button of the first upgrade button whose perkType is Autorod, in
        /// upgradeButtons order, or null when none matches.
        /// </summary>
        private Transform GetStartPos()
        {
            foreach(UpgradeButton upgradeButton in UIManager.Instance.upgradePanel.upgradeButtons)
            {
                if (upgradeButton.perkType == PerkBase.PerkType.Autorod)
                {
                    return upgradeButton._purchaseButton.transform;
                }
            }
            return null;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if(newView != tutorialView)
            {
                tutorialManager.fingerSprite.StopAllCoroutines();
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                // The popup's close event drives the next step, so the finger does not move until
                // the player dismisses the text.
                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}
