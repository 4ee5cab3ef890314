/*
 * Popup for one bundle, chosen by product, which fills its texts from the shop config and
 * localization each time it opens and buys the bundle through Shop.PurchaseBundle, closing when
 * the purchase succeeds. Price loading follows the same pattern as the other shop panels: Init
 * subscribes to the shop helper events, Open shows the loading or error overlay, and
 * PriceUpdateDone rewrites the price text and fades the overlay out. Open does not call base.Open;
 * it claims the current popup slot only when none is open and positions the panel itself before
 * animating. closeDelay, counted down in Update, makes Close ignore calls made too soon.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;

using ClickerFishing.Systems;
using ClickerFishing.Audio;
using ClickerFishing.Shop;

namespace ClickerFishing.UI
{
    public class BundlePanel : Popup
    {
        public Shop.Shop.PurchaseType product;

        public TextMeshProUGUI title;
        public TextMeshProUGUI description;
        public TextMeshProUGUI rainDescription;
        public TextMeshProUGUI skipDescription;
        public TextMeshProUGUI goldFishDescription;
        public TextMeshProUGUI priceText;
        public Canvas loadingOverlay;
        public RectTransform errorOverlay;
        /// <summary>
        /// Counted down only while the panel is active, because Update runs only then, and nothing
        /// sets it back to 0.5, so it holds for the first half second of total active time rather
        /// than for each opening.
        /// </summary>
        public float closeDelay = 0.5f;
        private Tween loadingTween;

        private bool _updateRequired;

        public void Init()
        {
            Globals.Instance.ShopHelper.UpdateRequiredEvent += PriceUpdateRequired;
            Globals.Instance.ShopHelper.PricesUpdatedEvent += PriceUpdateDone;
        }

        private void Update()
        {
            // With 0.016 second frames, 0.5 reaches zero or below after 32 frames and then stays
            // there.
            if (closeDelay > 0)
                closeDelay -= Time.deltaTime;
        }

        public override void Close()
        {
            // Because of closeDelay, Close from the purchase callback is skipped during the first
            // half second; the catch in Open clears the delay before it closes.
            if (!gameObject.activeInHierarchy || closeDelay > 0)
                return;

            base.Close();

            if (loadingTween != null)
                loadingTween.Kill(true);

            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose);

            gameObject.SetActive(false);
        }

        public override void Open()
        {
            if (gameObject.activeInHierarchy)
                return;

            // If another popup already owns the tap blocker and the current popup slot, both are
            // left with it.
            if (UIManager.Instance.CurrentOpenPopup == null)
            {
                UIManager.Instance.tapBlockerRaycaster = gRaycaster;
                UIManager.Instance.SetCurrentPopup(this);
            }

            if (animate)
            {
                // The top centre of the screen is turned into a world point with z flattened to 0,
                // and the panel base is placed there and then raised by its own height, so the
                // opening animation starts from above that edge.
                Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height));
                pos.z = 0;
                popupBase.position = pos;
                popupBase.localPosition += new Vector3(0, popupBase.rect.height);
                OpeningAnimation();
            }                      

            gameObject.SetActive(true);

            // Every later path, including an exception in the try block, runs after the panel is
            // already active, so Close's active check passes.
            if (Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                errorOverlay.gameObject.SetActive(false);

                if (_updateRequired && !Globals.Instance.ShopHelper.loadingPrices)
                {
                    loadingOverlay.gameObject.SetActive(true);
                    loadingOverlay.GetComponent<CanvasGroup>().alpha = 1;
                    LoadPrices();
                }
                else if (Globals.Instance.ShopHelper.loadingPrices)
                {
                    loadingOverlay.gameObject.SetActive(true);
                    loadingOverlay.GetComponent<CanvasGroup>().alpha = 1;
                }
            }
            else
            {
                errorOverlay.gameObject.SetActive(true);
            }

            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen);

            // Any failure while building the texts, such as a lookup error for this product, is
            // logged and the panel is shut; closeDelay is zeroed first so that Close is not
            // skipped.
            try
            {
                BundleProduct bundleProduct = Shop.Shop.shopConfig.GetBundleProduct(product);

                // Assign what the products do
                title.text = Language.Get("Starter_Bundle_Title");
                description.text = Language.Get("Starter_Bundle_Description");
                // Durations are divided by 60 before formatting, so a duration of 1800 is shown as
                // 30.
                rainDescription.text = Language.GetWithParams("Starter_Bundle_Rain", bundleProduct.rainDuration / 60);
                skipDescription.text = Language.GetWithParams("Starter_Bundle_Fish", bundleProduct.boostDuration / 60);
                goldFishDescription.text = Language.GetWithParams("Starter_Bundle_Skip", bundleProduct.currencyAmount);

                // The price string comes from the in-app purchase bindings and may still be a
                // stale value until PriceUpdateDone rewrites it.
                priceText.text = Language.GetWithParams("Starter_Bundle_Button", Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(bundleProduct.productId));
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                closeDelay = 0;
                Close();
            }
        }

        private void PriceUpdateRequired()
        {
            _updateRequired = true;
        }

        private void LoadPrices()
        {
            Globals.Instance.ShopHelper.RefreshPrices();
        }

        private void PriceUpdateDone()
        {
            // Uses the same format as Open, so the refreshed price looks the same as the price
            // shown at opening.
            BundleProduct bundleProduct = Shop.Shop.shopConfig.GetBundleProduct(product);
            priceText.text = Language.GetWithParams("Starter_Bundle_Button", Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(bundleProduct.productId));

            // When hidden, the overlay is switched off directly instead of fading, and Open
            // restores its alpha if it needs it again.
            if (gameObject.activeInHierarchy)
            {
                loadingTween = loadingOverlay.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(() =>
                {
                    loadingOverlay.gameObject.SetActive(false);
                });
            }
            else
            {
                loadingOverlay.GetComponent<CanvasGroup>().alpha = 0f;
                loadingOverlay.gameObject.SetActive(false);
            }

            _updateRequired = false;
            Debug.Log("Prices updated in shop panel");
        }

        public void BuyButtonPressed()
        {
            // The result comes back through Callback, which closes the panel on success, subject
            // to closeDelay.
            Shop.Shop.PurchaseBundle(product, Callback);
        }

        public void Callback(bool success)
        {
            // A failed purchase leaves the panel open so the player can try again.
            if (success == true)
            {
                Close();
            }
        }
    } // class BundlePanel
} // namespace ClickerFishing.UI
