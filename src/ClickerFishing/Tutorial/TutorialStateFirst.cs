/*
 * Teaches tapping: the player stays on the main view until ten fish are collected. Start shows a
 * tapping finger and a speech bubble at the player. Each frame, Update refreshes a remaining-fish
 * counter, hides the bubble and counter while any HUD popup is open, and sets stateCompleted once
 * the count is reached. Leaving the main view points the finger at the view button and hides the
 * counter.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFirst : TutorialState
    {
        /// <summary>
        /// Fish count that ends the state, compared against GameManager.GetFishCollected every
        /// frame.
        /// </summary>
        int _fishRequired = 10;

        public TutorialStateFirst()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Tap10x;
            stateName = "Tap10x";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
            tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0, -1, 0));

            messageLocalizationKey = "Tutorial_Description_01";
            
            tutorialTextBox = Instantiate(tutorialManager.speechBubble, 
                Globals.Instance.Player.transform.position, Quaternion.identity, UIManager.Instance.transform).GetComponent<TutorialPopup>();

            tutorialTextBox.Open(Language.Get(messageLocalizationKey), string.Empty);

            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        protected override void OnDisable()
        {
            // The completion sound and big-fish end animation play only when the state ends on the
            // main view; a pooled audio source is activated before playback.
            if (Globals.Instance.CameraMovement.currentView == CameraMovement.View.Main)
            {
                AudioSource audiosource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                audiosource.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(audiosource, AudioManager.SFXType.BigFishComplete, false);
                Globals.Instance.Player.PlayBigFishEndAnimation(true);
            }

            base.OnDisable();
        }

        protected override void Update()
        {
            base.Update();

            if(!UIManager.Instance.hud.ArePopupsOpen())
            {
                // Re-shows a bubble that was hidden earlier while popups were open.
                if(tutorialTextBox != null && !tutorialTextBox.gameObject.activeInHierarchy)
                    tutorialTextBox.gameObject.SetActive(true);

                // Shows a fish icon tag followed by the fish still needed, clamped at zero. The
                // float cast makes Mathf.Max work on floats: 7 collected gives 3, and 12 collected
                // gives 0 rather than -2.
                tutorialManager.fingerSprite.ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max((_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected()),0).ToString());
            }
            else
            {
                if (tutorialTextBox != null)
                {
                    if(tutorialTextBox.gameObject.activeInHierarchy)
                        tutorialTextBox.gameObject.SetActive(false);
                }

                tutorialManager.fingerSprite.ShowHelperText(string.Empty);
            }

            if (Globals.Instance.GameManager.GetFishCollected() >= _fishRequired)
            {
                stateCompleted = true;
            }
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(UIManager.Instance.camMovement.currentView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
                tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0, -1, 0));
            }
        }
    }
}
