/*
 * Runs the shop popup: it opens and closes it, shows a loading overlay while in-app prices
 * refresh, scrolls its content to a category, and tracks whether a rewarded ad is ready for the
 * rain and time-skip holders. Init subscribes to the shop helper's price events, so it must run
 * before Open can rely on _updateRequired or on PriceUpdateDone hiding the overlay. When no
 * rewarded ad is ready, Open starts WaitForAdRoutine. The holders read WaitingForAd and run
 * SetAutoPlayAd on their own coroutines, sharing the single autoPlayRoutine field. Close stops the
 * tweens, resets the scroll position and ad icons, and raises ShopOpenedEvent with false,
 * mirroring Open.
 */
using System.Collections;
using ClickerFishing.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ShopPopup : Popup
    {
        public enum ContentType { Null,Bundle,Goldfish,Rain,Timeskip }

        /// <summary>
        /// The scrolled container: NavigateTo tweens its position and MoveElements changes its
        /// height.
        /// </summary>
        public RectTransform content;
        public ShopBundleHolder bundleHolder;
        public ShopGoldfishHolder goldfishHolder;
        public ShopRainHolder rainHolder;
        public ShopTimeskipHolder timeskipHolder;

        public Button closeButton;
        public Button rainAdButton;
        public Button timeskipAdButton;
        public Transform rainAdImage;
        public Transform rainLoadingImage;
        public Transform timeskipAdImage;
        public Transform timeskipLoadingImage;

        /// <summary>
        /// Full sprites go on a purchase element when the ad button beside it is hidden, and cut
        /// sprites when it is shown; the holders' EnableAdButton and DisableAdButton pick between
        /// them.
        /// </summary>
        public Sprite fullSprite;
        public Sprite fullSpritePressed;
        public Sprite cutSprite;
        public Sprite cutSpritePressed;

        private Tween navigationTween;
        private Tween loadingTween;

        public Canvas loadingOverlay;
        /// <summary>
        /// Set by the shop helper's update-required event and cleared only in PriceUpdateDone, so
        /// Open starts at most one refresh per pending update.
        /// </summary>
        private bool _updateRequired;
        public bool WaitingForAd { get; private set; }
        /// <summary>
        /// Holds the single pending auto-play request; a holder stops the previous one before
        /// storing a new one.
        /// </summary>
        public Coroutine autoPlayRoutine;

        public delegate void ShopOpened(bool opened);
        public event ShopOpened ShopOpenedEvent;

        public void Init()
        {
            Systems.Globals.Instance.ShopHelper.UpdateRequiredEvent += PriceUpdateRequired;
            Systems.Globals.Instance.ShopHelper.PricesUpdatedEvent += PriceUpdateDone;
        }

        public override void Open()
        {
            // Calling Open on an already active popup does nothing, so the sound and
            // ShopOpenedEvent fire once per opening.
            if (gameObject.activeInHierarchy) return;

            base.Open();

            gameObject.SetActive(true);

            // If the ad service exists but no rewarded ad is ready, the ad buttons show loading
            // icons until one loads or the wait times out.
            if (Systems.Global.Instance.AdManager.Ads != null && 
                !Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                StartCoroutine(WaitForAdRoutine());
            }
            
            if (Systems.Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                // A refresh starts only when one is pending and none is running; if one is already
                // running, the overlay is just shown and PriceUpdateDone fades it out later.
                if (_updateRequired && !Systems.Globals.Instance.ShopHelper.loadingPrices)
                {
                    loadingOverlay.gameObject.SetActive(true);
                    // Alpha is reset to 1 because PriceUpdateDone leaves it at 0.
                    loadingOverlay.GetComponent<CanvasGroup>().alpha = 1;
                    LoadPrices();    
                }
                else if (Systems.Globals.Instance.ShopHelper.loadingPrices)
                {
                    loadingOverlay.gameObject.SetActive(true);
                    loadingOverlay.GetComponent<CanvasGroup>().alpha = 1;
                }
            }

            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ShopOpen);

            if (ShopOpenedEvent != null) ShopOpenedEvent(true);

            ClickerFishing.Shop.Shop.isShopOpen = true;
        }

        public override void Close()
        {
            if (!gameObject.activeInHierarchy) return;

            base.Close();
            ClickerFishing.Shop.Shop.isShopOpen = false;
            // Kill(true) completes the loading fade, so its OnComplete still deactivates the
            // overlay and does not leave it half faded.
            navigationTween?.Kill();
            loadingTween?.Kill(true);
            gameObject.SetActive(false);
            // Deactivating stopped any ad wait, so it is ended here; Open starts another.
            WaitingForAd = false;
            ChangeAdButtonSprites(false);
            // Resetting the scroll offset makes the next Open start at the top of the content.
            content.anchoredPosition = new Vector2(content.anchoredPosition.x,0);

            if (ShopOpenedEvent != null) ShopOpenedEvent(false);

            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose);
        }

        private void PriceUpdateRequired()
        {
            _updateRequired = true;
        }

        public void PurchasePressed(ClickerFishing.Shop.Shop.PurchaseType typeToPurchase)
        {
            ClickerFishing.Shop.Shop.PurchaseGoldFish(typeToPurchase);
        }

        /// <summary>
        /// Sets WaitingForAd for the whole wait; SetAutoPlayAd blocks on this flag, so it must be
        /// cleared on both the ready and timeout exits, and by Close, which stops it.
        /// </summary>
        private IEnumerator WaitForAdRoutine()
        {
            WaitingForAd = true;
            float startTime = Time.time;
            ChangeAdButtonSprites(true);
            // Ends when a rewarded ad is ready or when more than adWaitTimeoutLimit seconds of
            // Time.time have passed, whichever comes first.
            yield return new WaitUntil(() => Systems.Global.Instance.AdManager.Ads.CanShowRewarded || Time.time-startTime > 
                ClickerFishing.Systems.Global.Instance.AdManager.adWaitTimeoutLimit);
            WaitingForAd = false;
            ChangeAdButtonSprites(false);
        }

        /// <summary>
        /// Waits for WaitForAdRoutine to finish, then calls back true only if an ad is ready and
        /// the whole wait since this call stayed under adAutoplayTimeoutLimit. For example, with a
        /// limit of 5, an ad ready after 3 seconds gives true and one ready after 8 seconds gives
        /// false, so a late ad does not start long after the tap.
        /// </summary>
        public IEnumerator SetAutoPlayAd(System.Action <bool> callback)
        {
            float startTime = Time.time;
            yield return new WaitWhile(()=>WaitingForAd);
            if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                callback(Time.time-startTime < ClickerFishing.Systems.Global.Instance.AdManager.adAutoplayTimeoutLimit);
            }
            else
            {
                callback(false);
            }
        }

        /// <summary>
        /// Shifts the goldfish, rain and time-skip holders vertically by amount and changes the
        /// content height by the opposite amount. For example, amount -200 moves the three holders
        /// down 200 and makes content 200 taller. The bundle holder is not moved.
        /// </summary>
        public void MoveElements(float amount)
        {
            goldfishHolder.RTransform.anchoredPosition = new Vector2(goldfishHolder.RTransform.anchoredPosition.x,
                goldfishHolder.RTransform.anchoredPosition.y+amount);
            rainHolder.RTransform.anchoredPosition = new Vector2(rainHolder.RTransform.anchoredPosition.x,
                rainHolder.RTransform.anchoredPosition.y+amount);
            timeskipHolder.RTransform.anchoredPosition = new Vector2(timeskipHolder.RTransform.anchoredPosition.x,
                timeskipHolder.RTransform.anchoredPosition.y+amount);

            content.sizeDelta = new Vector2(content.sizeDelta.x,
                content.sizeDelta.y - amount );
        }

        /// <summary>
        /// Tweens content to the negated anchored position of the chosen holder over 0.5 seconds,
        /// snapping to whole units. For example, a holder at (0, -800) moves content to (0, 800).
        /// Any running navigation tween is killed first so two scrolls do not overlap. For Null,
        /// the target stays content itself.
        /// </summary>
        public void NavigateTo(ContentType targetType)
        {
            RectTransform target = content;
            switch (targetType)
            {
                case ContentType.Bundle: target = bundleHolder.GetComponent<RectTransform>(); break;
                case ContentType.Goldfish: target = goldfishHolder.GetComponent<RectTransform>(); break;
                case ContentType.Rain: target = rainHolder.GetComponent<RectTransform>(); break;
                case ContentType.Timeskip: target = timeskipHolder.GetComponent<RectTransform>(); break;
            }
            
            navigationTween?.Kill();
            navigationTween = content.DOAnchorPos((target.anchoredPosition * -1), 0.5f, true);
        }

        /// <summary>
        /// Passing true shows the loading icons and hides the ad icons on both the rain and
        /// time-skip ad buttons; passing false does the reverse.
        /// </summary>
        private void ChangeAdButtonSprites(bool requestingAds)
        {
            rainAdImage.gameObject.SetActive(!requestingAds);
            rainLoadingImage.gameObject.SetActive(requestingAds);

            timeskipAdImage.gameObject.SetActive(!requestingAds);
            timeskipLoadingImage.gameObject.SetActive(requestingAds);
        }

        private void LoadPrices()
        {
            Systems.Globals.Instance.ShopHelper.RefreshPrices();
        }
        /// <summary>
        /// Goldfish prices are updated even while the popup is closed. The overlay then fades out
        /// over 0.3 seconds if the popup is visible, or is hidden at once if it is not.
        /// </summary>
        private void PriceUpdateDone()
        {
            goldfishHolder.UpdateButtonPrices();
            if (gameObject.activeInHierarchy)
            {
                loadingTween = loadingOverlay.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(() =>
                {
                    loadingOverlay.gameObject.SetActive(false);
                });
            }
            else
            {
                loadingOverlay.GetComponent<CanvasGroup>().alpha = 0;
                loadingOverlay.gameObject.SetActive(false);
            }

            _updateRequired = false;
            Debug.Log("Prices updated in shop panel");
        }
    }
}
