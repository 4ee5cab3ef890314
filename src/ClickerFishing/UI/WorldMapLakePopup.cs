/*
 * Fills a popup for one world-map lake with its title, its three perks and their earned stars,
 * boss and rare-fish icons that switch once caught, and a move button when travel there is
 * allowed. Awake tweens the popup into place and forces its Canvas above other UI. Initialize must
 * follow instantiation to fill the content and keep the WorldMap that the move button reports to.
 */
namespace ClickerFishing.UI
{
    using ClickerFishing.Data;
    using ClickerFishing.Systems;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class WorldMapLakePopup : MonoBehaviour
    {
        [SerializeField] private float tweenDuration;
        [SerializeField] private AnimationCurve tweenCurve;
        [SerializeField] private Sprite starUnlockedSprite;
        [SerializeField] private Sprite bossUnlockedSprite;
        [SerializeField] private Sprite rareUnlockedSprite;
        [SerializeField] private BossConfigs bossConfigs;
        [SerializeField] private UniqueFishUIConfigs rareFishConfigs;

        public TextMeshProUGUI title;
        public Image[] perk1Stars;
        public Image[] perk2Stars;
        public Image[] perk3Stars;
        public Image bossImage;
        public Image rareFishImage;
        public TextMeshProUGUI[] perkNames;

        public int level;

        public RectTransform _rTransform;
        
        [SerializeField] private Transform moveButton;
        
        private WorldMap _worldMap;

        private void Awake()
        {
            // Tweens to the anchored origin with pixel snapping, eased by tweenCurve.
            _rTransform.DOAnchorPos(new Vector2(0f, 0f), tweenDuration, true).SetEase(tweenCurve);

            Canvas canvas = this.GetComponent<Canvas>();
            // Override sorting lets this nested Canvas use its own layer and order instead of its
            // parent's.
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = 7;
        }

        public void Initialize(int level, WorldMap worldMap)
        {
            this.level = level;
            _worldMap = worldMap;

            var lakeConfig = Globals.Instance.LevelManager.configs.GetLakeConfig(level);

            title.text = Language.Get(lakeConfig.nameKey);

            // Perks are stored three per lake and lake levels start at 1, so level 2 reads perk
            // indices 3, 4 and 5.
            int perkIndex = level * 3;
            int perkElement = 0;
            for (int i = (perkIndex - 3); i < perkIndex; i++)
            {
                var perk = Globals.Instance.Player.PerkManager.GetPerkByIndex(i);
                perkNames[perkElement].text = Language.Get(perk.nameKey);
                // Lights one star per ChestBonusCount; the remaining stars keep their prefab
                // sprite, and the count must not exceed the star array length.
                for (int j = 0; j < perk.ChestBonusCount; j++)
                {
                    if (perkElement == 0)
                    {
                        perk1Stars[j].sprite = starUnlockedSprite;
                    }
                    else if (perkElement == 1)
                    {
                        perk2Stars[j].sprite = starUnlockedSprite;
                    }
                    else if (perkElement == 2)
                    {
                        perk3Stars[j].sprite = starUnlockedSprite;
                    }
                }
                perkElement++;
            }

            // The boss icon unlocks if any entry of this lake's boss type has been caught at least
            // once.
            foreach (var bData in Global.Instance.CurrentGameData.bossData.datas)
            {
                if (bData.type == lakeConfig.bossType && bData.amountCaught > 0)
                {
                    bossImage.sprite = bossUnlockedSprite;
                    break;
                }
            }

            foreach (var uniqueFishData in Global.Instance.CurrentGameData.uniqueFishData.datas)
            {
                if (uniqueFishData.type == lakeConfig.uniqueFish && uniqueFishData.amountCaught > 0)
                {
                    rareFishImage.sprite = rareUnlockedSprite;
                    break;
                }
            }

            bool showSelectButton = false;
            // && binds tighter than ||. With currentLevel 4, level 2 gets the button only when the
            // MemoryLane multiplier is positive, level 5 gets it when no slots are still required
            // to move, and level 4 itself never does.
            if (level < Globals.Instance.LevelManager.currentLevel && Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MemoryLane) > 0
                || level == Globals.Instance.LevelManager.currentLevel + 1 && Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                showSelectButton = true;
            }
            moveButton.gameObject.SetActive(showSelectButton);
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Passes no level; the call depends on the WorldMap stored by Initialize.
        /// </summary>
        public void GoToLakePressed()
        {
            _worldMap.ChangeLakeButtonPressed();
        }
    }
}
