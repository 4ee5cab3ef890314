/*
 * Reports the fish caught while away and offers a rewarded ad that adds a bonus amount. Open plays
 * a sound and either shows the ad button at once or starts a wait coroutine that shows a loading
 * icon until an ad is ready or a timeout passes; a press during the wait queues an auto-play.
 * SetFishesGained stores the caught amount and the bonus, and shows the ad button only for a ready
 * ad and a positive bonus. A completed ad adds the bonus through the game manager and reruns
 * SetFishesGained with the total and a zero bonus, which hides the button.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    using Systems;

    public class FishGainedAfkPanel : Popup
    {
        [SerializeField]
        private TextMeshProUGUI fishesText;
        [SerializeField]
        private TextMeshProUGUI adDescriptionText;

        [SerializeField]
        private RectTransform okButton;
        [SerializeField]
        private GameObject adButton;
        [SerializeField]
        private RectTransform container;

        /// <summary>
        /// Caught amount shown in the panel; the ad bonus is added to it after a successful ad.
        /// </summary>
        private decimal _fishGained;
        /// <summary>
        /// Bonus granted by one ad; a value of zero keeps the ad button hidden.
        /// </summary>
        private decimal _adBonus;

        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI caughtText;
        [SerializeField] private TextMeshProUGUI buttonText;

        [SerializeField] private Image adIcon;
        [SerializeField] private Transform loadingIcon;
        [SerializeField] private TextMeshProUGUI multiplierText;

        /// <summary>
        /// True while WaitForAdRoutine runs; during that time WatchAdPressed only queues an
        /// auto-play.
        /// </summary>
        public bool WaitingForAd { get; private set; }

        private Coroutine autoPlayRoutine;

        void OnDisable()
        {
            // Stops the ad wait and auto-play coroutines when hidden, so they do not resume on the
            // next open with stale state; the wait's flag and loading icon are reset with them.
            StopAllCoroutines();
            WaitingForAd = false;
            ShowLoadingIcon(false);
        }

        public override void Open()
        {
            // Already open, so return before the open sound and the ad setup repeat.
            if (gameObject.activeInHierarchy)
            {
                return;
            }
            base.Open();
            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonOpen, false);
            // Starts in the position beside the ad button; ShowAdButton moves it to x 300 if the
            // ad button ends up hidden.
            okButton.anchoredPosition = new Vector2(180, okButton.anchoredPosition.y);
            gameObject.SetActive(true);
            // Without an ad service, the ad button keeps whatever state it already had.
            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads != null)
            {
                if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    // This shows the button without checking the bonus; calling SetFishesGained
                    // after Open applies the bonus check and hides the button when the bonus is
                    // zero.
                    ShowAdButton(true);
                }
                else
                {
                    StartCoroutine(WaitForAdRoutine());
                }
            }

            titleText.text = Language.Get("IdleProduction_Title");
            caughtText.text = Language.Get("IdleProduction_Caught");
            buttonText.text = Language.Get("IdleProduction_Button");
        }

        public override void Close()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            base.Close();
            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonClose, false);
            gameObject.SetActive(false);
        }

        public void SetFishesGained(decimal fishGained, decimal adBonus)
        {
            _fishGained = fishGained;
            _adBonus = adBonus;
            // Prefixes a TextMeshPro inline sprite tag that draws the fish icon from the iconsUI
            // sprite asset.
            fishesText.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_fishGained);
            bool showAd = false;
            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                // For example, with an ad ready a bonus of 50 shows the button, while a bonus of 0
                // hides it.
                showAd = _adBonus > 0;
            }
            ShowAdButton(showAd);
        }

        private void ShowLoadingIcon(bool show)
        {
            // This loading icon is only shown and hidden; nothing rotates it.
            loadingIcon.gameObject.SetActive(show);
            adIcon.enabled = !show;
            multiplierText.enabled = !show;
        }

        private void ShowAdButton(bool show)
        {
            adButton.SetActive(show);

            adDescriptionText.text = Language.Get("IdleProduction_Description");
            adDescriptionText.gameObject.SetActive(show);
            // The OK button sits at x 180 beside the ad button, or at x 300 when it is alone.
            okButton.anchoredPosition = new Vector2(show ? 180 : 300, okButton.anchoredPosition.y);
        }

        public void OkPressed()
        {
            Close();
        }

        public void WatchAdPressed()
        {
            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonOpen, false);

            // A ready ad plays now; during the wait the press queues an auto-play; after a wait
            // that timed out with no ad, the press only plays the sound.
            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                WatchAd(true);
            }
            else if (WaitingForAd)
            {
                if (autoPlayRoutine != null)
                {
                    StopCoroutine(autoPlayRoutine);
                }
                autoPlayRoutine = StartCoroutine(SetAutoPlayAd(WatchAd));
            }
        }

        private void AdCompleted(bool? success)
        {
            if (success == true)
            {
                Globals.Instance.GameManager.AddFish(_adBonus);
                // Rerunning with a bonus of 0 hides the ad button, so the bonus is granted once:
                // 100 caught plus a 50 bonus shows 150 with no button.
                SetFishesGained(_fishGained + _adBonus, 0);
            }
            else
            {
                Debug.LogError("Ad failed");
            }
        }

        private void WatchAd(bool canWatch)
        {
            if (!canWatch)
                return;

            ClickerFishing.Systems.Global.Instance.AdManager.Ads.ShowRewardedAd(AdCompleted);
        }

        private IEnumerator WaitForAdRoutine()
        {
            WaitingForAd = true;
            float startTime = Time.time;
           
            ShowAdButton(true);
            ShowLoadingIcon(true);

            yield return new WaitUntil(() => ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded || Time.time - startTime > ClickerFishing.Systems.Global.Instance.AdManager.adWaitTimeoutLimit);
            WaitingForAd = false;
            // The button stays only if an ad is ready and a bonus remains.
            ShowAdButton(ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded && _adBonus > 0);
            ShowLoadingIcon(false);
        }

        private IEnumerator SetAutoPlayAd(System.Action<bool> callback)
        {
            float startTime = Time.time;

            yield return new WaitWhile(() => WaitingForAd);

            if (ClickerFishing.Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                // Plays only if the wait ended within adAutoplayTimeoutLimit seconds of the press;
                // otherwise the callback receives false and nothing is shown.
                callback(Time.time - startTime < ClickerFishing.Systems.Global.Instance.AdManager.adAutoplayTimeoutLimit);
            }
            else
            {
                callback(false);
            }
        }
    }
}
