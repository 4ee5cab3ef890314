/*
 * Shows one special-offer card at a time, chosen at random from the offers the player's state
 * still allows, and slides and fades it in and out with DOTween sequences run inside coroutines.
 * Start waits for in-app purchases to initialize and then asks UIManager's offerPopup to pick an
 * offer; lake changes and completed purchases pick again through ChangeOffer. Show either starts
 * ShowRoutine or, while the object is inactive, stores the request for OnEnable. ShowRoutine runs
 * HideRoutine first when a card is visible, so the old card is destroyed before a new one is
 * spawned. Both routines treat a null offerSequence as the sign that their tween has finished.
 */
namespace ClickerFishing.UI
{
    using UnityEngine;
    using System.Collections;
    using DG.Tweening;
    using ClickerFishing.Systems;
    using ClickerFishing.Shop;
    using ClickerFishing.Tutorial;
    using Shop = ClickerFishing.Shop;
    using System.Collections.Generic;

    public class SpecialOfferCanvas : MonoBehaviour
    {
        public bool cycleOffers;
        public float offerCycleInterval;

        public SpecialOffer currentOffer;

        public CanvasGroup canvasGroup;

        [SerializeField] private SpecialOffer[] offerPrefabs;

        private Sequence offerSequence;
        private Coroutine showRoutine;
        private Coroutine hideRoutine;

        /// <summary>
        /// Pending show request kept while the GameObject is inactive, because Unity cannot start a
        /// coroutine on an inactive object.
        /// </summary>
        private System.Action<OfferType> onEnableAction;

        /// <summary>
        /// Last type passed to Show. OnEnable replays it, and ChangeOffer excludes it so the same
        /// offer is not picked twice in a row; it starts as Null.
        /// </summary>
        private OfferType previousOfferType;

        private float offerCycleTimer;

        public bool IsVisible { get; private set; }

        private void Start()
        {
            StartCoroutine(StartingOffer());
            Globals.Instance.GridManager.LakeChangedEvent += LakeChanged;
        }

        /// <summary>
        /// Runs a deferred Show once the object becomes active again, using the stored type.
        /// </summary>
        private void OnEnable()
        {
            if (onEnableAction != null)
            {
                onEnableAction.Invoke(previousOfferType);
            }
        }

        /// <summary>
        /// The lake index is ignored; any lake change rerolls the offer.
        /// </summary>
        private void LakeChanged(int newLake)
        {
            ChangeOffer();
        }

        private IEnumerator StartingOffer()
        {
            // Offers need purchasing to be ready; when it already is, the check still waits one
            // frame before going on.
            if (!Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                yield return new WaitUntil(() => Globals.Instance.FrameworkBindings.InAppPurchase.Initialized);
            }
            else
            {
                yield return null;
            }

            // This relies on TutorialStateType ordering. Offers appear only after the MoveToMain3 step or
            // once the tutorial is complete.
            if (Global.Instance.CurrentGameData.tutorialState == TutorialManager.TutorialStateType.Finished
                || Globals.Instance.GameManager.TutorialManager.currentStateType > TutorialManager.TutorialStateType.MoveToMain3)
            {
                UIManager.Instance.offerPopup.ChangeOffer();
            }
        }

        /// <summary>
        /// Ignores Null and a request for the type already on screen, so repeated calls don't
        /// restart the animation.
        /// </summary>
        public void Show(OfferType type)
        {
            if (type == OfferType.Null)
            {
                return;
            }

            if (currentOffer != null)
            {
                if (currentOffer.type == type)
                {
                    return;
                }
            }

            previousOfferType = type;

            // Stops an unfinished show so that only one ShowRoutine drives the card and the
            // sequence at a time.
            if (showRoutine != null)
            {
                StopCoroutine(showRoutine);
            }

            if (gameObject.activeInHierarchy)
            {
                showRoutine = StartCoroutine(ShowRoutine(type));
            }
            else
            {
                // StartShowRoutine later receives previousOfferType from OnEnable.
                onEnableAction = StartShowRoutine;
            }
        }

        public void StartShowRoutine(OfferType type)
        {
            showRoutine = StartCoroutine(ShowRoutine(type));
            // Clears the pending action so a later enable does not show the card again.
            onEnableAction = null;
        }

