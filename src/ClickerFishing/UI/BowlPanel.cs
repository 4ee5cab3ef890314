/*
 * Shows the goldfish bowl purchase popup and keeps its price display in step with the shop
 * helper's price loading. Init subscribes to two shop helper events: one marks that prices need
 * reloading, and the other refreshes the button price, hides the loading overlay and clears the
 * mark. Open shows the loading overlay while a refresh is started or already running, or shows the
 * error overlay when in-app purchasing is not initialized. Open and Close each play a sound from
 * the pooled audio sources.
 */
using UnityEngine;

using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.Audio;
using ClickerFishing.Shop;

namespace ClickerFishing.UI
{
    public class BowlPanel : Popup
    {
        public GoldFishBowl bowl;
        public BowlShopButton purchaseButton;
        public Canvas loadingOverlay;
        public RectTransform errorOverlay;
        private Tween loadingTween;

        private bool _updateRequired;

        // Public
        public void Init()
        {
            // Init must run before these events fire, or the panel misses them; each extra call
            // adds another subscription, so each handler would then run once per call.
            Globals.Instance.ShopHelper.UpdateRequiredEvent += PriceUpdateRequired;
            Globals.Instance.ShopHelper.PricesUpdatedEvent += PriceUpdateDone;
        }

        public override void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            // Kill(true) completes the fade before killing it, so its OnComplete still deactivates
            // the loading overlay when the panel closes mid-fade.
            if (loadingTween != null)
                loadingTween.Kill(true);

            base.Close();

            gameObject.SetActive(false);

            var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose);
        }

        public override void Open()
        {
            if (gameObject.activeInHierarchy)
                return;

            base.Open();

            gameObject.SetActive(true);
            

            if (Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                errorOverlay.gameObject.SetActive(false);

                // A refresh is requested only when one is flagged and none is in flight; if one is
                // already loading, the overlay is shown and PriceUpdateDone hides it when the
                // helper reports completion.
                if (_updateRequired && !Globals.Instance.ShopHelper.loadingPrices)
                {
                    loadingOverlay.gameObject.SetActive(true);
                    // Alpha is reset to 1 because an earlier fade or a hidden-panel update leaves
                    // it at 0.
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
            Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ShopOpen);
        }

        public void PurchasePressed(Shop.Shop.PurchaseType typeToPurchase)
        {
            bowl.OnPurchasePressed();
        }

        private void LoadPrices()
        {
            Globals.Instance.ShopHelper.RefreshPrices();
        }

        private void PriceUpdateRequired()
        {
            _updateRequired = true;
        }

        private void PriceUpdateDone()
        {
            purchaseButton.RefreshPrice();

            // When the panel is hidden there is nothing to fade, so the overlay is switched off at
            // once; the next Open sets alpha back to 1 if it shows it again.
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

            // Cleared last, so the next Open does not request another refresh unless
            // UpdateRequiredEvent fires again.
            _updateRequired = false;
            Debug.Log("Prices updated in bowl panel");
        }
    } // class BowlPanel
} // namespace ClickerFishing.UI
