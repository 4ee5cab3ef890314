/*
 * Fills a row of boss gallery cards from the saved boss catch records. The window reads the
 * current game data's bossData in Start, UpdateElements or UpdateElement and passes it to each
 * card's Init, which finds its own record and asks the window for display text through GetConfig.
 * EnableNotification stores the latest catch and lights two pulses. The next OnEnable hides them,
 * scrolls to that card and clears the stored type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using DG.Tweening;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class BossGalleryElement : GalleryElementBase
    {
        /// <summary>
        /// Set per card in the scene; Init, UpdateElement and NavigateTo all match on it.
        /// </summary>
        public BossEvent.BossType type;
        public TextMeshProUGUI sizeText;

        private BossEvent.BossRank biggestRankCaught;

        public void Init(BossData data, BossGalleryWindow bossGallery)
        {
            // There is no break, so with duplicate records of this type the last one's values
            // stay. With no match, amountCaught keeps its earlier value, which is 0 on a fresh
            // card.
            foreach (BossData.BossDataElement element in data.datas)
            {
                if (element.type == type)
                {
                    Debug.Log( $"{type} caught: {element.amountCaught}" );

                    amountCaught = element.amountCaught;
                    biggestRankCaught = element.biggestRankCaught;
                    catchDateText.text = element.biggestCatchDate.ToLongDateString();
                }
            }

            // Uncaught bosses get a black silhouette and placeholder text, which also overwrites
            // the date set inside the loop.
            if (amountCaught < 1)
            {
                fishImage.color = Color.black;
                titleText.text = "???";
                sizeText.text = "-";
                descriptionText.text = "???";
                sizeText.text = "-";
                amountCaughtText.text = string.Empty;
                catchDateText.text = "-";
                locationText.text = "-";
            }
            else
            {
                BossConfigs.BossConfig config = bossGallery.GetConfig( type );

                titleText.text = Language.Get( config.nameKey );
                descriptionText.text = Language.Get( config.descriptionKey );
                // Rank 1 picks sizes[0] and rank 3 picks sizes[2]; lower or higher ranks clamp to
                // those ends, so sizes needs at least three entries.
                sizeText.text = config.sizes[ Mathf.Clamp( (int)biggestRankCaught - 1, 0, 2 ) ];
                locationText.text = Language.Get( config.locationKey );
                amountCaughtText.text = "x" + amountCaught;
                fishImage.color = Color.white;
            }
        }
    }

    public class BossGalleryWindow : GalleryWindowBase
    {
        public RectTransform content;
        public BossConfigs configs;
        public BossGalleryElement[] elements;

        public BossEvent.BossType NewBossCaught { get; set; }

        void Start()
        {
            BossData data = Systems.Global.Instance.CurrentGameData.bossData;

            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].Init( data, this );
            }
        }

        void OnEnable()
        {
            title.text = Language.Get( "Boss_Title" );

            if (NewBossCaught != BossEvent.BossType.Null)
            {
                notification.GetComponent<SimplePulse>().Hide();
                settingsNotification.GetComponent<SimplePulse>().Hide();

                NavigateTo( NewBossCaught );
                // Cleared after scrolling so later openings don't jump back to this card.
                NewBossCaught = BossEvent.BossType.Null;
            }
        }

        public virtual void EnableNotification( BossEvent.BossType bossCaught )
        {
            notification.GetComponent<SimplePulse>().Show();
            settingsNotification.GetComponent<SimplePulse>().Show();

            NewBossCaught = bossCaught;
        }

        public void UpdateElement( BossEvent.BossType type )
        {
            BossData data = Systems.Global.Instance.CurrentGameData.bossData;

            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[ i ].type == type)
                {
                    elements[ i ].Init( data, this );
                    break;
                }
            }
        }

        public void UpdateElements()
        {
            BossData data = Systems.Global.Instance.CurrentGameData.bossData;

            for (int i = 0; i < elements.Length; i++)
            {
                elements[ i ].Init( data, this );
            }
        }

        /// <summary>
        /// Returns the first config of this type; with none, it logs an error and returns a
        /// default-constructed config rather than null.
        /// </summary>
        public BossConfigs.BossConfig GetConfig( BossEvent.BossType type )
        {
            foreach (BossConfigs.BossConfig config in configs.list)
            {
                if (config.type == type)
                {
                    return config;
                }
            }

            Debug.LogError( $"{nameof( BossGalleryWindow )}: Config data not found for type: {type}" );
            return new BossConfigs.BossConfig();
        }

        public void NavigateTo( BossEvent.BossType type )
        {
            RectTransform target = null;

            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[ i ].type == type)
                {
                    target = elements[ i ].GetComponent<RectTransform>();
                    break;
                }
            }

            if (navigationTween != null)
            {
                navigationTween.Kill();
            }

            // Moves content x so the card lands 351 units from its origin: a card at x 1051 sends
            // content to x -700. Any running tween is killed first so two tweens don't drive the
            // position at once.
            navigationTween = content.DOAnchorPos( -1f * ( new Vector2( target.anchoredPosition.x, 0f ) - new Vector2( 351f, 0f ) ), 0.5f );
        }
    }
}