        /// <summary>
        /// Stops both routines and kills the running tween before starting a fresh slide-out.
        /// HideRoutine reads currentOffer, so a card must exist when this is called.
        /// </summary>
        public void Hide()
        {
            if (showRoutine != null)
            {
                StopCoroutine(showRoutine);
            }

            if (hideRoutine != null)
            {
                StopCoroutine(hideRoutine);
            }

            if (offerSequence != null)
            {
                offerSequence.Kill();
            }

            hideRoutine = StartCoroutine(HideRoutine());
        }

        /// <summary>
        /// Blocks raycasts at the start but sets interactable only after the slide-in finishes, so
        /// the card cannot be pressed mid-animation.
        /// </summary>
        private IEnumerator ShowRoutine(OfferType type)
        {
            if (IsVisible)
            {
                if (offerSequence != null)
                {
                    offerSequence.Kill();
                }
                if (hideRoutine != null)
                {
                    StopCoroutine(hideRoutine);
                }

                // Yielding the Coroutine handle waits until HideRoutine has destroyed the old
                // card. Storing the handle lets Hide or a later ShowRoutine stop it.
                yield return hideRoutine = StartCoroutine(HideRoutine());
            }

            // Spawns a copy of the matching prefab as a child of this canvas.
            currentOffer = Instantiate(GetOfferByType(type), transform);
            if (currentOffer == null)
            {
                yield break;
            }
            IsVisible = true;

            offerSequence = DOTween.Sequence();

            canvasGroup.blocksRaycasts = true;

            // Slides the card to anchored position (15, −445) over one second, with the fade-in
            // joined so both run in parallel. OnComplete nulls offerSequence, which releases the
            // WaitWhile below.
            offerSequence.Append(currentOffer.RTransform.DOAnchorPos(new Vector2(15f, -445f), 1f));
            offerSequence.Join(canvasGroup.DOFade(1f, 1f)).OnComplete(() => offerSequence = null);

            offerSequence.Play();

            yield return new WaitWhile(() => offerSequence != null);
            canvasGroup.interactable = true;

            showRoutine = null;
        }

        private IEnumerator HideRoutine()
        {
            offerSequence = DOTween.Sequence();

            canvasGroup.interactable = false;

            // Moves the card left to x = −(offer image width) at the same height, pushing it past
            // the left edge while the group fades out.
            offerSequence.Append(currentOffer.RTransform.DOAnchorPos(new Vector2(-currentOffer.offerImage.rectTransform.rect.width, -445f), 1f));
            offerSequence.Join(canvasGroup.DOFade(0f, 1f)).OnComplete(() => offerSequence = null);

            offerSequence.Play();

            yield return new WaitWhile(() => offerSequence != null);

            // Raycasts stay blocked until the fade-out ends, and only then is the card destroyed
            // and marked hidden.
            canvasGroup.blocksRaycasts = false;

            Destroy(currentOffer.gameObject);

            IsVisible = false;

            hideRoutine = null;
        }

        /// <summary>
        /// During a boss event without the double-bait chance, the only candidate is BossBundle.
        /// Otherwise the candidates are each bundle whose doubled effect the player lacks, plus
        /// TimeSkip3d once GoldFish plus the bowl's gold fish reach 600. The previous type is then
        /// removed. Example: boss event, previous BossBundle → the list empties → the fallback
        /// gives TimeSkip4h or TimeSkip24h with equal chance.
        /// </summary>
        public void ChangeOffer()
        {
            List<OfferType> offers = new List<OfferType>();

            if (Globals.Instance.EventManager.BossEventActive && !Globals.Instance.GameManager.DoubleBaitChance)
            {
                offers.Add(OfferType.BossBundle);
            }
            else
            {
                if (!Globals.Instance.GameManager.DoubleRareFishChance)
                {
                    offers.Add(OfferType.RareBundle);
                }

                if (!Globals.Instance.GameManager.DoubleGoldFishChance)
                {
                    offers.Add(OfferType.GoldBundle);
                }

                if (!Globals.Instance.GameManager.DoubleIncome)
                {
                    offers.Add(OfferType.StarterBundle);
                }

                if (Globals.Instance.GameManager.GoldFish + Shop.Shop.GoldFishInBowl >= 600)
                {
                    offers.Add(OfferType.TimeSkip3d);
                }
            }

            if (offers.Contains(previousOfferType))
            {
                offers.Remove(previousOfferType);
            }

            if (offers.Count < 1)
            {
                offers.Add(OfferType.TimeSkip4h);
                offers.Add(OfferType.TimeSkip24h);
            }

            // Random.Range with ints excludes the upper bound, so the index is always within the
            // list.
            int random = UnityEngine.Random.Range(0, offers.Count);

            Show(offers[random]);
        }

