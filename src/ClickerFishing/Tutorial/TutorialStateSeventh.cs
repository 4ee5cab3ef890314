/*
 * Has the player tap on the main view until 50 fish are collected. While no HUD popup is open,
 * Update shows a fish icon with the remaining count; otherwise it blanks the text. It sets
 * stateCompleted when the goal is met. Leaving the main view hides the counter and points the
 * finger at the view button.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSeventh : TutorialState
    {
        /// <summary>
        /// Goal compared against GameManager.GetFishCollected every frame.
        /// </summary>
        int _fishRequired = 50;

        public TutorialStateSeventh()
        {

        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.Tap25x;
            stateName = "Tap25x";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            //Don't allow anything to disturb the tutorial
            Globals.Instance.EventManager.EventTimers.AllowBosses(false);
            Globals.Instance.EventManager.EventTimers.AllowChests(false);
        }

        protected override void OnDisable()
        {
            // The completion sound and big-fish end animation play only if the state ends while
            // the main view is shown.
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

            if (!UIManager.Instance.hud.ArePopupsOpen())
            {
                // The remaining count is max(50 - collected, 0) as a float, so 20 collected shows
                // 30 and 60 collected shows 0.
                tutorialManager.fingerSprite.ShowHelperText("<sprite=\"iconsUI\" name=\"fish02\">" + Mathf.Max((_fishRequired - (float)Globals.Instance.GameManager.GetFishCollected()), 0).ToString());
            }
            else
            {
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
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                // Returning to the main view restores the helper text and the tapping finger at
                // offset (0, -1, 0).
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(true);
                tutorialManager.fingerSprite.ShowTappingFinger(new Vector3(0, -1, 0));
            }
        }
    }
}
