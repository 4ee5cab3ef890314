/*
 * Schedules shop price refreshes. Update raises UpdateRequiredEvent once priceUpdateInterval
 * seconds have passed since the last refresh, and RefreshPrices reinitializes in-app purchasing,
 * then raises PricesUpdatedEvent and restarts the interval.
 */
using ClickerFishing.UI;
using System.Collections;
using UnityEngine;

namespace ClickerFishing.Systems
{

    public class ShopHelper : MonoBehaviour 
    {
        public delegate void UpdateRequired();
        public event UpdateRequired UpdateRequiredEvent;

        public delegate void PricesUpdated();
        public event PricesUpdated PricesUpdatedEvent;

        /// <summary>
        /// Stays true from the moment UpdateRequiredEvent fires until a refresh completes, so the
        /// event fires only once per due period.
        /// </summary>
        public bool WaitingForUpdate { get; private set; }
        public bool loadingPrices = false;

        public float previousPriceUpdateTime = 0f;
        public float priceUpdateInterval = 1800f; // every 30 minutes.

        public void Init()
        {
            // Initializes the shop popup, the HUD bowl and the bundle popup; Globals calls this
            // from its Init.
            UIManager.Instance.shopPopup.Init();
            UIManager.Instance.hud.bowl.Init();
            UIManager.Instance.bundlePopup.Init();
        }

        // Prices are due priceUpdateInterval seconds after the last refresh; the panels load them on their next open.
        private void Update()
        {
            // With previousPriceUpdateTime at 0, the first event fires once Time.time reaches 1800
            // seconds; a refresh already in progress also blocks it.
            if (!WaitingForUpdate && !loadingPrices && Time.time - previousPriceUpdateTime >= priceUpdateInterval)
            {
                WaitingForUpdate = true;
                UpdateRequiredEvent?.Invoke();
            }
        }


        public void RefreshPrices()
        {
            loadingPrices = true;
            Debug.LogError("Updating shop prices!");
            StartCoroutine(RefreshPricesRoutine());
        }

        private IEnumerator RefreshPricesRoutine()
        {
            yield return StartCoroutine(Globals.Instance.FrameworkBindings.InAppPurchase.Reinitialize());

            Debug.LogError("Shop prices updated!");

            if (PricesUpdatedEvent != null)
            {
                PricesUpdatedEvent();
            }
            // The interval restarts only after the reinitialization and the PricesUpdatedEvent
            // listeners have finished.
            previousPriceUpdateTime = Time.time;
            WaitingForUpdate = false;
            loadingPrices = false;
        }
    }
}