        /// <summary>
        /// Returns the first prefab whose type matches, or null when none does.
        /// </summary>
        private SpecialOffer GetOfferByType(OfferType type)
        {
            foreach (var offer in offerPrefabs)
            {
                if (offer.type == type)
                {
                    return offer;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps each offer type to its shop purchase; this mapping must stay in step with
        /// GetBundleProduct and GetBoostProduct. Null does nothing.
        /// </summary>
        public void OfferPressed(OfferType type)
        {
            switch (type)
            {
                case OfferType.BossBundle:
                    Shop.Shop.PurchaseBundle(Shop.Shop.PurchaseType.BaitsBundle, BundleCallback);
                    break;
                case OfferType.StarterBundle:
                    Shop.Shop.PurchaseBundle(Shop.Shop.PurchaseType.StarterBundle, BundleCallback);
                    break;
                case OfferType.GoldBundle:
                    Shop.Shop.PurchaseBundle(Shop.Shop.PurchaseType.GoldenFishingBundle, BundleCallback);
                    break;
                case OfferType.RareBundle:
                    Shop.Shop.PurchaseBundle(Shop.Shop.PurchaseType.RareFishingBundle, BundleCallback);
                    break;
                case OfferType.TimeSkip24h:
                    Shop.Shop.PurchaseBoost(Shop.Shop.BoostType.TimeSkip3, BoostCallback);
                    break;
                case OfferType.TimeSkip3d:
                    Shop.Shop.PurchaseBoost(Shop.Shop.BoostType.TimeSkip4, BoostCallback);
                    break;
                case OfferType.TimeSkip4h:
                    Shop.Shop.PurchaseBoost(Shop.Shop.BoostType.TimeSkip2, BoostCallback);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null when no card exists or when the type is not a bundle.
        /// </summary>
        public BundleProduct GetBundleProduct(OfferType type)
        {
            BundleProduct product = null;

            if (currentOffer != null)
            {
                switch (type)
                {
                    case OfferType.BossBundle:
                        product = Shop.Shop.shopConfig.GetBundleProduct(Shop.Shop.PurchaseType.BaitsBundle);
                        break;
                    case OfferType.StarterBundle:
                        product = Shop.Shop.shopConfig.GetBundleProduct(Shop.Shop.PurchaseType.StarterBundle);
                        break;
                    case OfferType.GoldBundle:
                        product = Shop.Shop.shopConfig.GetBundleProduct(Shop.Shop.PurchaseType.GoldenFishingBundle);
                        break;
                    case OfferType.RareBundle:
                        product = Shop.Shop.shopConfig.GetBundleProduct(Shop.Shop.PurchaseType.RareFishingBundle);
                        break;
                    default:
                        break;
                }
            }

            return product;
        }

        /// <summary>
        /// Returns null when no card exists or when the type is not a time skip.
        /// </summary>
        public BoostProduct GetBoostProduct(OfferType type)
        {
            BoostProduct product = null;

            if (currentOffer != null)
            {
                switch (type)
                {
                    case OfferType.TimeSkip24h:
                        product = Shop.Shop.shopConfig.GetBoostProduct(Shop.Shop.BoostType.TimeSkip3);
                        break;
                    case OfferType.TimeSkip3d:
                        product = Shop.Shop.shopConfig.GetBoostProduct(Shop.Shop.BoostType.TimeSkip4);
                        break;
                    case OfferType.TimeSkip4h:
                        product = Shop.Shop.shopConfig.GetBoostProduct(Shop.Shop.BoostType.TimeSkip2);
                        break;
                    default:
                        break;
                }
            }

            return product;
        }

        /// <summary>
        /// Only a successful bundle purchase rerolls; BoostCallback rerolls with no result check.
        /// </summary>
        public void BundleCallback(bool success)
        {
            if (success)
            {
                ChangeOffer();
            }
        }

        public void BoostCallback()
        {
            ChangeOffer();
        }

        /// <summary>
        /// Null is 0, the default value, so an unset previousOfferType equals Null, which Show
        /// ignores.
        /// </summary>
        public enum OfferType
        {
            Null = 0,
            BossBundle = 1,
            GoldBundle = 2,
            RareBundle = 3,
            StarterBundle = 4,
            TimeSkip4h = 5,
            TimeSkip24h = 6,
            TimeSkip3d = 7
        }
    }
}
