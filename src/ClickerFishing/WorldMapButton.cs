/*
 * A map button for one lake that reports clicks to the parent WorldMap and shows how complete that
 * lake is. Its progress is recomputed each time the button is enabled. The value comes from the
 * chest bonus counts of the lake's three perks, plus fixed shares for having caught the lake's
 * boss and its unique fish.
 */
namespace ClickerFishing
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using ClickerFishing.Systems;
    using ClickerFishing.Data;

    public class WorldMapButton : MonoBehaviour, IPointerClickHandler
    {
        public int Level
        {
            get { return this._level; }
        }

        [SerializeField]
        private int _level;
        [SerializeField]
        private Image _progressBar;
        [SerializeField]
        private TextMeshProUGUI _percentageText;


        private WorldMap _worldMap;
        private bool _selected;

        private void Awake()
        {
            this._worldMap = this.GetComponentInParent<WorldMap>();
        }

        private void OnEnable()
        {
            this.UpdateProgressBar();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks on the already selected button are ignored until WorldMap clears the flag
            // through SwapSprite(false).
            if (!this._selected)
            {
                AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                audio.gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonOpen);

                this.SwapSprite(true);
                this._worldMap.LakeButtonPressed(this._level);
            }
        }

        public void SwapSprite(bool pressed)
        {
            if (pressed)
            {
                // Moves the shared selection marker onto this button; only the flag records the
                // selection.
                this._worldMap.selectionImage.position = transform.position;
            }

            this._selected = pressed;
        }

        public void UpdateProgressBar()
        {
            Lake lake = Globals.Instance.LevelManager.configs.GetLakeConfig(this._level);
            // Each lake owns three consecutive perks: level 2 reads perk indexes 3, 4 and 5.
            int fishIndex = this._level * 3;
            float filled = 0;

            //Perks fill
            for (int i = fishIndex - 3; i < fishIndex; i++)
            {
                PerkBase b = Globals.Instance.Player.PerkManager.GetPerkByIndex(i);
                filled += b.ChestBonusCount * 0.0777777778f;
            }
            //Boss fill
            foreach (BossData.BossDataElement b in Global.Instance.CurrentGameData.bossData.datas)
            {
                // The boss and the unique fish each add 0.15 once, at the first caught match.
                // Three perks with 3 chest bonuses each give 9 × 0.0777777778 = 0.7, so all parts
                // together reach 1.0, or 100%.
                if (b.type == lake.bossType && b.amountCaught > 0)
                {
                    filled += 0.15f;
                    break;
                }
            }
            //UniqueFish fill
            foreach (UniqueFishData.UniqueFishDataElement element in Global.Instance.CurrentGameData.uniqueFishData.datas)
            {
                if (element.type == lake.uniqueFish && element.amountCaught > 0)
                {
                    filled += 0.15f;
                    break;
                }
            }

            this._progressBar.fillAmount = filled;
            this._percentageText.text = (filled * 100).ToString("0.##") + "%";
        }
    }
}
