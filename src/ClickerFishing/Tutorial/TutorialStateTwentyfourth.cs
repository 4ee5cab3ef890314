/*
 * Runs up to three one-time intros side by side: the time-skip shop page, sparkling (gold) water
 * and deep water. Each is tracked by a bool here and by a flag kept on tutorialManager. Start
 * marks intros already recorded as done and subscribes to grid and shop events for the rest. Each
 * intro that finishes sets its bool and calls CheckObjectives. OnDisable detaches every handler
 * this step could have added.
 */
using UnityEngine;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfourth : TutorialState
    {
        /// <summary>
        /// Set when the shop opens during the time-skip intro, or at Start if it was already
        /// recorded. HandleViewChanged reads it to stop re-pointing the finger.
        /// </summary>
        bool timeskipDone;
        bool sparklingWaterDone;
        /// <summary>
        /// Set when the deep-water intro is recorded, either at Start or when its popup closes.
        /// </summary>
        bool deepWaterDone;
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.TimeSkip;
            stateName = "TimeSkip";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            // If tiles required to move is finished and the dude hasn't yet been introduced, then do it
            if (Globals.Instance.GridManager.SlotsRequiredToMove <= 1
                && tutorialManager.TimeSkipIntroduced == false)
            {
                // Start finger sprite tutorial 
                StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

                // Let UI events listen for tutorial progress
                UIManager.Instance.shopPopup.ShopOpenedEvent += new ShopPopup.ShopOpened(PanelOpened);
            }
            else if (tutorialManager.TimeSkipIntroduced == false) // Already have tiles to give, so wait for the player to give them
            {
                // With more than one slot still required, the shop prompt waits for a clear that
                // reports at least 5 water slots.
                Globals.Instance.GridManager.SlotClearedEvent += SlotCleared;
            }
            else if (tutorialManager.TimeSkipIntroduced == true)
            {
                // Already introduced, so no finger or shop listener is set up for the time skip.
                timeskipDone = true;
            }

            if (tutorialManager.SparklingIntroduced == false)
            {
                // The sparkling popup appears on the first gold slot clear after this step starts.
                Globals.Instance.GridManager.GoldSlotClearedEvent += GoldSlotCleared;
            }
            else
            {
                sparklingWaterDone = true;
            }

            if (tutorialManager.DeepIntroduced == false)
            {
                Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent += DeepWaterCreated;
            }
            else
            {
                deepWaterDone = true;
            }

            // Both intros may already be done, so the step can be complete from the start.
            CheckObjectives();
        }

        /// <summary>
        /// Opens the deep-water popup with the same text keys as the deep-water step, and
        /// unsubscribes so only one popup opens.
        /// </summary>
        private void DeepWaterCreated()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get("Tutorial_Description_25"), Language.Get("Tutorial_Title_25"));
            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;
            tutorialTextBox.PopupClosedEvent += new TutorialPopup.PopupClosed(DeepPopupClosed);
        }
        private void DeepPopupClosed()
        {
            tutorialManager.DeepIntroduced = true;
            deepWaterDone = true;
            tutorialTextBox.PopupClosedEvent -= DeepPopupClosed;
            CheckObjectives();
        }

        protected override void OnDisable()
        {
            Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
            Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;

            UIManager.Instance.shopPopup.ShopOpenedEvent -= PanelOpened;

            Systems.Globals.Instance.GridManager.DeepWaterCreatedEvent -= DeepWaterCreated;

            // tutorialTextBox holds only the most recently opened popup, whether sparkling or
            // deep, so both close handlers are removed from it.
            if (tutorialTextBox != null)
            {
                tutorialTextBox.PopupClosedEvent -= SparklingPopupClosed;
                tutorialTextBox.PopupClosedEvent -= DeepPopupClosed;
            }

            base.OnDisable();
        }

        /// <summary>
        /// Opens the sparkling popup and unsubscribes, so later gold clears open no more popups.
        /// </summary>
        private void GoldSlotCleared()
        {
            tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
            tutorialTextBox.Open(Language.Get("Tutorial_Description_23"), Language.Get("Tutorial_Title_23"));
            tutorialTextBox.PopupClosedEvent += new TutorialPopup.PopupClosed(SparklingPopupClosed);
            Globals.Instance.GridManager.GoldSlotClearedEvent -= GoldSlotCleared;
        }
        private void SparklingPopupClosed()
        {
            tutorialManager.SparklingIntroduced = true;
            sparklingWaterDone = true;
            tutorialTextBox.PopupClosedEvent -= SparklingPopupClosed;
            CheckObjectives();
        }

        // When player clears enough tiles, show the shop button
        private void SlotCleared(int waterSlots)
        {
            // A report of 4 does nothing. The first report of 5 or more stops listening, points at
            // the shop button and waits for the shop to open.
            if (waterSlots >= 5)
            {
                // Disable activating state method
                Globals.Instance.GridManager.SlotClearedEvent -= SlotCleared;

                // Start finger sprite tutorial
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopButton.transform, FingerSpriteMover.PointingDirection.Down);

                // Set state complete check to relevant ui event
                UIManager.Instance.shopPopup.ShopOpenedEvent += new ShopPopup.ShopOpened(PanelOpened);
            }
        }

        // Move to the TimeSkip state when panel is opened
        private void PanelOpened(bool opened)
        {
            // A close notice is ignored; the first open finishes the time-skip intro and jumps the
            // shop to its time-skip content.
            if (opened)
            {
                // Skip to specific content
                UIManager.Instance.shopPopup.NavigateTo(ShopPopup.ContentType.Timeskip);

                timeskipDone = true;

                // Set tutorial to introduce only once
                tutorialManager.TimeSkipIntroduced = true;

                // Disable activating state method early
                UIManager.Instance.shopPopup.ShopOpenedEvent -= PanelOpened;

                tutorialManager.fingerSprite.Hide();

                CheckObjectives();
            }
        }    
        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Once the time-skip intro is done, view changes no longer bring the finger back.
            if (!timeskipDone)
                tutorialManager.fingerSprite.PointAtTransform(UIManager.Instance.shopButton.transform, FingerSpriteMover.PointingDirection.Down);
        }

        /// <summary>
        /// Only the sparkling and time-skip flags decide completion. For example, timeskipDone true
        /// with sparklingWaterDone false leaves stateCompleted false, whatever deepWaterDone is.
        /// </summary>
        private void CheckObjectives()
        {
            stateCompleted = sparklingWaterDone && timeskipDone;
        }
    } 
}
