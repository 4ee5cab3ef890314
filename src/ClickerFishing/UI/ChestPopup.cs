/*
 * Base for chest reward popups that offer an optional rewarded ad and then grant rewards that
 * subclasses define. When ads are enabled but a rewarded ad is not ready on wake, a wait coroutine
 * shows the ad button with a spinning loading icon until an ad is ready or the wait times out.
 * Pressing the ad button during that wait queues an auto-play coroutine that shows the ad once the
 * wait ends, if it ended soon enough. A successful ad calls GiveRewards, which subclasses extend
 * and finish through RewardRoutine and RewardsClaimed; closing destroys the popup.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ChestPopup : Popup
    {
        /// <summary>
        /// True only while WaitForAdRoutine runs; SetAutoPlayAd waits for it to turn false before
        /// deciding.
        /// </summary>
        public bool WaitingForAd { get; private set; }

        public bool canShowAds;
        public Sprite loadingIcon;
        public Sprite adIcon;
        public Image buttonImage;
        public TextMeshProUGUI multiplierText;
        public TextMeshProUGUI rewardText;
        public TextMeshProUGUI title;
        public TextMeshProUGUI description1;
        public TextMeshProUGUI description2;

        public Button exitButton;
        public Transform adButton;
        public RectTransform claimButton;

        /// <summary>
        /// Set by GiveRewards; once true, WatchAdPressed returns at once, so no second ad can be
        /// started.
        /// </summary>
        protected bool _rewardsGiven = false;

        protected Coroutine rotationRoutine;
        protected Coroutine autoPlayRoutine;

        protected void Awake()
        {
            // Calls the base Open directly, so no open sound plays; the canvas then overrides
            // sorting so it draws on the UI sorting layer.
            base.Open();

            Canvas canvas = GetComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";

            // The wait starts only when ads are enabled for this popup, an ad service exists and a
            // rewarded ad is not yet ready; otherwise the ad button is left as it is.
            if (canShowAds && ClickerFishing.Systems.Global.Instance.AdManager.Ads != null && !ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                StartCoroutine(WaitForAdRoutine());
            }
        }

        public override void Close()
        {
            base.Close();

            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonClose, false);
            // Destroying rather than hiding makes each chest popup single use, and its coroutines
            // end with it.
            Destroy(gameObject);
        }

        public virtual void WatchAdPressed()
        {
            if (_rewardsGiven)
            {
                return;
            }

            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads != null)
            {
                if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    WatchAd(true);
                }
                else
                {
                    // Replaces any earlier auto-play request, so only the latest press stays
                    // pending.
                    if (autoPlayRoutine != null)
                    {
                        StopCoroutine(autoPlayRoutine);
                    }
                    autoPlayRoutine = StartCoroutine(SetAutoPlayAd(WatchAd));
                }
            }
        }

        protected virtual void ShowAdButton(bool show)
        {
            adButton.gameObject.SetActive(show);           
            // The claim button sits at x 192 beside the ad button, or at x 300 when the ad button
            // is hidden.
            claimButton.anchoredPosition = show ? new Vector2(192, claimButton.anchoredPosition.y) : new Vector2(300, claimButton.anchoredPosition.y);
        }

        private IEnumerator WaitForAdRoutine()
        {
            WaitingForAd = true;
            float startTime = Time.time;

            ShowAdButton(true);
            ShowLoadingIcon(true);

            // Resumes when a rewarded ad becomes ready or adWaitTimeoutLimit seconds have passed;
            // the ad button is then kept only if an ad is ready.
            yield return new WaitUntil(() => ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded || Time.time - startTime > ClickerFishing.Systems.Global.Instance.AdManager.adWaitTimeoutLimit);
            WaitingForAd = false;
            ShowAdButton(ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded);
            ShowLoadingIcon(false);
        }

        private IEnumerator SetAutoPlayAd(System.Action<bool> callback)
        {
            float startTime = Time.time;

            yield return new WaitWhile(() => WaitingForAd);

            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                // The ad plays only if the wait ended within adAutoplayTimeoutLimit seconds of the
                // press: pressed at 2 s and ready at 5 s, a limit of 4 shows it (3 < 4) and a
                // limit of 2 does not.
                callback(Time.time - startTime < ClickerFishing.Systems.Global.Instance.AdManager.adAutoplayTimeoutLimit);
            }
            else
            {
                callback(false);
            }
        }

        private void WatchAd(bool canWatch)
        {
            if (!canWatch)
                return;

            ClickerFishing.Systems.Global.Instance.AdManager.Ads.ShowRewardedAd(AdFinished);
        }

        protected virtual void AdFinished(bool? success)
        {
            // Null and false results are ignored, so only a completed ad grants rewards.
            if (success == true)
            {
                GiveRewards();                
            }
        }

        protected virtual void GiveRewards()
        {
            _rewardsGiven = true;
            // Disabling exit keeps the popup from being dismissed while the reward plays out.
            exitButton.interactable = false; 
        }

        /// <summary>
        /// Hook run by subclasses after their reward presentation finishes; it does nothing here.
        /// </summary>
        protected virtual void RewardsClaimed()
        {

        }

        public virtual IEnumerator RewardRoutine()
        {
            yield return null;
        }

        protected void ShowLoadingIcon(bool show)
        {
            buttonImage.sprite = show ? loadingIcon : adIcon;

            if (multiplierText != null)
            {
                multiplierText.enabled = !show;
            }

            // Each show starts a new rotation and keeps only the latest handle for stopping it.
            if (show)
            {
                rotationRoutine = StartCoroutine(RotateLoadingIconRoutine());
            }
            else if (rotationRoutine != null)
            {
                StopCoroutine(rotationRoutine);
            }
        }

        protected virtual IEnumerator RotateLoadingIconRoutine()
        {
            while (true)
            {
                // Turns 5 degrees per second in the negative z direction, scaled by frame time so
                // the speed does not depend on frame rate.
                buttonImage.transform.Rotate(new Vector3(0, 0, -5 * Time.deltaTime));
                yield return null;
            }
        }
    }
}
