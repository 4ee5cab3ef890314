/*
 * Shop section that stacks bundle rows in fixed slots and hides some rows while closing the gaps
 * they leave. Awake records each row's starting anchored position as slot i and marks every row
 * active. On enable it hides row 1 unless the boss event is active and row 2 when the current
 * unique fish is caught, and shows the error overlay when in-app purchasing is not initialized.
 * DisableElement flips one row, shifts every later row by one slot, resizes this holder by the
 * row's height and passes that height to the shop base.
 */
using UnityEngine;

using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    // Holder for shop bundles.
    public class ShopBundleHolder : ShopCategoryHolder
    {
        public enum BundleType
        {
            Null,
            Starter,
            Baits,
            RareFishing,
            GoldenFishing
        }

        public RectTransform errorOverlay;
        public ShopBundleElement[] elements;
        public Vector3[] elementPositions;
        /// <summary>
        /// Tracks each row's shown state so that repeated calls with the same state do nothing and
        /// the slot indices are not shifted twice.
        /// </summary>
        bool[] elementActive;

        RectTransform _rTransform;

        private void Awake()
        {
            _rTransform = GetComponent<RectTransform>();

            elementPositions = new Vector3[elements.Length];
            elementActive = new bool[elements.Length];

            for (int i = 0; i < elements.Length; i++)
            {
                elementActive[i] = true;

                // Taken from the scene layout, so the order of the elements array must match the
                // rows from top to bottom.
                elementPositions[i] = elements[i].GetComponent<RectTransform>().anchoredPosition;
                elements[i].CurrentPositionIndex = i;
            }
        }

        private void OnEnable()
        {
            this.title.text = Language.Get("Shop_Bundles_Title");

            // Manage single time sale bundles
            DisableElement(1, !Globals.Instance.EventManager.BossEventActive);
            // These checks run on every enable, so a row hidden earlier comes back when its
            // condition no longer holds.
            DisableElement(2, Globals.Instance.UniqueFishManager.CurrentFishCaught);

            errorOverlay.gameObject.SetActive(!Globals.Instance.FrameworkBindings.InAppPurchase.Initialized);
        }

        public void MoveElements(int changedIndex, bool elementDisabled)
        {
            // Only rows after the changed one move. With three rows, hiding row 1 moves row 2 from
            // slot 2 to slot 1, and showing row 1 again moves it back to slot 2.
            for (int i = changedIndex + 1; i < elements.Length; i++)
            {
                if (elementDisabled)
                {
                    elements[i].CurrentPositionIndex--;
                }
                else
                {
                    elements[i].CurrentPositionIndex++;
                }

                elements[i].rTransform.anchoredPosition = elementPositions[elements[i].CurrentPositionIndex];
            }
        }

        public void DisableElement(int index, bool disable)
        {
            // Returns when the row is already in the requested state, e.g. hiding a row that is
            // already hidden.
            if (elementActive[index] == !disable)
                return;

            elements[index].gameObject.SetActive(!disable);

            elementActive[index] = !disable;

            MoveElements(index, disable);

            if (disable)
            {
                // Hiding shrinks this holder by the row's height and passes that height to the
                // shop base; showing grows it by the same height and passes the height negated.
                _rTransform.sizeDelta = new Vector2(_rTransform.sizeDelta.x, _rTransform.sizeDelta.y - elements[index].GetComponent<RectTransform>().rect.height);
                shopBase.MoveElements(elements[index].GetComponent<RectTransform>().rect.height);
            }
            else
            {
                _rTransform.sizeDelta = new Vector2(_rTransform.sizeDelta.x, _rTransform.sizeDelta.y + elements[index].GetComponent<RectTransform>().rect.height);
                shopBase.MoveElements(-elements[index].GetComponent<RectTransform>().rect.height);
            }
        }

        public void UpdateButtonPrices()
        {
            for (int i = 0; i < elements.Length; i++)
            {
                // Rows that are currently hidden are refreshed too, so their price is up to date
                // when they are shown again.
                elements[i].RefreshPrice();
            }
        }
    } // class ShopBundleHolder
} // namespace ClickerFishing.UI
